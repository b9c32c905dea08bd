/*
 * Extension methods that look up a string key through TextManager as name or UI text.
 */
using UnityEngine;

public static class TextHelp
{
    public static string ToNameString(this string contect)
    {
        return TextManager.GetNameString(contect);
    }

    public static string ToUiString(this string contect)
    {
        return TextManager.GetUIString(contect);
    }


}
