/*
 * Static helpers that turn comma-separated config strings into Vector3 values, string arrays and
 * pairs of ints. They also parse single ints and floats with a fallback, and concatenate values.
 * The template classes call ParseVector3 from their Init methods to convert text read from XML
 * attributes, and WantedConfigData uses IntParse to read numeric settings. Only StringBuilder
 * keeps state: one builder shared by every call.
 */
using UnityEngine;
using System.Text;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

public class TemplateUtilTools
{
    /// <summary>
    /// Shared by every StringBuilder call and cleared at the start of each one, so the text from an
    /// earlier call survives only in the string that call returned.
    /// </summary>
    private static StringBuilder mstrbuilder = new StringBuilder();
    /// <summary>
    /// Expects exactly three comma-separated floats, e.g. "1.5,0,-2" gives (1.5, 0, -2). Null,
    /// empty or a part count other than three gives Vector3.zero, while a non-numeric part makes
    /// float.Parse throw.
    /// </summary>
    public static Vector3 ParseVector3(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return Vector3.zero;
        }
        string[] arr = str.Split(new char[] { ',' });
        if (null == arr || 3 != arr.Length)
        {
            return Vector3.zero;
        }
        Vector3 result = Vector3.zero;
        result.x = float.Parse(arr[0]);
        result.y = float.Parse(arr[1]);
        result.z = float.Parse(arr[2]);
        return result;
    }

    /// <summary>
    /// Same parsing as ParseVector3, but a part count other than three returns false and leaves
    /// vector at Vector3.zero; str must be non-null for Split to run.
    /// </summary>
    public static bool TryParseVector3(string str, out Vector3 vector)
    {
        vector = Vector3.zero;
        string[] arr = str.Split(new char[] { ',' });
        if (null == arr || 3 != arr.Length)
        {
            return false;
        }
        vector.x = float.Parse(arr[0]);
        vector.y = float.Parse(arr[1]);
        vector.z = float.Parse(arr[2]);
        return true;
    }

    /// <summary>
    /// Drops empty entries, so "1,,2" gives {"1","2"}; null or empty input gives a one-element
    /// array holding an empty string rather than an empty array.
    /// </summary>
    public static string[] FormatStringDot(string value)
    {
        if (string.IsNullOrEmpty(value)) { return new string[] {string.Empty}; }
        return value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
    }
    /// <summary>
    /// 拼接字符串
    /// </summary>
    public static string StringBuilder(params object[] args)
    {
        // Clearing first keeps text from the previous call out of this result. Null elements
        // append nothing, and null args returns an empty string.
        mstrbuilder.Remove(0, mstrbuilder.Length);
        if (null != args)
        {
            for (int i = 0, max = args.Length; i < max; ++i)
            {
                mstrbuilder.Append(args[i]);
            }
        }
        return mstrbuilder.ToString();
    }
    /// <summary>
    /// Reads the parts as consecutive pairs: "1,2,3,4" gives {{1,2},{3,4}}. Null, empty or an odd
    /// part count returns null, and a non-integer part makes int.Parse throw.
    /// </summary>
    public static int[,] ParseInts(string str)
    {
        int[,] retArr = null;
        if (!string.IsNullOrEmpty(str))
        {
            string[] arr = str.Split(new char[] { ',' });
            if (0 == arr.Length % 2)
            {
                int pairCount = arr.Length / 2;
                retArr = new int[pairCount, 2];
                int index = 0;
                for (int i = 0; i < pairCount; i++)
                {
                    retArr[i, 0] = int.Parse(arr[2 * index]);
                    retArr[i, 1] = int.Parse(arr[2 * index + 1]);
                    index++;
                }
            }
        }
        return retArr;
    }

    /// <summary>
    /// Same pairing for a short array, e.g. {5,6,7,8} gives {{5,6},{7,8}}; an odd length returns
    /// null.
    /// </summary>
    public static int[,] ParseInts(short[] arr)
    {
        int[,] retArr = null;
        if (0 == arr.Length % 2)
        {
            int pairCount = arr.Length / 2;
            retArr = new int[pairCount, 2];
            int index = 0;
            for (int i = 0; i < pairCount; i++)
            {
                retArr[i, 0] = arr[2 * index];
                retArr[i, 1] = arr[2 * index + 1];
                index++;
            }
        }
        return retArr;
    }

    /// <summary>
    /// Trims before parsing, so " 42 " gives 42; null, empty or unparsable text such as "abc" gives
    /// defaultValue.
    /// </summary>
    public static int IntParse(string value, int defaultValue = 0)
    {
        if (string.IsNullOrEmpty(value))
        {
            return defaultValue;
        }

        value = value.Trim();
        int result;
        if (Int32.TryParse(value, out result))
        {
            return result;
        }
        return defaultValue;
    }

    /// <summary>
    /// Float counterpart of IntParse with the same trim and fallback rules.
    /// </summary>
    public static float FloatParse(string value, float defaultValue = 0)
    {
        if (string.IsNullOrEmpty(value))
        {
            return defaultValue;
        }

        value = value.Trim();
        float result;
        if (float.TryParse(value, out result))
        {
            return result;
        }
        return defaultValue;
    }
}
