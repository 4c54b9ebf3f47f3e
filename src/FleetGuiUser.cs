/*
 * A user of a network as the settings window edits it. Assigning login, password or name raises
 * PropertyChanged through Set, while the constructor writes the fields directly, so building a
 * user notifies nothing.
 */
using System;

namespace FleetServerManager
{
    public class FleetGuiUser : FleetGuiItem
    {
        private string login;

        private string password;

        private string name;

        public FleetGuiUser(Guid id, string login, string password, string name) : base(id)
        {
            this.login = login;
            this.password = password;
            this.name = name;
        }

        public string Login
        {
            get { return login; }
            set { Set(ref login, value); }
        }

        public string Password
        {
            get { return password; }
            set { Set(ref password, value); }
        }

        public string Name
        {
            get { return name; }
            set { Set(ref name, value); }
        }
    }
}
