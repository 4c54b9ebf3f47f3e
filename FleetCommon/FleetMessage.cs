/*
 * Frames messages for the link and turns received frames back into typed messages. WriteTo first
 * serialises the subclass body into a buffer so its length is known. It then sends that length
 * plus one for the command byte, the command byte, and the body. ReadFrom reads the length and
 * then the whole frame, and lets Create pick the subclass from the first byte; that subclass's
 * ReadBody fills it from the rest. A stream that ends before or inside a frame yields null, while
 * an unknown command byte throws.
 */
using System;
using System.IO;

namespace FleetCommon
{
    /// <summary>
    /// A message between the manager and a server. On the wire: the body's length (Int32), the command type (a byte), the body.
    /// </summary>
    public abstract class FleetMessage
    {
        protected FleetMessage(FleetCommandType commandType)
        {
            CommandType = commandType;
        }

        public FleetCommandType CommandType { get; private set; }

        protected abstract void WriteBody(BinaryWriter writer);

        protected abstract void ReadBody(BinaryReader reader);

        public void WriteTo(Stream stream)
        {
            var body = new MemoryStream();
            WriteBody(new BinaryWriter(body));
            var writer = new BinaryWriter(stream);
            // The +1 counts the command byte: a 10-byte body goes out as length 11, then the
            // command byte, then the 10 body bytes.
            writer.Write((int)body.Length + 1);
            writer.Write((byte)CommandType);
            body.WriteTo(stream);
            // Flushed so that the frame leaves now rather than waiting in a buffer.
            stream.Flush();
        }

        /// <summary>
        /// Reads one message; null where the stream ended before it.
        /// </summary>
        public static FleetMessage ReadFrom(Stream stream)
        {
            var length = new byte[4];
            if (!ReadExactly(stream, length))
                return null;
            // The frame holds the command byte and the body, as the length written by WriteTo
            // counts both.
            var frame = new byte[BitConverter.ToInt32(length, 0)];
            if (!ReadExactly(stream, frame))
                return null;

            // The reader is bounded to this frame's body, so a subclass that reads to the end of
            // its stream, as FleetData does, can't consume the next message.
            var reader = new BinaryReader(new MemoryStream(frame, 1, frame.Length - 1));
            var message = Create((FleetCommandType)frame[0]);
            message.ReadBody(reader);
            return message;
        }

        private static FleetMessage Create(FleetCommandType commandType)
        {
            switch (commandType)
            {
                case FleetCommandType.SimpleMessage:
                    return new SimpleMessage();
                case FleetCommandType.Log2Client:
                    return new Log2ClientMessage();
                case FleetCommandType.Data:
                    return new FleetData();
                case FleetCommandType.SetNetworkSettings:
                    return new NetworkSetSettingsRequest();
                case FleetCommandType.QueryNetworkSettings:
                case FleetCommandType.CallBack:
                    // ReadBody overwrites the empty id with the one in the frame.
                    return new CallBackMessage(commandType, Guid.Empty);
                case FleetCommandType.CreateNetwork:
                case FleetCommandType.DeleteNetwork:
                case FleetCommandType.StartNetwork:
                case FleetCommandType.StopNetwork:
                case FleetCommandType.GetNetworkSettings:
                    // The new FleetNetwork is filled in by NetworkRequest's ReadBody.
                    return new NetworkRequest(commandType, new FleetNetwork());
                default:
                    // In FleetServer this exception ends the read loop and with it the link.
                    throw new InvalidDataException("Unknown command type " + commandType);
            }
        }

        private static bool ReadExactly(Stream stream, byte[] buffer)
        {
            var read = 0;
            while (read < buffer.Length)
            {
                var count = stream.Read(buffer, read, buffer.Length - read);
                // Stream.Read returns 0 only at the end of the stream. A close between frames or
                // mid-frame therefore gives false, while short reads just loop until the buffer is
                // full.
                if (count == 0)
                    return false;
                read += count;
            }
            return true;
        }
    }
}
