/*
 * Hands out effect instances from per-path object pools and takes them back. On the first request
 * for a path it loads the resource, instantiates one copy to build the pool from, pops an instance
 * and records the path so Clear can destroy that pool. Later requests pop straight from the pool.
 * Returned instances are reset through ResetEffectBehavior before being pushed back.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectLoader
{
    public delegate void LoadComplete(GameObject oEffect);

    private static List<string> poolKey = new List<string>();

    /// <summary>
    /// Calls loadComplete synchronously on a pool hit, otherwise when the resource load finishes; a
    /// null loadComplete returns before anything is loaded.
    /// </summary>
    public static void GetEffectObj(string strEffectUrl, EffectLoader.LoadComplete loadComplete)
    {
        if (loadComplete == null)
        {
            return;
        }
        if (PoolManagerUtils.HasPool(strEffectUrl))
        {
            GameObject obj = PoolManagerUtils.PopPrefab(strEffectUrl);
            if (loadComplete != null)
            {
                loadComplete(obj);
            }
            return;
        }
        ResourceManagerEx.LoadRes(strEffectUrl, delegate (object[] arg)
        {
            // Checked again because another request for the same path may have created the pool
            // while this load was pending.
            if (PoolManagerUtils.HasPool(strEffectUrl))
            {
                GameObject instance = PoolManagerUtils.PopPrefab(strEffectUrl);
                if (loadComplete != null)
                {
                    loadComplete(instance);
                }
            }
            else
            {
                GameObject loadedPrefab = arg[0] as GameObject;
                // If the load gave no GameObject, loadComplete is never called.
                if (loadedPrefab != null)
                {
                    GameObject prefab = CacheObjects.Instantiate(loadedPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                    PoolManagerUtils.CreatePrefabPool(strEffectUrl, prefab, false);
                    GameObject instance = PoolManagerUtils.PopPrefab(strEffectUrl);
                    EffectLoader.poolKey.Add(strEffectUrl);
                    if (loadComplete != null)
                    {
                        loadComplete(instance);
                    }
                }
            }
        }, LoadedWeight.Low, TYPERES.ETE_PREFAB);
    }

    /// <summary>
    /// Resets oEffect and pushes it back to its path's pool; with no pool, e.g. after Clear, the
    /// object is logged and destroyed instead.
    /// </summary>
    public static void CollectObject(string strEffectUrl, GameObject oEffect)
    {
        if (PoolManagerUtils.HasPool(strEffectUrl))
        {
            EffectLoader.EffectReset(oEffect);
            PoolManagerUtils.PushPrefab(strEffectUrl, oEffect);
        }
        else
        {
            LogSystem.Log(new object[] { "Not Found Effect pool:" + strEffectUrl });
            DestroyUtils.GameDestory(oEffect, false, null);
        }
    }

    public static void Clear()
    {
        // Resets the shared effect weight alongside destroying every pool this loader created.
        EffectControl.miEffectWeight = 0;
        foreach (string key in EffectLoader.poolKey)
        {
            PoolManagerUtils.DestoryPools(key);
        }
        EffectLoader.poolKey.Clear();
    }

    public static void EffectReset(GameObject oEffect)
    {
        if (oEffect == null)
        {
            return;
        }
        // The reset component is added on the first return and reused afterwards.
        ResetEffectBehavior resetEffectBehavior = oEffect.GetComponent<ResetEffectBehavior>();
        if (resetEffectBehavior == null)
        {
            resetEffectBehavior = oEffect.AddComponent<ResetEffectBehavior>();
        }
        resetEffectBehavior.EffectReset();
    }
}
