/*
 * A network with the manager's view of it: its server, its node in the server list, and editable
 * collections of users, groups, devices and statuses. UpdateSettings turns the NetworkSettings a
 * server sends into these items, and GetSettings turns them back, keeping ids, group members and
 * colours. Colours travel as one ARGB int that is split into, and packed from, the four bytes of a
 * WPF Color.
 */
using System.Linq;
using System.Windows.Media;
using FleetCommon;

namespace FleetServerManager
{
    /// <summary>
    /// A network as the manager shows it: its server, its item in the server list, and its settings.
    /// </summary>
    public class FleetGuiNetwork : FleetNetwork
    {
        /// <summary>
        /// Empty collections, so the lists exist before any settings arrive.
        /// </summary>
        public FleetGuiNetwork()
        {
            Users = new FleetGuiUsers();
            Groups = new FleetGuiGroups();
            Devices = new FleetGuiDevices();
            Statuses = new FleetGuiStatuses();
        }

        public FleetGuiServer Server { get; set; }

        public ServerListViewItem ServerListViewItem { get; set; }

        public FleetGuiUsers Users { get; private set; }

        public FleetGuiGroups Groups { get; private set; }

        public FleetGuiDevices Devices { get; private set; }

        public FleetGuiStatuses Statuses { get; private set; }

        /// <summary>
        /// Takes the settings the server sent, in new collections, since the server's thread calls it
        /// while a settings window may still show the old ones.
        /// </summary>
        public void UpdateSettings(NetworkSettings settings)
        {
            Users = new FleetGuiUsers();
            foreach (var user in settings.Users)
            {
                Users.Add(new FleetGuiUser(user.ID, user.Login, user.Password, user.Name));
            }

            Groups = new FleetGuiGroups();
            foreach (var group in settings.Groups)
            {
                var guiGroup = new FleetGuiGroup(group.ID, group.GroupType, group.Name);
                // Member ids are copied into the group's own sets, so a duplicate id in the
                // received list is kept once.
                guiGroup.Users.UnionWith(group.Users);
                guiGroup.Devices.UnionWith(group.Devices);
                Groups.Add(guiGroup);
            }

            Devices = new FleetGuiDevices();
            foreach (var device in settings.Devices)
            {
                Devices.Add(new FleetGuiDevice(device.ID, device.Manufacturer));
            }

            Statuses = new FleetGuiStatuses();
            foreach (var status in settings.Statuses)
            {
                var argb = status.Color;
                // Each shift takes one byte: 0x80FF0000 gives A=0x80, R=0xFF, G=0, B=0, and the
                // byte casts drop the higher bits, so a negative int (alpha 0x80 or more) still
                // splits correctly.
                var color = Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
                Statuses.Add(new FleetGuiStatus(status.ID, status.Name, status.Number, color));
            }
        }

        /// <summary>
        /// The settings as edited, for the server to save.
        /// </summary>
        public NetworkSettings GetSettings()
        {
            return new NetworkSettings
            {
                NetworkID = ID,
                Users = Users.Select(user => new NetworkUser { ID = user.ID, Login = user.Login, Password = user.Password, Name = user.Name }).ToList(),
                Groups = Groups.Select(group => new NetworkGroup
                {
                    ID = group.ID,
                    GroupType = group.GroupType,
                    Name = group.Name,
                    Users = group.Users.ToList(),
                    Devices = group.Devices.ToList()
                }).ToList(),
                Devices = Devices.Select(device => new NetworkDevice { ID = device.ID, Manufacturer = device.Manufacturer }).ToList(),
                Statuses = Statuses.Select(status =>
                {
                    var color = status.Status.Color;
                    // The bytes are packed back in the same order, so A=0x80, R=0xFF, G=0, B=0
                    // gives 0x80FF0000 again; alpha of 0x80 or more makes the int negative, as it
                    // arrived.
                    return new NetworkStatus
                    {
                        ID = status.ID,
                        Name = status.Name,
                        Number = status.Number,
                        Color = (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B
                    };
                }).ToList()
            };
        }
    }
}
