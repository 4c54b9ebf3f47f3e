/*
 * A network as it travels in FleetData and requests. Write and Read keep the same field order, and
 * for Delete both stop after the ID. The op given when reading must therefore match the one used
 * when writing, or the reader falls out of step with the stream.
 */
using System;
using System.IO;

namespace FleetCommon
{
    /// <summary>
    /// A push-to-talk network of a server; a Delete carries only its ID.
    /// </summary>
    public class FleetNetwork : IFleetData
    {
        public Guid ID { get; set; }

        public string Name { get; set; }

        public int CommandPort { get; set; }

        public int AudioPort { get; set; }

        public int VideoPort { get; set; }

        public bool IsRunning { get; set; }

        public int DeviceCount { get; set; }

        public void Write(BinaryWriter writer, DataOpType op)
        {
            writer.Write(ID);
            // For Delete, the ID alone identifies the network, so nothing else is sent.
            if (op == DataOpType.Delete)
                return;
            writer.WriteText(Name);
            writer.Write(CommandPort);
            writer.Write(AudioPort);
            writer.Write(VideoPort);
            writer.Write(IsRunning);
            writer.Write(DeviceCount);
        }

        public void Read(BinaryReader reader, DataOpType op)
        {
            ID = reader.ReadGuid();
            if (op == DataOpType.Delete)
                return;
            // Name arrives as an empty string where the sender's was null, because WriteText sends
            // null that way.
            Name = reader.ReadString();
            CommandPort = reader.ReadInt32();
            AudioPort = reader.ReadInt32();
            VideoPort = reader.ReadInt32();
            IsRunning = reader.ReadBoolean();
            DeviceCount = reader.ReadInt32();
        }
    }
}
