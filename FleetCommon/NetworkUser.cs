/*
 * One user in a network's settings: its id, login, password and name.
 */
using System;

namespace FleetCommon
{
    public class NetworkUser
    {
        public Guid ID { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public string Name { get; set; }
    }
}
