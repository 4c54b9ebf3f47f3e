/*
 * Moves a registry key's string values to and from a dictionary. ReadDictionary skips values of
 * other kinds, and WriteDictionary deletes every name the dictionary lacks before setting the
 * rest. So writing back the result of ReadDictionary also deletes the key's non-string values and
 * turns every kept name into a string value.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace FleetCommon
{
    /// <summary>
    /// The string values of one key under HKEY_LOCAL_MACHINE, where the manager and the FendeTra service keep their settings.
    /// </summary>
    public static class Registry
    {
        public static Dictionary<string, string> ReadDictionary(string key)
        {
            var values = new Dictionary<string, string>();
            using (var registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key))
            {
                // A missing key gives an empty dictionary, not null.
                if (registryKey == null)
                    return values;

                foreach (var name in registryKey.GetValueNames())
                {
                    // Numbers, binary data and expandable strings are left out.
                    if (registryKey.GetValueKind(name) == RegistryValueKind.String)
                        values[name] = (string)registryKey.GetValue(name);
                }
            }
            return values;
        }

        /// <summary>
        /// Makes the key hold just these values.
        /// </summary>
        public static void WriteDictionary(string key, Dictionary<string, string> values)
        {
            using (var registryKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key))
            {
                foreach (var name in registryKey.GetValueNames())
                {
                    if (!values.ContainsKey(name))
                        registryKey.DeleteValue(name);
                }
                foreach (var pair in values)
                {
                    // A null value is stored as an empty string, since SetValue rejects null.
                    registryKey.SetValue(pair.Key, pair.Value ?? "");
                }
            }
        }
    }
}
