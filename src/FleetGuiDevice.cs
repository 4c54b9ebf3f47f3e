/*
 * A device of a network as the settings window lists it, with its manufacturer.
 */
using System;

namespace FleetServerManager
{
    public class FleetGuiDevice : FleetGuiItem
    {
        public FleetGuiDevice(Guid id, string manufacturer) : base(id)
        {
            Manufacturer = manufacturer;
        }

        public string Manufacturer { get; private set; }
    }
}
