/*
 * Serialises a network's whole configuration: its id, then four lists, each a count followed by
 * its items. Read builds new lists in exactly the order Write produces, replacing the lists the
 * object had. Neither method looks at op, so every operation sends everything. Each group nests
 * two lists of Guids, its user ids and its device ids.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FleetCommon
{
    /// <summary>
    /// A network's users, groups, devices and statuses.
    /// </summary>
    public class NetworkSettings : IFleetData
    {
        public Guid NetworkID { get; set; }

        public List<NetworkUser> Users { get; set; } = new List<NetworkUser>();

        public List<NetworkGroup> Groups { get; set; } = new List<NetworkGroup>();

        public List<NetworkDevice> Devices { get; set; } = new List<NetworkDevice>();

        public List<NetworkStatus> Statuses { get; set; } = new List<NetworkStatus>();

        public void Write(BinaryWriter writer, DataOpType op)
        {
            // An empty settings object comes to 32 bytes: 16 for the id plus four zero counts of 4
            // bytes each.
            writer.Write(NetworkID);
            // Each user is its Guid followed by three texts, with null texts written as empty
            // strings.
            writer.WriteList(Users, user =>
            {
                writer.Write(user.ID);
                writer.WriteText(user.Login);
                writer.WriteText(user.Password);
                writer.WriteText(user.Name);
            });
            writer.WriteList(Groups, group =>
            {
                writer.Write(group.ID);
                writer.Write((byte)group.GroupType);
                writer.WriteText(group.Name);
                // The method group writer.Write resolves to the Guid extension here. A group with
                // 2 users thus writes the count 2, then 32 bytes of ids.
                writer.WriteList(group.Users, writer.Write);
                writer.WriteList(group.Devices, writer.Write);
            });
            writer.WriteList(Devices, device =>
            {
                writer.Write(device.ID);
                writer.WriteText(device.Manufacturer);
            });
            writer.WriteList(Statuses, status =>
            {
                writer.Write(status.ID);
                writer.WriteText(status.Name);
                // Number and Color are each a 4-byte Int32.
                writer.Write(status.Number);
                writer.Write(status.Color);
            });
        }

        public void Read(BinaryReader reader, DataOpType op)
        {
            NetworkID = reader.ReadGuid();
            // Object initialisers run in the order written, so the reads happen in the same order
            // as the writes above.
            Users = reader.ReadList(() => new NetworkUser
            {
                ID = reader.ReadGuid(),
                Login = reader.ReadString(),
                Password = reader.ReadString(),
                Name = reader.ReadString()
            });
            Groups = reader.ReadList(() => new NetworkGroup
            {
                ID = reader.ReadGuid(),
                GroupType = (FleetGroupType)reader.ReadByte(),
                Name = reader.ReadString(),
                Users = reader.ReadList(reader.ReadGuid),
                Devices = reader.ReadList(reader.ReadGuid)
            });
            Devices = reader.ReadList(() => new NetworkDevice
            {
                ID = reader.ReadGuid(),
                Manufacturer = reader.ReadString()
            });
            // Statuses come last, so any bytes after them are left unread.
            Statuses = reader.ReadList(() => new NetworkStatus
            {
                ID = reader.ReadGuid(),
                Name = reader.ReadString(),
                Number = reader.ReadInt32(),
                Color = reader.ReadInt32()
            });
        }
    }
}
