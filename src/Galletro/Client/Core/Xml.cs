/*
 * Holds shared constants for the client's messaging: a message terminator byte, buffer and name
 * length limits, and integer codes that tag outer data types. It also holds two small data types:
 * TracertInfo carries two unsigned fields, and WideStr wraps a string to mark it as wide text.
 */
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core
{
    public class Const
    {
        public static readonly byte MESSAGE_END_SUFFIX = 0xee;
        /// <summary>
        /// There is no initializer, so this stays at the byte default of 0.
        /// </summary>
        public static readonly byte MESSAGE_MID_SUFFIX;

        public static readonly int MAX_MESSAGE_LENGTH = 1024;
        public static readonly int DEFAULT_SOCKET_BUFFER_SIZE = 1024;

        public static readonly int VALIDATE_LEN_LENGTH = 1024;
        public static readonly int OUTER_OBJNAME_LENGTH = 32;
        public static readonly int ROLENAME_MAX_LENGTH = 32;
    }

    public class OuterDataType
    {
        // 类型未知
        public const int OUTER_TYPE_UNKNOWN = 0;

        // 数据类型：字节
        public const int OUTER_TYPE_BYTE = 1;

        // 数据类型：短整数
        public const int OUTER_TYPE_WORD = 2;

        // 数据类型：整数
        public const int OUTER_TYPE_DWORD = 3;

        // 数据类型：长整数
        public const int OUTER_TYPE_QWORD = 4;

        // 数据类型：单精度浮点
        public const int OUTER_TYPE_FLOAT = 5;

        // 数据类型：双精度浮点
        public const int OUTER_TYPE_DOUBLE = 6;

        // 数据类型：字符串
        public const int OUTER_TYPE_STRING = 7;

        // 数据类型：宽字符串
        public const int OUTER_TYPE_WIDESTR = 8;

        // 数据类型：对象
        public const int OUTER_TYPE_OBJECT = 9;
    }

    public class TracertInfo
    {
        public uint Hoptypen;
        public uint Hopstampn;
    }

    public class WideStr
    {
        public string Content = string.Empty;
        public WideStr()
        { }
        /// <summary>
        /// Stores str as given, so passing null leaves Content null rather than the default empty
        /// string.
        /// </summary>
        public WideStr(string str)
        {
            Content = str;
        }

        /// <summary>
        /// Shorthand for new WideStr(strContent).
        /// </summary>
        public static WideStr Make(string strContent)
        {
            return new WideStr(strContent);
        }
    }
}
