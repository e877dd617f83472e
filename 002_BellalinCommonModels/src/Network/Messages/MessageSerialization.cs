/*
 * Writes and reads the optional values that messages carry, with each Write method paired with the
 * Read method that undoes it. Arrays and lists get a two-byte header from WriteCount followed by
 * their elements in order. ReadCount turns that header back into -1 for null or into the element
 * count. Strings instead get a one-byte presence flag ahead of BinaryWriter's own length-prefixed
 * text. Message classes also call WriteCount and ReadCount directly for arrays of their own
 * element types, so this header format is shared across the protocol.
 */
using System.Collections.Generic;
using System.IO;
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// Reading and writing of the optional arrays that messages carry. Each array is written as a
    /// two-byte count plus one, so 0 stands for null and 1 for an empty array.
    /// </summary>
    internal static class MessageSerialization
    {
        public static void WriteBytes(BinaryWriter writer, byte[] values)
        {
            // Null is passed on as -1, which becomes a header of 0. An empty array gives a header
            // of 1 and no bytes.
            WriteCount(writer, values == null ? -1 : values.Length);
            if (values != null)
            {
                writer.Write(values);
            }
        }

        public static byte[] ReadBytes(BinaryReader reader)
        {
            int count = ReadCount(reader);
            // A header of 0 yields null, and a header of 1 yields an empty array.
            return count < 0 ? null : reader.ReadBytes(count);
        }

        /// <summary>
        /// Takes IList&lt;int&gt;, so both lists and arrays can be written; ReadInts gives back an
        /// int array or null.
        /// </summary>
        public static void WriteInts(BinaryWriter writer, IList<int> values)
        {
            WriteCount(writer, values == null ? -1 : values.Count);
            if (values != null)
            {
                for (int i = 0; i < values.Count; i++)
                {
                    writer.Write(values[i]);
                }
            }
        }

        /// <summary>
        /// Reads exactly count four-byte values, matching WriteInts' loop.
        /// </summary>
        public static int[] ReadInts(BinaryReader reader)
        {
            int count = ReadCount(reader);
            if (count < 0)
            {
                return null;
            }

            int[] values = new int[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = reader.ReadInt32();
            }

            return values;
        }

        /// <summary>
        /// Each bool is written as a single byte after the header.
        /// </summary>
        public static void WriteBools(BinaryWriter writer, bool[] values)
        {
            WriteCount(writer, values == null ? -1 : values.Length);
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    writer.Write(values[i]);
                }
            }
        }

        public static bool[] ReadBools(BinaryReader reader)
        {
            int count = ReadCount(reader);
            if (count < 0)
            {
                return null;
            }

            bool[] values = new bool[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = reader.ReadBoolean();
            }

            return values;
        }

        /// <summary>
        /// Each value takes eight bytes after the header.
        /// </summary>
        public static void WriteULongs(BinaryWriter writer, ulong[] values)
        {
            WriteCount(writer, values == null ? -1 : values.Length);
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    writer.Write(values[i]);
                }
            }
        }

        public static ulong[] ReadULongs(BinaryReader reader)
        {
            int count = ReadCount(reader);
            if (count < 0)
            {
                return null;
            }

            ulong[] values = new ulong[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = reader.ReadUInt64();
            }

            return values;
        }

        public static void WritePlayerIds(BinaryWriter writer, PlayerId[] values)
        {
            WriteCount(writer, values == null ? -1 : values.Length);
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Each element writes itself through PlayerId.Serialize, and ReadPlayerIds
                    // rebuilds it with the PlayerId reading constructor.
                    values[i].Serialize(writer);
                }
            }
        }

        public static PlayerId[] ReadPlayerIds(BinaryReader reader)
        {
            int count = ReadCount(reader);
            if (count < 0)
            {
                return null;
            }

            PlayerId[] values = new PlayerId[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = new PlayerId(reader);
            }

            return values;
        }

        public static void WriteString(BinaryWriter writer, string value)
        {
            // The flag keeps null and the empty string apart, since both would otherwise need a
            // representation from BinaryWriter alone.
            writer.Write(value != null);
            if (value != null)
            {
                // BinaryWriter prefixes the text with its encoded length, which
                // BinaryReader.ReadString uses to find where it ends.
                writer.Write(value);
            }
        }

        public static string ReadString(BinaryReader reader)
        {
            return reader.ReadBoolean() ? reader.ReadString() : null;
        }

        public static void WriteCount(BinaryWriter writer, int count)
        {
            // The header is one more than the count, so null (-1) becomes 0, an empty array
            // becomes 1 and five elements become 6. Only counts up to 65534 fit; a count of 65535
            // would be cast to 0 and read back as null.
            writer.Write((ushort)(count + 1));
        }

        /// <summary>
        /// Returns -1 for a null array.
        /// </summary>
        public static int ReadCount(BinaryReader reader)
        {
            // The ushort is widened to int before the subtraction, so a header of 0 gives -1
            // instead of wrapping, and the largest result is 65534.
            return reader.ReadUInt16() - 1;
        }
    }
}
