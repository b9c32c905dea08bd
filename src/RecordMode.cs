/// <summary>What happened to a row of a client record table (passed to RecordCallbac listeners).</summary>
public enum RecordMode
{
    ADD,
    UPDATE,
    REMOVE,
    // A row added after the table was loaded: RecordData raises it as ADD, the name its callers send.
    INSERT = ADD,
    NEW = 4,
}
