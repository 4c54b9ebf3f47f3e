/*
 * The licence code's exception, which carries a return code saying why the call failed alongside
 * its message.
 */
using System;

namespace FleetCommon
{
    public static partial class Encipher
    {
        public class EncipherException : Exception
        {
            public EncipherException(EnciferReturnCode erc, string message) : base(message)
            {
                ERC = erc;
            }

            public EnciferReturnCode ERC { get; private set; }
        }
    }
}
