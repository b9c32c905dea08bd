/*
 * Base for the typed pools kept in PoolManagerUtils.mPools; ResetPools disposes and removes those
 * whose isdestory flag is set.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Pools:System.IDisposable {
    public bool isdestory = false;
    protected Pools()
    {

    }

    public virtual int GetSize()
    {
        return 0;
    }

    public virtual void Dispose()
    {

    }

    public virtual void Clear()
    {

    }

    public virtual List<string> GetList()
    {
        return null;
    }

}
