/*
 * A data message whose items are written into an in-memory buffer and read back from it. The
 * sender fills the buffer with WriteByte and Write, and WriteBody sends the data type byte
 * followed by the whole buffer. On receipt, ReadBody puts the rest of the frame into a new buffer
 * at position 0. The handler then walks that buffer with ReadByte and Read, comparing Position
 * with Length to know when it is done.
 */
using System.IO;

namespace FleetCommon
{
    /// <summary>
    /// Data from the server: its type, then an operation byte and the items it applies to.
    /// </summary>
    public class FleetData : FleetMessage
    {
        private MemoryStream data = new MemoryStream();

        public FleetData() : base(FleetCommandType.Data)
        {
        }

        public FleetData(FleetDataType dataType) : this()
        {
            DataType = dataType;
        }

        public FleetDataType DataType { get; private set; }

        public long Position
        {
            get { return data.Position; }
        }

        public long Length
        {
            get { return data.Length; }
        }

        public byte ReadByte()
        {
            // Each call wraps the same stream in a new reader, so reading carries on from the
            // current Position.
            return new BinaryReader(data).ReadByte();
        }

        public void Read(IFleetData item, DataOpType op)
        {
            item.Read(new BinaryReader(data), op);
        }

        public void WriteByte(byte value)
        {
            data.WriteByte(value);
        }

        public void Write(IFleetData item, DataOpType op)
        {
            item.Write(new BinaryWriter(data), op);
        }

        protected override void WriteBody(BinaryWriter writer)
        {
            writer.Write((byte)DataType);
            // ToArray copies the whole buffer regardless of Position, so everything written so far
            // is sent.
            writer.Write(data.ToArray());
        }

        protected override void ReadBody(BinaryReader reader)
        {
            DataType = (FleetDataType)reader.ReadByte();
            // The reader that FleetMessage.ReadFrom passes covers only this frame, so Length minus
            // Position is exactly the body after the type byte.
            data = new MemoryStream(reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position)));
        }
    }
}
