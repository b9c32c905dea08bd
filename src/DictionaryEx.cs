/*
 * Keeps every key in both the dictionary and the list mList, in the order the keys were added, by
 * sending Add, Remove, the indexer and Clear through both stores; ContainsKey answers from the
 * list.
 */
using System;
using System.Collections.Generic;
 
public class DictionaryEx<TKey, TValue> : Dictionary<TKey, TValue>
{
    public List<TKey> mList = new List<TKey>(); 
    public DictionaryEx()
    {

    }

    public void Add(TKey tkey, TValue tvalue)
    {
        mList.Add(tkey);
        base.Add(tkey, tvalue);
    }

    public bool Remove(TKey tkey)
    {
        mList.Remove(tkey);
        return base.Remove(tkey);
    }

    public TValue this[TKey tkey]
    {
        get
        {
            return base[tkey];
        }
        set
        {
            if (this.ContainsKey(tkey))
            {
                base[tkey] = value;
            }
            else
            {
                // A new key goes through Add, so it reaches mList as well.
                this.Add(tkey, value);
            }
        }
    }

    public bool ContainsKey(TKey tkey)
    {
        // Searches the list one item at a time, so the cost grows with the number of keys.
        return mList.Contains(tkey);
    }

    public new void Clear()
    {
        this.mList.Clear();
        base.Clear();
    }
}
