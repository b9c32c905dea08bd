/*
 * Read-only view of a passive skill row: string id in column 0, level in column 1, source in
 * column 2 with 4 as the read default. historyMaxLv is a plain field, not backed by the row.
 */
using System.Text;
using Galletro.Client.Core;

public struct PassiveSkillRecordItem
{
    public RecordItem Values;

    public string passiveSkillID
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetString(this.Values.m_pValues, 0, string.Empty);
        }
    }

    public int level
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetInt32(this.Values.m_pValues, 1, 0);
        }
    }
   

    public int source
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetInt32(this.Values.m_pValues, 2,4);
        }
    }

    public int historyMaxLv;
    

    public static int GetFieldCount()
    {
        return 3;
    }
}
