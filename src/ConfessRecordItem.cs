/*
 * Reads a player id, a wide-string name and a 64-bit time from the attached row list through
 * read-only properties; GetFieldCount reports 4 while the getters read slots 0 to 2.
 */
using Galletro.Client.Core;
using Object = System.Object;

public struct ConfessRecordItem
{
    public RecordItem Values;

    public string playerId
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetString(Values.m_pValues, 0, string.Empty); }
    }

    public string playerName
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetWideStr(Values.m_pValues, 1, string.Empty); }
    }

    public long time
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt64(Values.m_pValues, 2, 0); }
    }

    public static int GetFieldCount()
    {
        return 4;
    }
}
