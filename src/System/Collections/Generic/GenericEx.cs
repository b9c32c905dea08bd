/*
 * Extension helpers for lists, arrays and dictionaries. They build a value array ordered by a
 * numeric prefix, join array items into display or log text while logging null items, and add
 * items only when not already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Collections.Generic
{
    /// <summary>
    /// 泛型扩展以及List扩展
    /// </summary>
    public static class GenericEx
    {
        /// <summary>
        /// 将字符串中的数据转为数组输出
        /// </summary>
        public static string[] ToSortArray(this List<string> list, params char[] separator)
        {
            var size = list.Count;
            var sdict = new Dictionary<int, string>();
            for (int i = 0; i < size; i++)
            {
                // Each entry must read number, separator, value: "2:b" and "1:a" split on ':' give
                // ["a", "b"]. Only the first two parts are used. A non-numeric prefix throws
                // FormatException, a missing separator throws IndexOutOfRangeException and a
                // repeated number throws ArgumentException.
                var parts = list[i].Split(separator);
                sdict.Add(int.Parse(parts[0]), parts[1]);
            }

            return (from var in sdict orderby var.Key select var.Value).ToArray();
        }

        /// <summary>
        /// 获取数组内容
        /// </summary>
        public static string ToTextContent(this object[] list)
        {
            var text = string.Empty;
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i] != null)
                {
                    text = text + list[i].ToString() + "\n";
                }
                else
                {
                    UnityEngine.Debug.LogErrorFormat("ToTextContent error! 列表元素[{0}]={1}", i, "NULL");
                }
            }

            // The final newline is dropped only when the text is over two characters, so ["ab"]
            // gives "ab" while ["a"] keeps "a\n". An empty or all-null array gives an empty
            // string.
            return text.Length > 2 ? text.Remove(text.Length - 1) : text;
        }

        public static string ToDebugString(this List<object> list)
        {
            return ToDebugString(list.ToArray());
        }

        public static string ToDebugString(this object[] list)
        {
            var text = string.Empty;
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i] != null)
                {
                    text = text + list[i].ToString() + ", ";
                }
                else
                {
                    UnityEngine.Debug.LogErrorFormat("ToDebugString error! 列表元素[{0}]={1}", i, "NULL");
                }
            }

            // Strips the trailing ", ": ["a", "b"] builds "a, b, " and returns "a, b".
            return text.Length > 2 ? text.Remove(text.Length - 2) : text;
        }

        /// <summary>
        /// 只添加一次
        /// </summary>
        public static void AddOnly<T>(this List<T> list, T value)
        {
            // Presence is checked with the element type's Equals, so reference types without an
            // override are compared by identity.
            if (!list.Contains(value))
            {
                list.Add(value);
            }
        }

        public static void AddOnly<K, V>(this Dictionary<K, V> dict, K key, V value)
        {
            // An existing key keeps its old value; the new value is discarded rather than
            // replacing it.
            if (!dict.ContainsKey(key))
            {
                dict.Add(key, value);
            }
        }

    }
}
