/*
 * Holds one value of any VarType together with its tag. Setters replace the tag and value
 * together. Getters hand the value back either by converting it with System.Convert or, for
 * objects and byte data, by casting on the tag. Byte arrays are copied on the way in and out, and
 * by the copy constructor and Clone, but not by Assign. The conversion getters never throw: a
 * missing or unconvertible value gives the type's default.
 */
namespace Galletro.Client.Core.Util
{
    using System;

    /// <summary>
    /// 可变类型
    /// </summary>
    public class VarData
    {
        /// <summary>
        /// A default instance has tag VT_NONE, so IsNull is true and every getter returns its
        /// default.
        /// </summary>
        public VarData() : this(VarType.VT_NONE, null)
        { }

        /// <summary>
        /// Tag and value are stored as given, without checking that they match. The conversion
        /// getters later convert whatever value is stored.
        /// </summary>
        public VarData(VarType iType, object odata)
        {
            m_eType = iType;
            m_value = odata;
        }

        public VarData(VarData other)
        {
            m_eType = other.m_eType;
            m_value = other.m_value;

            // For VT_DATA the array is cloned, so the two instances don't share a buffer. Other
            // values keep the same reference.
            if (m_eType == VarType.VT_DATA)
                m_value = ((byte[])other.m_value).Clone();
        }

        public VarType Type
        {
            get
            {
                return m_eType;
            }
        }

        /// <summary>
        /// Gives the same result as the copy constructor.
        /// </summary>
        public VarData Clone()
        {
            VarData data = new VarData(VarType.VT_NONE, null);
            data.m_eType = m_eType;

            if (m_eType == VarType.VT_DATA)
                data.m_value = ((byte[])m_value).Clone();
            else
                data.m_value = m_value;

            return data;
        }

        /// <summary>
        /// Unlike Clone, this copies the byte-array reference for VT_DATA, so both instances then
        /// share one buffer.
        /// </summary>
        public void Assign(VarData var)
        {
            m_eType = var.m_eType;
            m_value = var.m_value;
        }

        /// <summary>
        /// 获取当前数据的类型
        /// </summary>
        /// <returns></returns>
        public VarType GetVarType()
        {
            return m_eType;
        }

        /// <summary>
        /// 是否空
        /// </summary>
        /// <returns>空为真，否则为假</returns>
        public bool IsNull()
        {
            return m_eType == VarType.VT_NONE;
        }

        /// <summary>
        /// Dispatches on the tag to the matching getter. VT_NONE, VT_DATA and any unlisted tag give
        /// null, as does any exception from a getter.
        /// </summary>
        public object GetValue()
        {
            try
            {
                switch (m_eType)
                {
                    case VarType.VT_BOOL:
                        return GetBool();
                    case VarType.VT_INT32:
                        return GetInt32();
                    case VarType.VT_INT64:
                        return GetInt64();
                    case VarType.VT_F32:
                        return GetFloat();
                    case VarType.VT_F64:
                        return GetDouble();
                    case VarType.VT_STRING:
                        return GetString();
                    case VarType.VT_WIDESTR:
                        return GetWideStr();
                    case VarType.VT_OBJECT:
                        return GetObject();
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return null;
        }

        public bool GetBool()
        {
            try
            {
                // VT_NONE and VT_COUNT hold no usable value and give false. A VT_STRING holding
                // "true" converts to true. "yes" throws inside Convert and falls to false.
                if (m_eType == VarType.VT_NONE || m_eType == VarType.VT_COUNT)
                    return false;

                return Convert.ToBoolean(m_value);
            }
            catch (Exception)
            {
                // ignored
            }
            return false;
        }

        public Int32 GetInt32()
        {

            try
            {
                if (m_eType == VarType.VT_NONE || m_eType == VarType.VT_COUNT)
                    return 0;

                // Convert rounds rather than truncates, so a VT_F64 holding 2.5 gives 2 and 3.5
                // gives 4. A value outside the Int32 range throws OverflowException and yields 0.
                return Convert.ToInt32(m_value);
            }
            catch (Exception)
            {
                // ignored
            }
            return 0;
        }

        public Int64 GetInt64()
        {
            try
            {
                if (m_eType == VarType.VT_NONE || m_eType == VarType.VT_COUNT)
                    return 0;

                return Convert.ToInt64(m_value);
            }
            catch (Exception)
            {
                // ignored
            }
            return 0;
        }

        public float GetFloat()
        {
            try
            {
                if (m_eType == VarType.VT_NONE || m_eType == VarType.VT_COUNT)
                    return 0;

                return Convert.ToSingle(m_value);
            }
            catch (Exception)
            {
                // ignored
            }
            return 0;
        }

        public double GetDouble()
        {
            try
            {
                if (m_eType == VarType.VT_NONE || m_eType == VarType.VT_COUNT)
                    return 0;

                return Convert.ToDouble(m_value);
            }
            catch (Exception)
            {
                // ignored
            }
            return 0.0;
        }

        public String GetString()
        {
            try
            {
                if (m_eType == VarType.VT_NONE || m_eType == VarType.VT_COUNT)
                    return String.Empty;

                // Formats any stored value as text, so a VT_INT32 holding 7 gives "7".
                return Convert.ToString(m_value);
            }
            catch (Exception)
            {
                // ignored
            }
            return String.Empty;
        }

        public String GetWideStr()
        {
            try
            {
                if (m_eType == VarType.VT_NONE || m_eType == VarType.VT_COUNT)
                    return String.Empty;

                // Uses the same conversion as GetString. Only the tag each setter writes tells the
                // two apart.
                return Convert.ToString(m_value);
            }
            catch (Exception)
            {
                // ignored
            }
            return String.Empty;
        }

        public ObjectID GetObject()
        {
            // Other tags give ObjectID.zero. With VT_OBJECT the value is unboxed directly. If that
            // value is not an ObjectID, an InvalidCastException is thrown here, since this method
            // has no catch.
            if (m_eType != VarType.VT_OBJECT)
                return ObjectID.zero;

            return (ObjectID)m_value;
        }

        public byte[] GetUserData()
        {
            if (m_eType != VarType.VT_DATA)
                return null;

            // Returns a copy, so callers can't change the stored bytes.
            return (byte[])((byte[])m_value).Clone();
        }

        public void SetBool(bool value)
        {
            m_eType = VarType.VT_BOOL;
            m_value = value;
        }

        public void SetInt32(Int32 value)
        {
            m_eType = VarType.VT_INT32;
            m_value = value;
        }

        public void SetInt64(Int64 value)
        {
            m_eType = VarType.VT_INT64;
            m_value = value;
        }

        public void SetFloat(float value)
        {
            m_eType = VarType.VT_F32;
            m_value = value;
        }

        public void SetDouble(double value)
        {
            m_eType = VarType.VT_F64;
            m_value = value;
        }

        public void SetString(String value)
        {
            m_eType = VarType.VT_STRING;
            m_value = value;
        }

        public void SetWideStr(String value)
        {
            m_eType = VarType.VT_WIDESTR;
            m_value = value;
        }

        public void SetObject(ObjectID value)
        {
            m_eType = VarType.VT_OBJECT;
            m_value = value;
        }

        public void SetUserData(byte[] value)
        {
            m_eType = VarType.VT_DATA;
            // The caller's array is cloned, so later changes to it don't reach this instance. A
            // null array throws NullReferenceException.
            m_value = value.Clone();
        }

        VarType m_eType;
        object m_value;
    }
}
