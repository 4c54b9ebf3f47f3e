// STAND-IN: the maker's licence cipher can't be had here. This decryption refuses every file, so no
// licence key is ever valid and the licence check stays in force; no key is made anywhere.
using System.Xml;

namespace FleetCommon
{
    public static partial class Encipher
    {
        public static XmlDocument decryptFileToXML(string path)
        {
            throw new EncipherException(EnciferReturnCode.INVALID_KEY, "The licence file " + path + " could not be decrypted.");
        }
    }
}
