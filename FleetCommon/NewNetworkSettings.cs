using System;
using System.IO;

namespace FleetCommon
{
    /// <summary>
    /// What the server offers for a new network: its id and the next free ports.
    /// </summary>
    public class NewNetworkSettings : IFleetData
    {
        public Guid NetworkID { get; set; }

        public int NewCmdPort { get; set; }

        public int NewVoIpPort { get; set; }

        public int NewVideoPort { get; set; }

        public void Write(BinaryWriter writer, DataOpType op)
        {
            writer.Write(NetworkID);
            writer.Write(NewCmdPort);
            writer.Write(NewVoIpPort);
            writer.Write(NewVideoPort);
        }

        public void Read(BinaryReader reader, DataOpType op)
        {
            NetworkID = reader.ReadGuid();
            NewCmdPort = reader.ReadInt32();
            NewVoIpPort = reader.ReadInt32();
            NewVideoPort = reader.ReadInt32();
        }
    }
}
