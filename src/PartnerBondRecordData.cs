/*
 * Holds partner bond rows keyed by the string bond id in column 0. Each row also holds a level, a
 * state, an integer pet count and a string in column 4. Added rows and value changes go straight
 * to the base class, and the two queries read the resulting datas dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

/// <summary>
/// Column layout: 0 bond id, 1 level, 2 state, 3 pet count as int, 4 BondPetCount as string.
/// </summary>
public class PartnerBondDataRecordItem
{
    public RecordItem Values;

    public PartnerBondDataRecordItem()
    {

    }

    public string BondID
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetString(this.Values.m_pValues, 0, string.Empty);
        }
        set
        {
            Galletro.Client.Core.Util.VarListHelper.SetString(this.Values.m_pValues, 0, value);
        }
    }

    public int BondLevel
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetInt32(this.Values.m_pValues, 1, 0);
        }
        set
        {
            Galletro.Client.Core.Util.VarListHelper.SetInt32(this.Values.m_pValues, 1, value);
        }
    }
    public int BondState
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetInt32(this.Values.m_pValues, 2, 0);
        }
        set
        {
            Galletro.Client.Core.Util.VarListHelper.SetInt32(this.Values.m_pValues, 2, value);
        }
    }
    public int PetCount
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetInt32(this.Values.m_pValues, 3, 0);
        }
        set
        {
            Galletro.Client.Core.Util.VarListHelper.SetInt32(this.Values.m_pValues, 3, value);
        }
    }

    /// <summary>
    /// A string column, separate from the integer PetCount in column 3.
    /// </summary>
    public string BondPetCount
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetString(this.Values.m_pValues, 4, string.Empty);
        }
        set
        {
            Galletro.Client.Core.Util.VarListHelper.SetString(this.Values.m_pValues, 4, value);
        }
    }

    public static int GetFieldCount()
    {
        return 5;
    }
}

public sealed class PartnerBondRecordData : RecordData<string, PartnerBondDataRecordItem>
{
    public PartnerBondRecordData()
    {

    }

    public override int GetCols()
    {
        return PartnerBondDataRecordItem.GetFieldCount();
    }

    public override void OnRecordNewRow(CGameObject obj, GameTable table, int nRow)
    {
        base.OnRecordNewRow(obj, table, nRow);
    }

    public override void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
    }

    public override string GetKey(GameTable table, int nRow)
    {
        string id = string.Empty;
        table.GetString(nRow, 0, ref id);
        return id;
    }

    /// <summary>
    /// False when the row is missing or has fewer than five columns; the ref item is still replaced
    /// first.
    /// </summary>
    public override bool LoadRowData(ref PartnerBondDataRecordItem item, GameTable table, int nRow)
    {
        item = new PartnerBondDataRecordItem();
        VarList Row = table.GetRow(nRow);
        item.Values.Attach(Row);
        if ((Row == null) || (Row.GetCount() < GetCols()))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// ToList gives a new list each call, in the dictionary's enumeration order, so changing it
    /// does not touch datas.
    /// </summary>
    public List<PartnerBondDataRecordItem> GetPartnerDataRecordList()
    {
        return this.datas.Values.ToList();
    }

    /// <summary>
    /// Returns null when no row has that bond id.
    /// </summary>
    public PartnerBondDataRecordItem GetPartnerBondItem(string bondID)
    {
        PartnerBondDataRecordItem item = null;
        if (this.datas.TryGetValue(bondID, out item))
        {
            return item;
        }
        return null;
    }

}
