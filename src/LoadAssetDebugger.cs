/*
 * Shows a loaded asset in the hierarchy: SetName renames its GameObject, adding " - Forever" for
 * forever-cached assets, and Release destroys it. Unlike LoadABDebugger, its reference count can
 * go below zero.
 */
using System.Text;
using UnityEngine;

public class LoadAssetDebugger: MonoBehaviour
{
    public int refCount;
    private GameObject ins;

    public void SetName(string assetName, bool isForeverCache)
    {
        ins = gameObject;
        ins.name = UtilTools.StringBuilder("AssetLoad - ", assetName, isForeverCache ?" - Forever" : string.Empty);
    }
    public void AddRefCount()
    {
        refCount++;
    }

    public void DelRefCount()
    {
        refCount--;
    }

    public void Release()
    {
        Destroy(ins);
    }
}
