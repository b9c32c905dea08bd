/*
 * Checks and names VarType values given as plain ints.
 */
namespace Galletro.Client.Core.Util
{
    using System;

    public class VarTypeHelper
    {
        /// <summary>
        /// 判断当前类型是否有效
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns>有效为真，否则为假</returns>
        public static bool IsValid(int type)
        {
            // The bounds are strict, so VT_NONE and VT_COUNT themselves count as invalid.
            return type > (int)VarType.VT_NONE && type < (int)VarType.VT_COUNT;
        }

        public static string GetString(int type)
        {
            // Gives null for an int that matches no VarType member.
            return Enum.GetName(typeof(VarType), type);
        }

    }
}
