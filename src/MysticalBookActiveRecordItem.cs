/*
 * Typed view over a mystical book activation row, with bookID in column 0 and level in column 1,
 * each read as an integer defaulting to 0, and two columns expected.
 */
using Galletro.Client.Core.Util;

public struct MysticalBookActiveRecordItem
{
    public RecordItem Values;


    public int bookID
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 0, 0); }
        set { VarListHelper.SetInt32(Values.m_pValues, 0, value); }
    }


    public int level
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 1, 0); }
        set { VarListHelper.SetInt32(Values.m_pValues, 1, value); }
    }


    public static int GetFieldCount()
    {
        return 2;
    }
}
