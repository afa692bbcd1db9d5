/*
 * Changes a single attribute of the onMetaData script tag inside an FLV file, in place. The public
 * overloads encode a number or a string as an AMF0 value. The private worker reads the whole file,
 * finds the first script tag and splices the new value over the old one. It then fixes the tag's
 * size fields and shifts the stored keyframe file positions. FindEntry and SkipValue walk AMF0
 * data, and the Read/Write helpers handle the big-endian integers and doubles.
 */
using System;
using System.IO;
using System.Text;

namespace VideoEditor.Models
{
    /// <summary>
    /// Edits the metadata of FLV files: the AMF0 attributes of their onMetaData script tag.
    /// </summary>
    public static class FlvTools
    {
        private const byte ScriptTag = 18;
        private const byte NumberMarker = 0;
        private const byte StringMarker = 2;
        private const byte ObjectMarker = 3;
        private const byte EcmaArrayMarker = 8;
        private const byte StrictArrayMarker = 10;

        /// <summary>
        /// A number value takes 9 bytes: the marker, then an 8-byte big-endian double.
        /// </summary>
        public static void RewriteMetadataAttribute(string fileName, string attributeName, double value)
        {
            var bytes = new byte[9];
            bytes[0] = NumberMarker;
            WriteDouble(bytes, 1, value);
            RewriteMetadataAttribute(fileName, attributeName, bytes);
        }

        /// <summary>
        /// A string value is the marker, a 2-byte big-endian length and the UTF-8 bytes. Null is
        /// written as an empty string, 3 bytes in all.
        /// </summary>
        public static void RewriteMetadataAttribute(string fileName, string attributeName, string value)
        {
            byte[] text = Encoding.UTF8.GetBytes(value ?? string.Empty);
            var bytes = new byte[3 + text.Length];
            bytes[0] = StringMarker;
            WriteNumber(bytes, 1, 2, text.Length);
            Buffer.BlockCopy(text, 0, bytes, 3, text.Length);
            RewriteMetadataAttribute(fileName, attributeName, bytes);
        }

        /// <summary>
        /// Gives an attribute the file's metadata already holds the new value. Where the metadata
        /// grows or shrinks, its tag size and the keyframe file positions behind it move with it. A
        /// file without the attribute stays as it is.
        /// </summary>
        private static void RewriteMetadataAttribute(string fileName, string attributeName, byte[] value)
        {
            byte[] file = File.ReadAllBytes(fileName);

            // The FLV header gives its own size; the first tag follows the 4-byte size of "tag 0".
            int tag = ReadNumber(file, 5, 4) + 4;
            while (tag + 11 <= file.Length && file[tag] != ScriptTag)
            {
                // Each tag is an 11-byte header, then data whose size is held in header bytes 1–3,
                // then a 4-byte trailing size. With a data size of 100, the next tag starts 115
                // bytes further on.
                tag += 11 + ReadNumber(file, tag + 1, 3) + 4;
            }
            // No script tag before the end of the file means nothing is written.
            if (tag + 11 > file.Length)
            {
                return;
            }

            int dataSize = ReadNumber(file, tag + 1, 3);
            // The tag data is the name "onMetaData" and then the attributes.
            int attributes = SkipValue(file, tag + 11);
            // An ECMA array has a 4-byte count after its marker; an object has only the marker.
            // The count is left as it is, since no entry is added or removed.
            attributes += file[attributes] == EcmaArrayMarker ? 5 : 1;
            // The attributes position lies before the replaced value, so it still points at the
            // same byte in result.
            int valueStart = FindEntry(file, attributes, attributeName);
            if (valueStart < 0)
            {
                return;
            }
            int valueEnd = SkipValue(file, valueStart);
            // For example, a number replacing a number gives 0. "abcdef" (9 bytes) replacing "abc"
            // (6 bytes) gives +3.
            int delta = value.Length - (valueEnd - valueStart);

            var result = new byte[file.Length + delta];
            Buffer.BlockCopy(file, 0, result, 0, valueStart);
            Buffer.BlockCopy(value, 0, result, valueStart, value.Length);
            // Splice: the bytes before the old value, then the new value, then everything after
            // the old value.
            Buffer.BlockCopy(file, valueEnd, result, valueStart + value.Length, file.Length - valueEnd);

            if (delta != 0)
            {
                WriteNumber(result, tag + 1, 3, dataSize + delta);
                // The 4-byte size after the tag counts the 11-byte header plus the new data size.
                // It sits right after the grown or shrunk data.
                WriteNumber(result, tag + 11 + dataSize + delta, 4, 11 + dataSize + delta);

                // The places of the keyframe tags in the file move with them.
                ShiftNumber(result, FindEntry(result, attributes, "lastkeyframelocation"), delta);
                int keyframes = FindEntry(result, attributes, "keyframes");
                if (keyframes >= 0 && result[keyframes] == ObjectMarker)
                {
                    int positions = FindEntry(result, keyframes + 1, "filepositions");
                    if (positions >= 0 && result[positions] == StrictArrayMarker)
                    {
                        int count = ReadNumber(result, positions + 1, 4);
                        int position = positions + 5;
                        // Every file position in the array is moved by delta, the same amount as
                        // the metadata change.
                        for (int i = 0; i < count; i++)
                        {
                            ShiftNumber(result, position, delta);
                            position = SkipValue(result, position);
                        }
                    }
                }
            }

            // The file is rewritten only here. An exception thrown earlier, such as from
            // SkipValue, leaves it untouched.
            File.WriteAllBytes(fileName, result);
        }

        /// <summary>
        /// The place of the named entry's value among the entries of an object starting at
        /// position, or -1.
        /// </summary>
        private static int FindEntry(byte[] data, int position, string name)
        {
            // Each entry is a 2-byte name length, the name, then the value. The result is the
            // position of the value's marker byte.
            while (!IsObjectEnd(data, position))
            {
                int length = ReadNumber(data, position, 2);
                int value = position + 2 + length;
                // The name must match exactly, including case.
                if (Encoding.UTF8.GetString(data, position + 2, length) == name)
                {
                    return value;
                }
                position = SkipValue(data, value);
            }
            return -1;
        }

        /// <summary>
        /// Adds delta to the number at position, if there is one.
        /// </summary>
        private static void ShiftNumber(byte[] data, int position, int delta)
        {
            if (position >= 0 && data[position] == NumberMarker)
            {
                WriteDouble(data, position + 1, ReadDouble(data, position + 1) + delta);
            }
        }

        private static bool IsObjectEnd(byte[] data, int position)
        {
            // This is the three-byte sequence that closes an object or ECMA array. FindEntry and
            // SkipValue stop their entry loops here.
            return data[position] == 0 && data[position + 1] == 0 && data[position + 2] == 9;
        }

        /// <summary>
        /// The place after the AMF0 value at position.
        /// </summary>
        private static int SkipValue(byte[] data, int position)
        {
            switch (data[position])
            {
                case NumberMarker:
                    return position + 9;
                case 1: // boolean
                    return position + 2;
                case StringMarker:
                    return position + 3 + ReadNumber(data, position + 1, 2);
                case ObjectMarker:
                case EcmaArrayMarker:
                    position += data[position] == EcmaArrayMarker ? 5 : 1;
                    while (!IsObjectEnd(data, position))
                    {
                        // Skips the entry's name, then recursively skips its value, so nested
                        // objects are walked to their end.
                        position = SkipValue(data, position + 2 + ReadNumber(data, position, 2));
                    }
                    // Steps past the three closing bytes.
                    return position + 3;
                case 5: // null
                case 6: // undefined
                    return position + 1;
                // A strict array has a 4-byte count and no closing bytes, so its elements are
                // counted instead.
                case StrictArrayMarker:
                    int count = ReadNumber(data, position + 1, 4);
                    position += 5;
                    for (int i = 0; i < count; i++)
                    {
                        position = SkipValue(data, position);
                    }
                    return position;
                case 11: // date
                    // A date is the marker, an 8-byte double and a 2-byte time zone.
                    return position + 11;
                case 12: // long string
                    return position + 5 + ReadNumber(data, position + 1, 4);
                default:
                    // Any other marker stops the rewrite with an exception, before anything is
                    // written.
                    throw new InvalidDataException("Unknown AMF0 value in the FLV metadata.");
            }
        }

        /// <summary>
        /// Reads length bytes big-endian, e.g. 00 01 02 gives 258.
        /// </summary>
        private static int ReadNumber(byte[] data, int position, int length)
        {
            int result = 0;
            for (int i = 0; i < length; i++)
            {
                result = (result << 8) | data[position + i];
            }
            return result;
        }

        /// <summary>
        /// Writes the low length bytes of value big-endian and drops higher bits, e.g. 258 in 3
        /// bytes gives 00 01 02.
        /// </summary>
        private static void WriteNumber(byte[] data, int position, int length, int value)
        {
            for (int i = length - 1; i >= 0; i--)
            {
                data[position + i] = (byte) value;
                value >>= 8;
            }
        }

        /// <summary>
        /// The file holds the double big-endian; reversing gives the little-endian order
        /// BitConverter reads here.
        /// </summary>
        private static double ReadDouble(byte[] data, int position)
        {
            var bytes = new byte[8];
            Buffer.BlockCopy(data, position, bytes, 0, 8);
            Array.Reverse(bytes);
            return BitConverter.ToDouble(bytes, 0);
        }

        private static void WriteDouble(byte[] data, int position, double value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            Buffer.BlockCopy(bytes, 0, data, position, 8);
        }
    }
}
