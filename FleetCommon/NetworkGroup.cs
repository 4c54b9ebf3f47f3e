using System;
using System.Collections.Generic;

namespace FleetCommon
{
    /// <summary>
    /// A group of a network, with the ids of its users and devices.
    /// </summary>
    public class NetworkGroup
    {
        public Guid ID { get; set; }

        public FleetGroupType GroupType { get; set; }

        public string Name { get; set; }

        public List<Guid> Users { get; set; } = new List<Guid>();

        public List<Guid> Devices { get; set; } = new List<Guid>();
    }
}
