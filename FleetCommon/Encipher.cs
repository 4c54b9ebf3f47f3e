using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FleetCommon
{
    /// <summary>
    /// The licence files: the folder that holds them and the state of each.
    /// </summary>
    public static partial class Encipher
    {
        public enum LicenseState
        {
            VALID,
            EXPIERED,
            INVALID
        }

        public enum EnciferReturnCode
        {
            INVALID_KEY,
            DATA_CAN_NOT_PUT,
            KEY_ALREADY_INSTALLED
        }

        /// <summary>
        /// The folder of the installed licence files.
        /// </summary>
        public static string LicenseFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Walkie Labs", "FendeTra", "Licenses");

        public static List<LicenseKey> LicenseKeys = new List<LicenseKey>();

        /// <summary>
        /// Reads every file of the licence folder; a file that can't be read counts as invalid.
        /// </summary>
        public static void refillLicenseKeys()
        {
            var keys = new List<LicenseKey>();
            if (Directory.Exists(LicenseFolder))
            {
                foreach (var file in Directory.GetFiles(LicenseFolder))
                {
                    LicenseKey key;
                    try
                    {
                        key = new LicenseKey(decryptFileToXML(file));
                    }
                    catch (Exception ex)
                    {
                        Log.Write(LogLevel.Warn, LogType.System, null, "refillLicenseKeys", file + ": " + ex.Message);
                        key = new LicenseKey();
                    }
                    key.file = file;
                    keys.Add(key);
                }
            }
            LicenseKeys = keys;
        }

        public static bool isEverythingExpired()
        {
            refillLicenseKeys();
            return LicenseKeys.All(key => key.license_state != LicenseState.VALID);
        }

        /// <summary>
        /// Copies the licence file into the licence folder.
        /// </summary>
        public static void putKeyToLicenseFolder(string path)
        {
            var target = Path.Combine(LicenseFolder, Path.GetFileName(path));
            if (File.Exists(target))
                throw new EncipherException(EnciferReturnCode.KEY_ALREADY_INSTALLED, target);

            try
            {
                Directory.CreateDirectory(LicenseFolder);
                File.Copy(path, target);
            }
            catch (Exception ex)
            {
                Log.Write(LogLevel.Error, LogType.System, null, "putKeyToLicenseFolder", ex.Message);
                throw new EncipherException(EnciferReturnCode.DATA_CAN_NOT_PUT, ex.Message);
            }
        }
    }
}
