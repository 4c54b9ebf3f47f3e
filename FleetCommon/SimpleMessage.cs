using System.IO;

namespace FleetCommon
{
    /// <summary>
    /// A message that the manager shows in a message box; an Error where a request failed.
    /// </summary>
    public class SimpleMessage : FleetMessage
    {
        public SimpleMessage() : base(FleetCommandType.SimpleMessage)
        {
        }

        public LogLevel LogLevel { get; set; }

        public string Message { get; set; }

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.Write((byte)LogLevel);
            writer.WriteText(Message);
        }

        protected override void ReadBody(BinaryReader reader)
        {
            LogLevel = (LogLevel)reader.ReadByte();
            Message = reader.ReadString();
        }
    }
}
