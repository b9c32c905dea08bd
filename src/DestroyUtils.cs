/*
 * Routes object and asset disposal to ResourceManager. Init installs AssetDestroy as the
 * cache-destroy callback on the two character combine classes, and Release clears both again.
 */
using System;
using UnityEngine;



public class DestroyUtils
{
    public static void Init()
    {
        // Release undoes exactly these two assignments, so the two calls should be paired.
        CharacterCombineControl.DestroyCache = AssetDestroy;
        CharacterCombineCustom.DestroyCache = AssetDestroy;
    }

    public static void Release()
    {
        CharacterCombineControl.DestroyCache = null;
        CharacterCombineCustom.DestroyCache = null;
    }

    /// <summary>
    /// 销毁一个游戏物件
    /// 强烈建议资源加载物件不用编辑器赋值, 非编辑器赋值的需要destory掉
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="bCacheObject">是否缓存物件(cacheItem ps：然后是直接缓存)</param>
    public static void GameDestory(UnityEngine.Object obj, bool bCacheObject = false, string poolName = null)
    {
        // bCacheObject and poolName pass straight through; this wrapper adds no checks of its own.
        ResourceManager.DestroyModel(obj, bCacheObject, poolName);
    }

    public static void AssetDestroy(UnityEngine.Object obj)
    {
        ResourceManager.UnloadAsset(obj);
    }

    public static void AssetDestroyImmediately(object[] obj)
    {
        ResourceManager.UnloadAssetImmediately(obj);
    }
}
