/// <summary>Called by a RecordData when one of its rows is added, updated or removed.</summary>
public delegate void RecordCallbac<T1, T2>(RecordMode mode, T1 key, T2 value);
