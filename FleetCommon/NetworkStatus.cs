using System;

namespace FleetCommon
{
    /// <summary>
    /// A status that a device can report, with its number and its colour (ARGB).
    /// </summary>
    public class NetworkStatus
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        public int Number { get; set; }

        public int Color { get; set; }
    }
}
