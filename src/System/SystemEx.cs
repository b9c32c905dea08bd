/*
 * Extension methods on built-in types. They produce compact number text with Chinese or English
 * magnitude suffixes, look up translations and parse flag sums, type names, vectors and ids. They
 * also format strings without throwing, test for substrings and build resource and persistent file
 * paths from Unity's data folders. Several helpers return zero or the input text on bad input
 * instead of throwing.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace System
{
    /// <summary>
    /// 常用系统方法
    /// </summary>
    public static class SystemEx
    {
        /// <summary>
        /// 转为Int型显示
        /// </summary>
        public static string ToIntValue(this int value, bool bEng = true)
        {
            return value.ToString();
        }

        /// <summary>
        /// 转为Long型显示
        /// </summary>
        public static string ToLongValue(this long value, bool bEng = true)
        {
            // bEng selects K/M/G suffixes; otherwise the Chinese ten-thousand and hundred-million
            // units are used.
            return bEng ? ToEngIntValue(value) : ToCnIntValue(value);
        }

        private static string ToCnIntValue(this long value)
        {
            // Values under 100000, including all negatives, print unchanged.
            if (value < 100000)
            {
                return value.ToString();
            }
            else if (value < 100000)
            {
                return value / 100 / 100f + "万";
            }
            else if (value < 100000000)
            {
                // Whole ten-thousands, truncated: 123456 gives "12万".
                return value / 10000 + "万";
            }
            else if (value < 1000000000)
            {
                // Two decimals of hundred-millions: 123456789 / 1000000 = 123, then / 100f gives
                // "1.23亿".
                return value / 1000000 / 100f + "亿";
            }
            else
                return value / 100000000 + "亿";
        }

        private static string ToEngIntValue(this long value)
        {
            // Values under 100000, including negatives, print unchanged.
            if (value < 100000)
            {
                return value.ToString();
            }
            else if (value < 10000000)
            {
                // Integer thousands: 2345678 gives "2345K".
                return value / 1000 + "K";
            }
            else if (value < 10000000000)
            {
                // Integer millions: 123456789 gives "123M". Values of 10000000000 and above use
                // whole billions with G.
                return value / 1000000 + "M";
            }
            else
                return value / 1000000000 + "G";
        }

        /// <summary>
        /// 调用文件翻译方法
        /// </summary>
        public static string ToTranslate(this string text)
        {
            return TextManager.GetString(text);
        }

        /// <summary>
        /// 解析字符串枚举叠加值
        /// </summary>
        public static object ToFlagsEnum(this string value, Type type)
        {
            try
            {
                int result = 0;
                int item = 0;

                // A single integer string is taken as the combined value directly.
                if (int.TryParse(value, out result))
                {
                    return result;
                }

                // Otherwise comma-separated numbers are summed and parts that do not parse are
                // skipped, so "1,x,4" gives 5. The result is a boxed int, and type is used only in
                // the error log.
                var parts = value.Split(',');
                for (var i = 0; i < parts.Length; i++)
                {
                    if (int.TryParse(parts[i], out item))
                    {
                        result += item;
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                // A null value reaches here because Split throws; the method then returns 0.
                Debug.LogErrorFormat("ToEnum is Faild! Enum value '{0}' not found by {1}\n{2}", value, type.ToString(), e.Message);

                return 0;
            }


        }

        /// <summary>
        /// 根据类型名获取类型
        /// </summary>
        public static Type ToType(this string TypeName)
        {
            Assembly ass = null;
            foreach (var item in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Only the assembly named Assembly-CSharp is searched, so types defined in other
                // assemblies are not found.
                if (item.GetName().Name == "Assembly-CSharp")
                {
                    ass = item;
                    break;
                }
            }
            if (ass == null)
            {
                UnityEngine.Debug.LogError("ToType Faild. Cant find assembly.");
                return null;
            }

            Type tempType = UnityEngine.Types.GetType(TypeName, ass.FullName);
            return tempType;
        }

        /// <summary>
        /// 获取向量3
        /// </summary>
        public static Vector3 ToVector3(this string text)
        {
            var posArray = text.Split(',');
            // Fewer than three comma parts give Vector3.zero; extra parts are ignored.
            if (posArray.Length < 3)
            {
                return Vector3.zero;
            }
            var v = Vector3.zero;
            // A part that does not parse leaves that component at 0, so "1,a,3" gives (1, 0, 3).
            // Parsing uses the current culture.
            float.TryParse(posArray[0], out v.x);
            float.TryParse(posArray[1], out v.y);
            float.TryParse(posArray[2], out v.z);
            return v;
        }

        /// <summary>
        /// 判断字符串是否空或者为空字符串
        /// </summary>
        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// 判断字符串是否为NULL或者不为空
        /// </summary>
        public static bool NotNullOrEmpty(this string text)
        {
            return !text.IsNullOrEmpty();
        }

        /// <summary>
        /// 字符串格式扩展
        /// </summary>
        public static string FormatEx(this string text, params object[] args)
        {
            try
            {
                // A malformed format string or too few arguments is logged, and the unformatted
                // text is returned.
                return string.Format(text, args);
            }
            catch (Exception err)
            {
                Debug.LogErrorFormat("{0}\n{1}", err.Message, err.StackTrace);
                return text;
            }
        }

        /// <summary>
        /// 包含其中的任一一个
        /// </summary>
        public static bool ContainsOr(this string text, params string[] vars)
        {
            // An empty vars list gives false here and true in ContainsAnd.
            for (int i = 0; i < vars.Length; i++)
            {
                if (text.Contains(vars[i]))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 包含其中的所有
        /// </summary>
        public static bool ContainsAnd(this string text, params string[] vars)
        {
            for (int i = 0; i < vars.Length; i++)
            {
                if (!text.Contains(vars[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public static int ToQusetId(this string text)
        {
            int id = -1;
            // Non-numeric or null text returns 0, because TryParse writes 0 to id when it fails.
            int.TryParse(text, out id);
            return id;
        }

        public static string ToResourcePath(this string text)
        {
            // "cfg" becomes "<dataPath>/AssetData/cfg.bytes".
            return string.Format("{0}/AssetData/{1}.bytes", Application.dataPath, text);
        }

        public static string ToPersistentPath(this string text, int vaPath)
        {
            // vaPath becomes the extension: "cfg" and 3 give "<persistentDataPath>/cfg.3".
            return string.Format("{0}/{1}.{2}", Application.persistentDataPath, text, vaPath);
        }

        public static string ToStreamingPath(this string text, int vaPath)
        {
            return Application.dataPath;
        }


        public static string ToFileName(this string text, int vaPath)
        {
            // Every "bytes" substring is replaced: "ui.bytes" and 2 give
            // "assets/ABVersions/ui.unzip.2".
            return string.Format("assets/ABVersions/{0}.{1}", text.Replace("bytes", "unzip"), vaPath);
        }

    }
}
