/*
 * Carries one log record from a server to its clients: two texts, then level and type as single
 * bytes, then the network's text. ReadBody reads the fields in the order WriteBody writes them,
 * and null texts arrive as empty strings.
 */
using System.IO;

namespace FleetCommon
{
    /// <summary>
    /// A record of the server's event log, sent on to the clients.
    /// </summary>
    public class Log2ClientMessage : FleetMessage
    {
        public Log2ClientMessage() : base(FleetCommandType.Log2Client)
        {
        }

        public string Message { get; set; }

        public string SysMessage { get; set; }

        public LogLevel LogLevel { get; set; }

        public LogType LogType { get; set; }

        public string network { get; set; }

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.WriteText(Message);
            writer.WriteText(SysMessage);
            writer.Write((byte)LogLevel);
            writer.Write((byte)LogType);
            writer.WriteText(network);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            Message = reader.ReadString();
            SysMessage = reader.ReadString();
            // The bytes are cast back without a range check, so an unknown byte becomes an
            // undefined enum value that Log.typeString prints as a number.
            LogLevel = (LogLevel)reader.ReadByte();
            LogType = (LogType)reader.ReadByte();
            network = reader.ReadString();
        }
    }
}
