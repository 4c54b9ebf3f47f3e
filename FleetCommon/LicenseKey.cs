using System;
using System.Globalization;
using System.Xml;

namespace FleetCommon
{
    public static partial class Encipher
    {
        /// <summary>
        /// One licence file and its state; the window binds file and license_state.
        /// </summary>
        public class LicenseKey
        {
            /// <summary>
            /// A file that could not be read.
            /// </summary>
            public LicenseKey()
            {
                license_state = LicenseState.INVALID;
            }

            /// <summary>
            /// Reads the state of a decrypted key: expired once the date of its expires element has passed.
            /// </summary>
            public LicenseKey(XmlDocument xml)
            {
                var expires = xml.SelectSingleNode("//expires");
                DateTime date;
                if (expires == null || !DateTime.TryParse(expires.InnerText, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    license_state = LicenseState.INVALID;
                else
                    license_state = date < DateTime.Now ? LicenseState.EXPIERED : LicenseState.VALID;
            }

            public string file { get; set; }

            public LicenseState license_state { get; private set; }
        }
    }
}
