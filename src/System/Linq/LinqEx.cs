/*
 * Small helpers for object arrays and dictionaries. They find an element by reference, prepend a
 * value to an argument array, slice a dictionary by enumeration position and write an int-to-int
 * dictionary as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Linq
{
    public static class LinqEx
    {
        /// <summary>
        /// 元素获取
        /// </summary>
        public static int IndexOf(this object[] values, object value)
        {
            for (int i = 0; i < values.Length; i++)
            {
                // object == compares references, so a separately boxed 1 or a distinct string
                // instance with equal text is not found.
                if (values[i] == value)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 添加数组内容到数组头
        /// </summary>
        public static object[] AddArray(this object obj, params object[] args)
        {
            // A null or empty args still yields a one-element array holding obj.
            if (args == null || args.Length == 0)
            {
                return new object[] { obj };
            }

            // obj = 5 with args {"a", "b"} gives {5, "a", "b"}.
            var size = args.Length + 1;
            var newArgs = new object[size];
            newArgs[0] = obj;
            for (int i = 0; i < args.Length; i++)
            {
                newArgs[i + 1] = args[i];
            }

            return newArgs;

        }

        /// <summary>
        /// 获取子字典
        /// </summary>
        public static Dictionary<K, V> GetSubDict<K, V>(this Dictionary<K, V> dict, int startIndex, int getCount)
        {
            var subDict = new Dictionary<K, V>();
            // A range that runs past the end returns an empty dictionary, not a partial one. With
            // 5 entries, start 3 and count 3 gives nothing, while start 1 and count 3 gives the
            // 2nd to 4th entries in enumeration order.
            if (startIndex + getCount > dict.Count)
            {
                return subDict;
            }

            var index = 0;
            var count = 0;

            foreach (var item in dict)
            {
                if (index < startIndex)
                {
                    index++;
                    continue;
                }
                else
                {
                    if (count >= getCount)
                    {
                        break;
                    }
                    else
                    {
                        subDict.Add(item.Key, item.Value);
                        index++;
                        count++;
                    }
                }
            }

            return subDict;
        }

        public static string GetDicToStr(this Dictionary<int, int> dict, bool clearZero = false)
        {
            var text = string.Empty;

            foreach (var item in dict)
            {
                if (item.Value == 0 && clearZero)
                {
                    continue;
                }
                // Each pair becomes "key,value;", so {1:2, 3:0} with clearZero gives "1,2;". An
                // empty dictionary gives an empty string.
                text += item.Key + "," + item.Value + ";";
            }

            return text;
        }
    }
}
