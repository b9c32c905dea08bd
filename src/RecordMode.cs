/// <summary>What happened to a row of a client record table (passed to RecordCallbac listeners).</summary>
public enum RecordMode
{
    ADD,
    UPDATE,
    REMOVE,
    INSERT,
    NEW,
}
