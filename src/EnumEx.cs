/*
 * Maps an enum member name to its position in Enum.GetNames order and returns it as a boxed int,
 * with 0 when no name matches.
 */
using System;

/// <summary>
/// 枚举扩张方法
/// </summary>
public static class EnumEx
{
    public static object ToEnum(this string value, Type type)
    {
        string[] names = Enum.GetNames(type);
        for (int i = 0; i < names.Length; i++)
        {
            if (names[i] == value)
            {
                return i;
            }
        }
        return 0;
    }
}
