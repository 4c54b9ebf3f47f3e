using System;
using System.Windows.Media;

namespace FleetServerManager
{
    /// <summary>
    /// A status that devices report; its colour is edited in place through Status.Color.
    /// </summary>
    public class FleetGuiStatus : FleetGuiItem
    {
        private string name;

        public FleetGuiStatus(Guid id, string name, int number, Color color) : base(id)
        {
            this.name = name;
            Number = number;
            Status = new FleetGuiStatusColor { Color = color };
        }

        public string Name
        {
            get { return name; }
            set { Set(ref name, value); }
        }

        public int Number { get; private set; }

        public FleetGuiStatusColor Status { get; private set; }
    }
}
