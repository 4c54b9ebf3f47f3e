/*
 * Extension methods that give every message one wire form for text, Guids and lists. Each read
 * mirrors a write, so both sides must call them in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace FleetCommon
{
    /// <summary>
    /// The wire form of the values the messages carry.
    /// </summary>
    public static class BinaryExtensions
    {
        public static void WriteText(this BinaryWriter writer, string text)
        {
            // A null text goes out as an empty string, so the reading side's ReadString gets an
            // empty string back rather than null.
            writer.Write(text ?? "");
        }

        public static void Write(this BinaryWriter writer, Guid id)
        {
            // A Guid is sent as its 16 bytes, which ReadGuid takes back in the same layout.
            writer.Write(id.ToByteArray());
        }

        public static Guid ReadGuid(this BinaryReader reader)
        {
            return new Guid(reader.ReadBytes(16));
        }

        /// <summary>
        /// A list goes out as its Int32 count, then each item as the callback writes it. ReadList
        /// reads that count first to know how many items follow.
        /// </summary>
        public static void WriteList<T>(this BinaryWriter writer, ICollection<T> items, Action<T> write)
        {
            writer.Write(items.Count);
            foreach (var item in items)
            {
                write(item);
            }
        }

        public static List<T> ReadList<T>(this BinaryReader reader, Func<T> read)
        {
            var count = reader.ReadInt32();
            // The count is only a capacity hint here. A negative count from a damaged stream makes
            // the List constructor throw.
            var items = new List<T>(count);
            for (var i = 0; i < count; i++)
            {
                items.Add(read());
            }
            return items;
        }
    }
}
