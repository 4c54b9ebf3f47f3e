/*
 * Holds a group's type, its name and the ids of its member users and devices;
 * FleetGuiNetwork.UpdateSettings fills the sets and GetSettings reads them back.
 */
using System;
using System.Collections.Generic;
using FleetCommon;

namespace FleetServerManager
{
    /// <summary>
    /// A group with the ids of its users and devices.
    /// </summary>
    public class FleetGuiGroup : FleetGuiItem
    {
        private string name;

        public FleetGuiGroup(Guid id, FleetGroupType groupType, string name) : base(id)
        {
            GroupType = groupType;
            this.name = name;
            Users = new HashSet<Guid>();
            Devices = new HashSet<Guid>();
        }

        public FleetGroupType GroupType { get; private set; }

        public string Name
        {
            get { return name; }
            // Renaming raises PropertyChanged so bound views show the new name; GroupType, Users
            // and Devices raise nothing.
            set { Set(ref name, value); }
        }

        /// <summary>
        /// Sets of ids, so adding a member twice keeps one entry and removing an absent one does
        /// nothing; no change to them notifies a binding.
        /// </summary>
        public HashSet<Guid> Users { get; private set; }

        public HashSet<Guid> Devices { get; private set; }

        public void AddUser(Guid userID)
        {
            Users.Add(userID);
        }

        public void RemoveUser(Guid userID)
        {
            Users.Remove(userID);
        }

        public void AddDevice(Guid deviceID)
        {
            Devices.Add(deviceID);
        }

        public void RemoveDevice(Guid deviceID)
        {
            Devices.Remove(deviceID);
        }
    }
}
