/*
 * Holds an ordered list of VarData values, with typed add, get and set calls addressed by index,
 * and recycles list objects through a static pool. Reads and writes go through At, which turns an
 * out-of-range index into null, so getters fall back to their default and setters report false
 * instead of throwing. Lists taken with GetVarList are meant to come back through Collect once
 * unused; Clone and the constructor do not use the pool.
 */
namespace Galletro.Client.Core.Util
{
    using System.Collections.Generic;

    /// <summary>
    /// Ordered list of typed values (custom message arguments, record rows, role columns). Getters
    /// convert the stored value to the asked type and give the default when the index is out of
    /// range. GetVarList hands out pooled lists; Collect clears one and gives it back.
    /// </summary>
    public class VarList
    {
        /// <summary>
        /// Shared by every thread under its own lock. It holds at most 256 cleared lists, and the
        /// Contains check keeps one list from being pushed twice, which would let two later callers
        /// pop the same object.
        /// </summary>
        static readonly Stack<VarList> ms_pool = new Stack<VarList>();

        /// <summary>
        /// Values in insertion order; the index of every getter and setter is a position in this
        /// list.
        /// </summary>
        readonly List<VarData> m_values = new List<VarData>();

        public static VarList GetVarList()
        {
            // Only the pop is guarded; building a new list when the pool is empty touches no
            // shared state.
            lock (ms_pool)
            {
                if (ms_pool.Count > 0)
                    return ms_pool.Pop();
            }
            return new VarList();
        }

        public void Collect()
        {
            // Clearing before the push means a list later handed out by GetVarList starts empty.
            // When the pool already holds 256 lists, this one is simply not kept.
            Clear();
            lock (ms_pool)
            {
                if (ms_pool.Count < 256 && !ms_pool.Contains(this))
                    ms_pool.Push(this);
            }
        }

        public int GetCount()
        {
            return m_values.Count;
        }

        public void Clear()
        {
            m_values.Clear();
        }

        public VarList Clone()
        {
            // The copy is a fresh list, not one from the pool, and holds what VarData.Clone gives
            // for each value rather than the source's own VarData references.
            VarList list = new VarList();
            list.Copy(this);
            return list;
        }

        /// <summary>
        /// Appends copies of all values of src.
        /// </summary>
        public void Copy(VarList src)
        {
            // A null source appends nothing.
            if (src != null)
                Copy(src, 0, src.GetCount());
        }

        /// <summary>
        /// Appends copies of the values of src from begin up to (not including) end.
        /// </summary>
        public void Copy(VarList src, int begin, int end)
        {
            if (src == null)
                return;
            // end is clamped once, before the loop, so copying a list into itself appends each
            // original value once instead of growing forever. A negative begin starts at 0, and
            // begin >= end appends nothing; e.g. a 3-value source with begin -2 and end 10 appends
            // values 0, 1 and 2.
            if (end > src.m_values.Count)
                end = src.m_values.Count;
            for (int i = begin < 0 ? 0 : begin; i < end; i++)
                m_values.Add(src.m_values[i].Clone());
        }

        /// <summary>
        /// Appends an empty value of the given type (a new record row cell).
        /// </summary>
        public void Add(VarType type)
        {
            VarData data = new VarData();
            // A type with no case here, such as VT_NONE, still appends a VarData on which no
            // setter has been called.
            switch (type)
            {
                case VarType.VT_BOOL: data.SetBool(false); break;
                case VarType.VT_INT32: data.SetInt32(0); break;
                case VarType.VT_INT64: data.SetInt64(0); break;
                case VarType.VT_F32: data.SetFloat(0); break;
                case VarType.VT_F64: data.SetDouble(0); break;
                case VarType.VT_STRING: data.SetString(string.Empty); break;
                case VarType.VT_WIDESTR: data.SetWideStr(string.Empty); break;
                case VarType.VT_OBJECT: data.SetObject(ObjectID.zero); break;
                case VarType.VT_DATA: data.SetUserData(new byte[0]); break;
            }
            m_values.Add(data);
        }

        VarData At(int index)
        {
            // The single bounds check for every getter and setter: index -1 or index == Count
            // gives null.
            return index >= 0 && index < m_values.Count ? m_values[index] : null;
        }

        public VarType GetType(int index)
        {
            VarData data = At(index);
            // An out-of-range index reports VT_NONE instead of throwing.
            return data == null ? VarType.VT_NONE : data.Type;
        }

        public bool GetBool(int index, bool defValue = false)
        {
            VarData data = At(index);
            return data == null ? defValue : data.GetBool();
        }

        public int GetInt32(int index, int defValue = 0)
        {
            VarData data = At(index);
            return data == null ? defValue : data.GetInt32();
        }

        public long GetInt64(int index, long defValue = 0)
        {
            VarData data = At(index);
            return data == null ? defValue : data.GetInt64();
        }

        public float GetFloat(int index, float defValue = 0f)
        {
            VarData data = At(index);
            return data == null ? defValue : data.GetFloat();
        }

        public double GetDouble(int index, double defValue = 0d)
        {
            VarData data = At(index);
            return data == null ? defValue : data.GetDouble();
        }

        public string GetString(int index, string defValue = "")
        {
            VarData data = At(index);
            return data == null ? defValue : data.GetString();
        }

        public string GetWideStr(int index, string defValue = "")
        {
            VarData data = At(index);
            return data == null ? defValue : data.GetWideStr();
        }

        /// <summary>
        /// The default new ObjectID() has both halves 0, the same as ObjectID.zero.
        /// </summary>
        public ObjectID GetObject(int index, ObjectID defValue = new ObjectID())
        {
            VarData data = At(index);
            return data == null ? defValue : data.GetObject();
        }

        public byte[] GetUserData(int index, byte[] defValue = null)
        {
            VarData data = At(index);
            return data == null ? defValue : data.GetUserData();
        }

        VarData Append()
        {
            // Appends first and lets the Add* caller set the value, so each Add* call grows the
            // list by exactly one.
            VarData data = new VarData();
            m_values.Add(data);
            return data;
        }

        public void AddBool(bool value) { Append().SetBool(value); }
        public void AddInt(int value) { Append().SetInt32(value); }
        public void AddInt64(long value) { Append().SetInt64(value); }
        public void AddFloat(float value) { Append().SetFloat(value); }
        public void AddDouble(double value) { Append().SetDouble(value); }
        /// <summary>
        /// A null argument is stored as an empty string, and in AddUserData as an empty array,
        /// never as null.
        /// </summary>
        public void AddString(string value) { Append().SetString(value ?? string.Empty); }
        public void AddWideStr(string value) { Append().SetWideStr(value ?? string.Empty); }
        public void AddObject(ObjectID value) { Append().SetObject(value); }
        public void AddUserData(byte[] value) { Append().SetUserData(value ?? new byte[0]); }

        public bool SetBool(int index, bool value)
        {
            VarData data = At(index);
            // Set* never appends: an out-of-range index leaves the list unchanged and returns
            // false, while a valid one overwrites the value in place.
            if (data == null) return false;
            data.SetBool(value);
            return true;
        }

        public bool SetInt(int index, int value)
        {
            VarData data = At(index);
            if (data == null) return false;
            data.SetInt32(value);
            return true;
        }

        public bool SetInt64(int index, long value)
        {
            VarData data = At(index);
            if (data == null) return false;
            data.SetInt64(value);
            return true;
        }

        public bool SetFloat(int index, float value)
        {
            VarData data = At(index);
            if (data == null) return false;
            data.SetFloat(value);
            return true;
        }

        public bool SetDouble(int index, double value)
        {
            VarData data = At(index);
            if (data == null) return false;
            data.SetDouble(value);
            return true;
        }

        public bool SetString(int index, string value)
        {
            VarData data = At(index);
            if (data == null) return false;
            data.SetString(value ?? string.Empty);
            return true;
        }

        public bool SetWideStr(int index, string value)
        {
            VarData data = At(index);
            if (data == null) return false;
            data.SetWideStr(value ?? string.Empty);
            return true;
        }

        public bool SetObject(int index, ObjectID value)
        {
            VarData data = At(index);
            if (data == null) return false;
            data.SetObject(value);
            return true;
        }

        public bool SetUserData(int index, byte[] value)
        {
            VarData data = At(index);
            if (data == null) return false;
            data.SetUserData(value ?? new byte[0]);
            return true;
        }
    }
}
