namespace VideoEditor
{
    using System;

    /// <summary>
    /// Reads a DER-encoded DSA signature (SEQUENCE { INTEGER r, INTEGER s }) element by element.
    /// </summary>
    public class AsnParser
    {
        private const byte SequenceTag = 0x30;
        private const byte IntegerTag = 0x02;

        private readonly byte[] _data;
        private int _position;

        public AsnParser(byte[] data)
        {
            _data = data;
            _position = 0;
        }

        /// <summary>
        /// Steps into the next SEQUENCE, so the next read returns its first element.
        /// </summary>
        public void NextSequence()
        {
            ReadTag(SequenceTag);
            ReadLength();
        }

        /// <summary>
        /// Returns the content bytes of the next INTEGER, with any leading zero byte kept.
        /// </summary>
        public byte[] NextInteger()
        {
            ReadTag(IntegerTag);
            int length = ReadLength();
            if (_position + length > _data.Length)
            {
                throw new FormatException("ASN.1 integer runs past the end of the data.");
            }

            byte[] value = new byte[length];
            Array.Copy(_data, _position, value, 0, length);
            _position += length;
            return value;
        }

        private void ReadTag(byte tag)
        {
            if (_position >= _data.Length || _data[_position] != tag)
            {
                throw new FormatException(string.Format("ASN.1 tag {0:X2} expected.", tag));
            }
            _position++;
        }

        private int ReadLength()
        {
            if (_position >= _data.Length)
            {
                throw new FormatException("ASN.1 length missing.");
            }

            int first = _data[_position++];
            if (first < 0x80)
            {
                return first;
            }

            // Long form: the low bits give the number of length bytes that follow.
            int count = first & 0x7F;
            if (count == 0 || count > 4 || _position + count > _data.Length)
            {
                throw new FormatException("ASN.1 length is not valid.");
            }

            int length = 0;
            for (int i = 0; i < count; i++)
            {
                length = (length << 8) | _data[_position++];
            }
            return length;
        }
    }
}
