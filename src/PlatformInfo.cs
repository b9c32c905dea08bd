/*
 * Holds platform details: a platform string that can be set freely, a fixed OS type, and a sprite
 * name for each OS type.
 */
using UnityEngine;

public class PlatformInfo
{
    public enum OsType
    {
        Default = 0,
        ios = 1,
        android = 2,
        wp = 3,
    }

    static string curPlatform;
    public static string CurPlatform
    {
        get { return curPlatform; }
        set { curPlatform = value; }
    }

    public static int GetCurPlatform()
    {
       // Always reports android (2).
       int type = 0;
        type = (int)OsType.android;
        return type;
    }

    public static string GetPlatformSprite(int osType)
    {
        string res = string.Empty;

        if (osType == (int)OsType.ios)
        {
            res = "ios";
        }
        else if (osType == (int)OsType.android)
        {
            res = "anzhuo";
        }
        else if (osType == (int)OsType.wp)
        {
            res = "wp";
        }

        // Default and unknown types give an empty name.
        return res;
    }
}
