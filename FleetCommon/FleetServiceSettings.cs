/*
 * Reads and writes the service's settings as a string dictionary under one registry key, through
 * the Registry helper. Each write reads the whole dictionary, changes some entries and writes it
 * all back. Entries a write doesn't touch are kept, such as State when the SQL fields are saved.
 * Entries that are missing read as empty strings.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace FleetCommon
{
    /// <summary>
    /// The settings of the FendeTra service on this machine, kept under one registry key that the service reads too.
    /// </summary>
    public class FleetServiceSettings
    {
        private const string REGKEY = @"SOFTWARE\Walkie Labs\FendeTra Server";

        public string LocalServerName
        {
            // A fixed display name for the server on this machine.
            get { return "Local Server"; }
        }

        public string LocalServerAddress
        {
            // The IPv4 loopback address as text, 127.0.0.1.
            get { return IPAddress.Loopback.ToString(); }
        }

        public string SqlServer { get; set; }

        public string SqlLogin { get; set; }

        public string SqlPassword { get; set; }

        public void Load()
        {
            var saved = Registry.ReadDictionary(REGKEY);
            SqlServer = Get(saved, "SqlServer");
            SqlLogin = Get(saved, "SqlLogin");
            SqlPassword = Get(saved, "SqlPassword");
        }

        public void Save()
        {
            // Goes through Update so that State and any other stored entries survive the save.
            Update(saved =>
            {
                saved["SqlServer"] = SqlServer;
                saved["SqlLogin"] = SqlLogin;
                saved["SqlPassword"] = SqlPassword;
            });
        }

        public void SetServiceState(FleetServiceState state)
        {
            // Stored as the enum's name, which GetServiceState parses back.
            Update(saved => saved["State"] = state.ToString());
        }

        /// <summary>
        /// Reads the state that the service last wrote.
        /// </summary>
        public FleetServiceState GetServiceState()
        {
            FleetServiceState state;
            // A missing or unparsable State falls back to Start.
            return Enum.TryParse(Get(Registry.ReadDictionary(REGKEY), "State"), out state) ? state : FleetServiceState.Start;
        }

        private static void Update(Action<Dictionary<string, string>> change)
        {
            var saved = Registry.ReadDictionary(REGKEY);
            change(saved);
            Registry.WriteDictionary(REGKEY, saved);
        }

        private static string Get(Dictionary<string, string> saved, string name)
        {
            string value;
            // A missing entry yields an empty string, never null, so the SQL properties are
            // non-null after Load.
            return saved.TryGetValue(name, out value) ? value : "";
        }
    }
}
