/*
 * Serializes values into a byte buffer in the little-endian layout that LoadArchive reads back.
 * Each public Write goes through Reserve, either directly or through Put, before it touches the
 * array, so a write never fails for lack of room. Every Write returns true. Once the array has
 * grown, the caller's own buffer is no longer written to, so the finished bytes have to be taken
 * from GetData, and GetOffset gives the count written.
 */
namespace Galletro.Client.Core.Util
{
    using System;
    using System.Text;

    /// <summary>
    /// Writes little-endian values into a byte array from a start offset; the byte layout is the
    /// one LoadArchive reads. When a value does not fit before the given end, the archive moves to
    /// a larger copy of the array, so callers take the bytes back with GetData.
    /// </summary>
    public class StoreArchive
    {
        byte[] m_data;
        int m_nOffset;
        int m_nLength;

        StoreArchive(byte[] data, int offset, int length)
        {
            // With no buffer, it allocates max(length, 64) bytes. Load(null, 10) gets a 64-byte
            // array with an end of 10, so a write that passes byte 10 only raises the end to 64
            // and does not copy anything.
            m_data = data ?? new byte[System.Math.Max(length, 64)];
            m_nOffset = offset;
            m_nLength = System.Math.Min(length, m_data.Length);
        }

        public static StoreArchive Load(byte[] data, int length)
        {
            return new StoreArchive(data, 0, length);
        }

        /// <summary>
        /// length is the end index in data (the buffer's capacity), not a count from offset.
        /// </summary>
        public static StoreArchive Load(byte[] data, int offset, int length)
        {
            return new StoreArchive(data, offset, length);
        }

        public byte[] GetData() { return m_data; }
        public int GetOffset() { return m_nOffset; }
        public int GetLength() { return m_nLength; }

        /// <summary>
        /// Example: offset 60, end 64, array of 64, size 8. Need is 68, so a new array of max(68,
        /// 128) = 128 bytes is made, the first 60 bytes are copied into it, and the end becomes
        /// 128. Bytes at or after the offset are not carried over.
        /// </summary>
        void Reserve(int size)
        {
            int need = m_nOffset + size;
            if (need <= m_nLength) return;
            if (need > m_data.Length)
            {
                byte[] grown = new byte[System.Math.Max(need, m_data.Length * 2)];
                Array.Copy(m_data, grown, m_nOffset);
                m_data = grown;
            }
            // After the given end has been passed once, the whole array is writable, even when it
            // did not need to grow.
            m_nLength = m_data.Length;
        }

        bool Put(byte[] bytes, int count)
        {
            Reserve(count);
            // Reserve has already made room for count bytes. The source must hold at least count
            // bytes.
            Array.Copy(bytes, 0, m_data, m_nOffset, count);
            m_nOffset += count;
            return true;
        }

        public bool WriteInt8(int val)
        {
            Reserve(1);
            // Only the low 8 bits are stored, so 300 is written as 44.
            m_data[m_nOffset++] = (byte)val;
            return true;
        }

        public bool WriteUInt8(uint val) { return WriteInt8((int)val); }
        public bool WriteInt16(int val) { return Put(BitConverter.GetBytes((short)val), 2); }
        public bool WriteUInt16(uint val) { return Put(BitConverter.GetBytes((ushort)val), 2); }
        public bool WriteInt32(int val) { return Put(BitConverter.GetBytes(val), 4); }
        public bool WriteUInt32(uint val) { return Put(BitConverter.GetBytes(val), 4); }
        public bool WriteInt64(long val) { return Put(BitConverter.GetBytes(val), 8); }
        public bool WriteFloat(float val) { return Put(BitConverter.GetBytes(val), 4); }
        public bool WriteDouble(double val) { return Put(BitConverter.GetBytes(val), 8); }

        public bool WriteObject(ObjectID val)
        {
            // Ident comes before serial, which is the order that LoadArchive.ReadObject expects.
            return WriteUInt32(val.M_nIdent) && WriteUInt32(val.M_nSerial);
        }

        bool WriteCounted(Encoding encoding, string val)
        {
            byte[] bytes = encoding.GetBytes(val ?? string.Empty);
            // The prefix counts bytes, not characters. For example, "ab" as a wide string gets a
            // prefix of 4.
            return WriteInt32(bytes.Length) && Put(bytes, bytes.Length);
        }

        bool WriteTerminated(Encoding encoding, int unit, string val)
        {
            byte[] bytes = encoding.GetBytes(val ?? string.Empty);
            // The terminator is unit zero bytes, so a null or empty string is written as the
            // terminator alone.
            return Put(bytes, bytes.Length) && Put(new byte[unit], unit);
        }

        public bool WriteString(string val) { return WriteCounted(Encoding.UTF8, val); }
        public bool WriteUTF8String(string val) { return WriteCounted(Encoding.UTF8, val); }
        public bool WriteWideStr(string val) { return WriteCounted(Encoding.Unicode, val); }
        public bool WriteStringNoLen(string val) { return WriteTerminated(Encoding.UTF8, 1, val); }
        public bool WriteWideStrNoLen(string val) { return WriteTerminated(Encoding.Unicode, 2, val); }

        /// <summary>
        /// Writes exactly size bytes: the UTF-16LE text cut to leave room for a NUL, then NULs.
        /// </summary>
        public bool WriteUnicodeLen(string val, int size)
        {
            byte[] field = new byte[size];
            byte[] bytes = Encoding.Unicode.GetBytes(val ?? string.Empty);
            // Example: size 10 and "hello" (10 bytes) copies min(10, 8) = 8 bytes, which is "hell"
            // followed by a NUL pair. A size of 0 or 1 copies no text at all.
            Array.Copy(bytes, field, System.Math.Min(bytes.Length, System.Math.Max(0, (size - 2) & ~1)));
            return Put(field, size);
        }

        public bool WriteUserData(byte[] val)
        {
            // A null array is written as a count of 0 with no bytes after it.
            int size = val == null ? 0 : val.Length;
            return WriteInt32(size) && WriteUserDataNoLen(val);
        }

        public bool WriteUserDataNoLen(byte[] val)
        {
            // Null writes nothing and still reports success.
            if (val == null) return true;
            return Put(val, val.Length);
        }
    }
}
