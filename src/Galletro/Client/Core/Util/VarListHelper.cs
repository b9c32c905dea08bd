/*
 * Null-tolerant static wrappers around VarList. Every getter, setter and appender checks the list
 * for null before delegating to the matching VarList member. On a null list, getters fall back to
 * a value, setters report false and appenders do nothing, so callers can pass a list that may be
 * absent without guarding it themselves. The ranged AddUserData copies a slice into a new array
 * and passes it to the single-array overload.
 */
using UnityEngine;

namespace Galletro.Client.Core.Util
{
    public static class VarListHelper
    {
        #region Query
        /// <summary>
        /// A null list reports VT_NONE rather than throwing, so callers can treat a missing list
        /// like an empty slot.
        /// </summary>
        public static VarType GetType(VarList pValues, int index)
        {
            if (null == pValues)
                return VarType.VT_NONE;
            return pValues.GetType(index);
        }
        /// <summary>
        /// On a null list this returns false, not defValue, so GetBool(null, 0, true) yields false;
        /// only a non-null list honours defValue.
        /// </summary>
        public static bool GetBool(VarList pValues, int index, bool defValue = false)
        {
            if (null == pValues)
                return false;
            return pValues.GetBool(index, defValue);
        }
        /// <summary>
        /// A null list yields defValue; otherwise VarList.GetInt32 decides what a missing or
        /// mistyped index returns, with defValue passed through to it.
        /// </summary>
        public static int GetInt32(VarList pValues, int index, int defValue = 0)
        {
            if (null == pValues)
                return defValue;
            return pValues.GetInt32(index, defValue);
        }
        public static long GetInt64(VarList pValues, int index, long defValue = 0)
        {
            if (null == pValues)
                return defValue;
            return pValues.GetInt64(index, defValue);
        }
        public static float GetFloat(VarList pValues, int index, float defValue = 0.0f)
        {
            if (null == pValues)
                return defValue;
            return pValues.GetFloat(index, defValue);
        }
        /// <summary>
        /// The default 0.0f is a float literal widened to the double 0.0.
        /// </summary>
        public static double GetDouble(VarList pValues, int index, double defValue = 0.0f)
        {
            if (null == pValues)
                return defValue;
            return pValues.GetDouble(index, defValue);
        }
        public static string GetString(VarList pValues, int index, string defValue = "")
        {
            if (null == pValues)
                return defValue;
            return pValues.GetString(index, defValue);
        }
        /// <summary>
        /// Unlike GetString, a null list returns string.Empty whatever defValue is, so
        /// GetWideStr(null, 0, "x") gives an empty string.
        /// </summary>
        public static string GetWideStr(VarList pValues, int index, string defValue = "")
        {
            if (null == pValues)
                return string.Empty;
            return pValues.GetWideStr(index, defValue);
        }
        /// <summary>
        /// A default of new ObjectID() is only allowed for a value type and gives its
        /// zero-initialised value.
        /// </summary>
        public static ObjectID GetObject(VarList pValues, int index, ObjectID defValue = new ObjectID())
        {
            if (null == pValues)
                return defValue;
            return pValues.GetObject(index, defValue);
        }
        /// <summary>
        /// A null list returns null even when a non-null defValue is supplied.
        /// </summary>
        public static byte[] GetUserData(VarList pValues, int index, byte[] defValue = null)
        {
            if (null == pValues)
                return null;
            return pValues.GetUserData(index, defValue);
        }

        /// <summary>
        /// Every setter follows one contract: false when the list is null, otherwise whatever the
        /// VarList setter returns for that index.
        /// </summary>
        public static bool SetBool(VarList pValues, int index, bool value)
        {
            if (null == pValues)
                return false;
            return pValues.SetBool(index, value);
        }
        public static bool SetInt32(VarList pValues, int index, int value)
        {
            if (null == pValues)
                return false;
            // VarList's 32-bit setter is named SetInt, so this wrapper's name differs from the
            // member it calls.
            return pValues.SetInt(index, value);
        }
        public static bool SetInt64(VarList pValues, int index, long value)
        {
            if (null == pValues)
                return false;
            return pValues.SetInt64(index, value);
        }
        public static bool SetFloat(VarList pValues, int index, float value)
        {
            if (null == pValues)
                return false;
            return pValues.SetFloat(index, value);
        }
        public static bool SetDouble(VarList pValues, int index, double value)
        {
            if (null == pValues)
                return false;
            return pValues.SetDouble(index, value);
        }
        public static bool SetString(VarList pValues, int index, string value)
        {
            if (null == pValues)
                return false;
            return pValues.SetString(index, value);
        }
        public static bool SetWideStr(VarList pValues, int index, string value)
        {
            if (null == pValues)
                return false;
            return pValues.SetWideStr(index, value);
        }
        public static bool SetObject(VarList pValues, int index, ObjectID value)
        {
            if (null == pValues)
                return false;
            return pValues.SetObject(index, value);
        }
        public static bool SetUserData(VarList pValues, int index, byte[] value)
        {
            if (null == pValues)
                return false;
            return pValues.SetUserData(index, value);
        }

        /// <summary>
        /// Appenders return nothing, so with a null list the value is silently dropped and the
        /// caller cannot tell.
        /// </summary>
        public static void AddBool(VarList pValues, bool value)
        {
            if (null == pValues)
                return;
            pValues.AddBool(value);
        }
        public static void AddInt(VarList pValues, int value)
        {
            if (null == pValues)
                return;
            pValues.AddInt(value);
        }
        public static void AddInt64(VarList pValues, long value)
        {
            if (null == pValues)
                return;
            pValues.AddInt64(value);
        }
        public static void AddFloat(VarList pValues, float value)
        {
            if (null == pValues)
                return;
            pValues.AddFloat(value);
        }
        public static void AddDouble(VarList pValues, double value)
        {
            if (null == pValues)
                return;
            pValues.AddDouble(value);
        }
        public static void AddString(VarList pValues, string value)
        {
            if (null == pValues)
                return;
            pValues.AddString(value);
        }

        public static void AddWideStr(VarList pValues, string value)
        {
            if (null == pValues)
                return;
            pValues.AddWideStr(value);
        }

        public static void AddObject(VarList pValues, ObjectID value)
        {
            if (null == pValues)
                return;
            pValues.AddObject(value);
        }

        public static void AddUserData(VarList pValues, byte[] value)
        {
            if (null == pValues)
                return;
            pValues.AddUserData(value);
        }

        /// <summary>
        /// Copies size bytes of value, starting at start, into a new array and adds that array as
        /// one entry. For example, a 10-byte value with start 2 and size 4 adds bytes 2 through 5.
        /// The copy is made only when the list is non-null. Array.Copy throws if value is null or
        /// the range runs past its end, and a negative size throws when the array is allocated.
        /// </summary>
        public static void AddUserData(VarList pValues, byte[] value, int start, int size)
        {
            if (null != pValues)
            {
                byte[] tmp = new byte[size];
                System.Array.Copy(value, start, tmp, 0, size);
                AddUserData(pValues, tmp);
            }
        }

        #endregion
    }
}
