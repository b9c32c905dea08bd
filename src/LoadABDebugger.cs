/*
 * Shows an asset bundle load in the hierarchy: SetName renames this component's GameObject after
 * the bundle, and the component keeps a reference count that is clamped at zero and the load
 * finish time. Release destroys that GameObject.
 */
using System.Text;
using UnityEngine;

public class LoadABDebugger: MonoBehaviour
{
    public string abName;
    public int refCount;
    public float finishLoadTime;

    private GameObject ins;

    public void SetName(string abName)
    {
        this.abName = abName;
        ins = gameObject;
        ins.name = UtilTools.StringBuilder("AssetBundleLoad - ", abName);
    }
    public void AddRefCount()
    {
        refCount++;
    }

    public void DelRefCount()
    {
        refCount--;
        if (refCount < 0)
            refCount = 0;
    }
    public void SetFinishLoadTime(float finshLoadTime)
    {
        finishLoadTime = finshLoadTime;
    }
    public void Release()
    {
        Destroy(ins);
    }
}
