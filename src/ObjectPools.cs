using System.Collections.Generic;

/// <summary>A pool of plain objects of type T: items pushed back are handed out again; an empty pool gives a new T.</summary>
public class ObjectPools<T> : Pools
{
    readonly Stack<T> mItems = new Stack<T>();

    /// <summary>Sets up the pool; <paramref name="destory"/> lets PoolManagerUtils.ResetPools drop it.</summary>
    public void Create(bool destory)
    {
        isdestory = destory;
    }

    public T PopItem()
    {
        if (mItems.Count > 0) return mItems.Pop();
        return System.Activator.CreateInstance<T>();
    }

    public void PushItem(T item)
    {
        if (item != null) mItems.Push(item);
    }

    public override int GetSize()
    {
        return mItems.Count;
    }

    public override void Clear()
    {
        mItems.Clear();
    }

    public override void Dispose()
    {
        mItems.Clear();
    }
}
