// Stand-in for the serializable-dictionary script: a dictionary kept as a list of key/value pair objects that the subclass owns.
using System.Collections.Generic;

public abstract class SerializedKeyValuePair<TKey, TValue>
{
    public abstract TKey Key { get; set; }
    public abstract TValue Value { get; set; }

    protected SerializedKeyValuePair(TKey key, TValue value)
    {
        Key = key;
        Value = value;
    }
}

public abstract class SerializedDictionary<TKeyValuePair, TKey, TValue>
    where TKeyValuePair : SerializedKeyValuePair<TKey, TValue>
{
    protected abstract List<TKeyValuePair> KeyValuePairs { get; }

    public abstract void Add(TKey key, TValue value);

    public int Count
    {
        get { return KeyValuePairs.Count; }
    }

    public TValue this[TKey key]
    {
        get
        {
            int i = IndexOf(key);
            if (i < 0) throw new KeyNotFoundException(string.Format("The key '{0}' was not present.", key));
            return KeyValuePairs[i].Value;
        }
    }

    public bool ContainsKey(TKey key)
    {
        return IndexOf(key) >= 0;
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        int i = IndexOf(key);
        value = i >= 0 ? KeyValuePairs[i].Value : default(TValue);
        return i >= 0;
    }

    public List<TValue> Values
    {
        get
        {
            var values = new List<TValue>(KeyValuePairs.Count);
            foreach (TKeyValuePair pair in KeyValuePairs) values.Add(pair.Value);
            return values;
        }
    }

    int IndexOf(TKey key)
    {
        var cmp = EqualityComparer<TKey>.Default;
        for (int i = 0; i < KeyValuePairs.Count; i++)
            if (cmp.Equals(KeyValuePairs[i].Key, key)) return i;
        return -1;
    }
}
