namespace Galletro.Client.Core.Util
{
    using System;
    using System.Text;

    /// <summary>
    /// Reads little-endian values from a byte array between a start offset and an end index. Every
    /// Read returns false (and leaves the target as it was) when the data runs out.
    /// Layout, shared with StoreArchive: String/UTF8String = u32 byte count + UTF-8 bytes;
    /// WideStr = u32 byte count + UTF-16LE bytes; *NoLen strings end at a NUL (one byte, or two for
    /// wide) or at the end of the data; UserData = u32 byte count + bytes; ObjectID = u32 ident,
    /// u32 serial; UnicodeLen = a fixed-size field of UTF-16LE padded with NULs.
    /// </summary>
    public class LoadArchive
    {
        byte[] m_data;
        int m_nOffset;
        int m_nLength;

        LoadArchive(byte[] data, int offset, int length)
        {
            m_data = data;
            m_nOffset = offset;
            m_nLength = System.Math.Min(length, data == null ? 0 : data.Length);
        }

        public static LoadArchive Load(byte[] data, int length)
        {
            return new LoadArchive(data, 0, length);
        }

        /// <summary>
        /// length is the end index in data, so Load(buf, 1, size) reads buf[1..size).
        /// </summary>
        public static LoadArchive Load(byte[] data, int offset, int length)
        {
            return new LoadArchive(data, offset, length);
        }

        public byte[] GetData() { return m_data; }
        public int GetOffset() { return m_nOffset; }
        public int GetLength() { return m_nLength; }

        bool Has(int size)
        {
            return size >= 0 && m_nOffset + size <= m_nLength;
        }

        public bool ReadInt8(ref int val)
        {
            if (!Has(1)) return false;
            val = (sbyte)m_data[m_nOffset++];
            return true;
        }

        public bool ReadUInt8(ref uint val)
        {
            if (!Has(1)) return false;
            val = m_data[m_nOffset++];
            return true;
        }

        public bool ReadInt16(ref int val)
        {
            if (!Has(2)) return false;
            val = BitConverter.ToInt16(m_data, m_nOffset);
            m_nOffset += 2;
            return true;
        }

        public bool ReadUInt16(ref uint val)
        {
            if (!Has(2)) return false;
            val = BitConverter.ToUInt16(m_data, m_nOffset);
            m_nOffset += 2;
            return true;
        }

        public bool ReadInt32(ref int val)
        {
            if (!Has(4)) return false;
            val = BitConverter.ToInt32(m_data, m_nOffset);
            m_nOffset += 4;
            return true;
        }

        public bool ReadUInt32(ref uint val)
        {
            if (!Has(4)) return false;
            val = BitConverter.ToUInt32(m_data, m_nOffset);
            m_nOffset += 4;
            return true;
        }

        public bool ReadInt64(ref long val)
        {
            if (!Has(8)) return false;
            val = BitConverter.ToInt64(m_data, m_nOffset);
            m_nOffset += 8;
            return true;
        }

        public bool ReadFloat(ref float val)
        {
            if (!Has(4)) return false;
            val = BitConverter.ToSingle(m_data, m_nOffset);
            m_nOffset += 4;
            return true;
        }

        public bool ReadDouble(ref double val)
        {
            if (!Has(8)) return false;
            val = BitConverter.ToDouble(m_data, m_nOffset);
            m_nOffset += 8;
            return true;
        }

        public bool ReadObject(ref ObjectID val)
        {
            if (!Has(8)) return false;
            val = new ObjectID(BitConverter.ToUInt32(m_data, m_nOffset), BitConverter.ToUInt32(m_data, m_nOffset + 4));
            m_nOffset += 8;
            return true;
        }

        bool ReadCounted(Encoding encoding, ref string val)
        {
            uint size = 0;
            int start = m_nOffset;
            if (!ReadUInt32(ref size)) return false;
            if (size > int.MaxValue || !Has((int)size))
            {
                m_nOffset = start;
                return false;
            }
            val = encoding.GetString(m_data, m_nOffset, (int)size).TrimEnd('\0');
            m_nOffset += (int)size;
            return true;
        }

        bool ReadTerminated(Encoding encoding, int unit, ref string val)
        {
            int end = m_nOffset;
            while (end + unit <= m_nLength && !(m_data[end] == 0 && (unit == 1 || m_data[end + 1] == 0)))
                end += unit;
            val = encoding.GetString(m_data, m_nOffset, end - m_nOffset);
            // Skip the terminator when there is one.
            m_nOffset = System.Math.Min(end + unit, m_nLength);
            return true;
        }

        public bool ReadString(ref string val) { return ReadCounted(Encoding.UTF8, ref val); }
        public bool ReadUTF8String(ref string val) { return ReadCounted(Encoding.UTF8, ref val); }
        public bool ReadWideStr(ref string val) { return ReadCounted(Encoding.Unicode, ref val); }
        public bool ReadStringNoLen(ref string val) { return ReadTerminated(Encoding.UTF8, 1, ref val); }
        public bool ReadUTF8StringNoLen(ref string val) { return ReadTerminated(Encoding.UTF8, 1, ref val); }
        public bool ReadWideStrNoLen(ref string val) { return ReadTerminated(Encoding.Unicode, 2, ref val); }

        /// <summary>
        /// A fixed field of size bytes holding UTF-16LE text padded with NULs.
        /// </summary>
        public bool ReadUnicodeLen(ref string val, int size)
        {
            if (!Has(size)) return false;
            val = Encoding.Unicode.GetString(m_data, m_nOffset, size & ~1);
            int nul = val.IndexOf('\0');
            if (nul >= 0) val = val.Substring(0, nul);
            m_nOffset += size;
            return true;
        }

        /// <summary>
        /// Copies size bytes into val, allocating it when it is null or too small.
        /// </summary>
        public bool ReadUserDataNoLen(ref byte[] val, int size)
        {
            if (!Has(size)) return false;
            if (val == null || val.Length < size) val = new byte[size];
            Array.Copy(m_data, m_nOffset, val, 0, size);
            m_nOffset += size;
            return true;
        }
    }
}
