/*
 * For a path without "://", LoadAsync passes Load's result, which is null, to onFinish at once;
 * for any other path onFinish is never called.
 */
using System;

public class AssetLoadListInfo
{
    public class AssetLoadInfo
    {
    }

    public static void LoadAsync(string path, Action<AssetLoadListInfo> onFinish)
    {
        if (!path.Contains("://"))
            onFinish(AssetLoadListInfo.Load(path));
            return;
    }

    public static AssetLoadListInfo Load(string path)
    {
        return null;
    }
}
