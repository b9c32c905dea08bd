/*
 * Tracks skill cooldowns that arrive as rows of a server record table, keyed by the integer in
 * column 0, and turns their start and end timestamps into seconds. Through its RecordData base,
 * SkillCDRecordData loads each row into a SkillCDRecordItem. That item attaches the row's VarList
 * and reads the cooldown type, start and end from columns 0 to 2. Callers ask the manager by
 * cooldown type. It returns 0 when the row is missing or not valid; otherwise the item does the
 * arithmetic against the server clock.
 */
using Galletro.Client.Core;
using Galletro.Client.Core.Util;


/// <summary>
/// 技能CD Record结构体
/// </summary>
public struct SkillCDRecordItem
{
    public RecordItem Values;
    public int miCooldownType { get { return VarListHelper.GetInt32(Values.m_pValues, 0, 0); } }//CD类型
    public long mlStartTime { get { return VarListHelper.GetInt64(Values.m_pValues, 1, 0); } }//重新计时开始时间戳
    public long mlEndTime { get { return VarListHelper.GetInt64(Values.m_pValues, 2, 0); } }//CD结束时间戳

    public static int GetFieldCount()
    {
        return 3;
    }

    /// <summary>
    /// Remaining time is the end timestamp minus UtilTools.ServerNowTicks(), divided by 1000. For
    /// example, end 10500 and now 8000 give 2.5. Nothing clamps the result, so once the end time
    /// has passed it is negative.
    /// </summary>
    public float GetSkillCd()
    {
        long tiNowTime = UtilTools.ServerNowTicks();
        long lDifTime = mlEndTime - tiNowTime;
        float ldTime = (float)lDifTime / (float)1000;
        return ldTime;
    }

    /// <summary>
    /// Gives the full length of the cooldown. The long difference is taken before the float
    /// division, so start 1000 and end 31000 give 30.
    /// </summary>
    public float GetSkillTotalCd()
    {
        return (mlEndTime - mlStartTime) / 1000f;
    }
}


/// <summary>
/// 技能CD的Record管理器
/// </summary>
public sealed class SkillCDRecordData : RecordData<int, SkillCDRecordItem>
{
    public SkillCDRecordData()
    {
    }

    /// <summary>
    /// Returns 0 both when no row exists for the type and when the row's Values fail IsValid, so a
    /// caller cannot tell the two cases apart from the result.
    /// </summary>
    public float GetSkillCd(int iCooldownType)
    {
        SkillCDRecordItem tRecord = QuerySkillCDID(iCooldownType);
        if (tRecord.Values.IsValid() == false)
        {
            return 0f;
        }

        return tRecord.GetSkillCd();
    }

    public float GetSkillTotalCd(int iCooldownType)
    {
        SkillCDRecordItem tRecord = QuerySkillCDID(iCooldownType);
        if (tRecord.Values.IsValid() == false)
        {
            return 0f;
        }

        return tRecord.GetSkillTotalCd();
    }




    /// <summary>
    /// When the type is absent, TryGetValue leaves tItem at default(SkillCDRecordItem), and that
    /// default is returned rather than null; callers check Values.IsValid().
    /// </summary>
    public SkillCDRecordItem QuerySkillCDID(int iCooldownType)
    {
        SkillCDRecordItem tItem;
        datas.TryGetValue(iCooldownType, out tItem);

        return tItem;
    }

    public override int GetCols()
    {
        return SkillCDRecordItem.GetFieldCount();
    }
    public override int GetKey(GameTable table, int nRow)
    {
        int nKey = 0;
        table.GetInt(nRow, 0, ref nKey);
        return nKey;
    }
    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        base.OnRecordNewRow(obj, table, nRow);
    }


    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
    }
    /// <summary>
    /// Builds a fresh item and attaches the table row. It reports success only when the row exists
    /// and holds at least GetCols() values, so a row with 2 values against 3 columns returns false.
    /// </summary>
    public override bool LoadRowData(ref SkillCDRecordItem item, GameTable table, int nRow)
    {
        item = new SkillCDRecordItem();
        VarList values = table.GetRow(nRow);
        item.Values.Attach(values);
        return (values != null) && (values.GetCount() >= GetCols()); //全部数据列加上key
    }

}
