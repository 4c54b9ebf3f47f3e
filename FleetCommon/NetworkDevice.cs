/*
 * A device of a network, sent in NetworkSettings as its ID then its Manufacturer.
 */
using System;

namespace FleetCommon
{
    public class NetworkDevice
    {
        public Guid ID { get; set; }

        public string Manufacturer { get; set; }
    }
}
