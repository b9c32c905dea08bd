/*
 * Defines partner row items and two record holders over them. PartnerBaseRecordItem reads a string
 * id from column 0 and fetches its template and view object by that id. PartnerHelpRecordItem
 * overrides id to read column 1, because column 0 holds the slot index. PartnerHelpRecordData is
 * keyed by slot index and reports unlocked slots (state 1) and filled slots (non-empty id).
 * PartnerRecordDate is keyed by partner id, finds partners through their template's activeItemID,
 * and checks the role's partnerArrayRecordData to decide whether a partner can help.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public class PartnerBaseRecordItem
{
    public RecordItem Values;

    /// <summary>
    /// Cached template; it stays null when PartnerMainData has no entry for the id, so the lookup
    /// repeats on each GetTpl call.
    /// </summary>
    PartnerMainTpl tpl;

    public PartnerBaseRecordItem()
    {

    }

    /// <summary>
    /// Virtual so a subclass can read the id from another column; GetTpl and GetPartnerVo use the
    /// overriding version.
    /// </summary>
    public virtual string id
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


    public static int GetFieldCount()
    {
        return 1;
    }

    public PartnerMainTpl GetTpl()
    {
        if (this.tpl == null)
        {
            if (TemplateManager.GetTemplateData<PartnerMainData>().HasTemplate(this.id))
            {
                this.tpl = TemplateManager.GetTemplateData<PartnerMainData>().GetTemplate(this.id);
            }
        }
        return this.tpl;
    }

    /// <summary>
    /// Looked up in PartnerDataView on each call and not cached; null when the id is not in
    /// dicPartnerDataViewObject.
    /// </summary>
    public PartnerDataViewObjectItem GetPartnerVo()
    {
        if (Instance.Get<PartnerDataView>().dicPartnerDataViewObject.ContainsKey(this.id))
        {
            return Instance.Get<PartnerDataView>().dicPartnerDataViewObject[this.id];
        }
        return null;
    }
}

public class PartnerHelpRecordItem : PartnerBaseRecordItem
{
    public PartnerHelpRecordItem()
    {
    }

    /// <summary>
    /// Reads column 0, the same column the base id reads, which is why id is overridden below.
    /// </summary>
    public int index
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetInt32(this.Values.m_pValues, 0, 0);
        }
        set
        {
            Galletro.Client.Core.Util.VarListHelper.SetInt32(this.Values.m_pValues, 0, value);
        }
    }

    public override string id
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetString(this.Values.m_pValues, 1, string.Empty);
        }
        set
        {
            Galletro.Client.Core.Util.VarListHelper.SetString(this.Values.m_pValues, 1, value);
        }
    }

    public int state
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

    public int limitLevel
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
    /// Hides the static base method with new; static calls are not virtual, so GetCols must name
    /// PartnerHelpRecordItem to get 4.
    /// </summary>
    public static new int GetFieldCount()
    {
        return 4;
    }
}

public class PartnerHelpRecordData : RecordData<int, PartnerHelpRecordItem>
{
    public PartnerHelpRecordData()
    {

    }

    public override int GetCols()
    {
        return PartnerHelpRecordItem.GetFieldCount();
    }

    /// <summary>
    /// The key is the slot index in column 0, not the partner id.
    /// </summary>
    public override int GetKey(GameTable table, int nRow)
    {
        int index = 0;
        table.GetInt(nRow, 0, ref index);
        return index;
    }

    public override bool LoadRowData(ref PartnerHelpRecordItem item, GameTable table, int nRow)
    {
        item = new PartnerHelpRecordItem();
        VarList Row = table.GetRow(nRow);
        item.Values.Attach(Row);
        if ((Row == null) || (Row.GetCount() < GetCols()))
        {
            return false;
        }
        return true;
    }

    public List<PartnerHelpRecordItem> GetPartnerDataRecordList()
    {
        return this.datas.Values.ToList();
    }

    /// <summary>
    /// Looks up by the slot index key, despite the parameter's name.
    /// </summary>
    public PartnerHelpRecordItem GetPartnerDataRecordItem(int partnerID)
    {
        if (this.datas.ContainsKey(partnerID))
        {
            return this.datas[partnerID];
        }
        return null;
    }

    public bool CheckPartnerIsHelping(string partnerID)
    {
        foreach (var value in this.datas)
        {
            if (value.Value.id == partnerID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns a new, unattached item rather than null when nothing matches; if several slots hold
    /// the partner, the last one in enumeration order wins.
    /// </summary>
    public PartnerHelpRecordItem GetPartnerItemByID(string partnerID)
    {
        PartnerHelpRecordItem recordItem = new PartnerHelpRecordItem();
        foreach (var value in this.datas)
        {
            if (value.Value.id == partnerID)
            {
                recordItem = value.Value;
            }
        }
        return recordItem;
    }

    public PartnerHelpRecordItem GetPartnerItemByIndex(int index)
    {
        if (this.datas.ContainsKey(index))
        {
            return this.datas[index];
        }
        return null;
    }

    /// <summary>
    /// Collects slots that are unlocked (state 1) and hold a partner id.
    /// </summary>
    public List<PartnerHelpRecordItem> GetPartnerHelpList()
    {
        var list = new List<PartnerHelpRecordItem>();
        foreach (var value in this.datas)
        {
            if ((value.Value.state == 1) && !string.IsNullOrEmpty(value.Value.id))
            {
                list.Add(value.Value);
            }
        }
        return list;
    }
    //返回值确定可解锁位置是否有尚未派遣的小伙伴，尚未派遣依然出现红点
    public bool GetPartnerCanHelp(ref int openCount)
    {
        int onlineCount = 0;//已解锁栏位数量
        int usingCount = 0;//使用中栏位数量

        // Example: four unlocked slots with one holding a partner give openCount 3 and return
        // true; all four filled give 0 and false. Locked slots never count.
        foreach (var data in datas)
        {
            PartnerHelpRecordItem Value = data.Value;
            if (Value.state == 1)
            {
                onlineCount++;
                if (!string.IsNullOrEmpty(Value.id))
                {
                    usingCount++;
                }
            }
        }
        openCount = onlineCount - usingCount;//可解锁栏位且尚未派遣小伙伴

        return usingCount < onlineCount;//根据已解锁栏位数量和使用中栏位数量是否相等来确定是否需要出现红点
    }

    /// <summary>
    /// Returns the index of the first unlocked empty slot in dictionary order, or -1 when none
    /// exists.
    /// </summary>
    public int CheckHaveEmptySlot()
    {
        int index = -1;

        foreach (var value in this.datas)
        {
            if ((value.Value.state == 1) && string.IsNullOrEmpty(value.Value.id))
            {
                index = value.Value.index;
                break;
            }
        }
        return index;
    }
}

/// <summary>
/// Read-only row: 0 id, 1 state, 2 current friendship, 3 next friendship, 4 normal visits, 5 VIP
/// visits.
/// </summary>
public class PartnerRecordItem : PartnerBaseRecordItem
{
    public PartnerRecordItem()
    {
    }

    public int state
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetInt32(this.Values.m_pValues, 1, 0);
        }
    }

    public long curFriendShip
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetInt64(this.Values.m_pValues, 2, 0);
        }
    }

    public long nextFriendShip
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetInt64(this.Values.m_pValues, 3, 0);
        }
    }

    public int normalVisit
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetInt32(this.Values.m_pValues, 4, 0);
        }
    }

    public int vipVisit
    {
        get
        {
            return Galletro.Client.Core.Util.VarListHelper.GetInt32(this.Values.m_pValues, 5, 0);
        }
    }

    public static new int GetFieldCount()
    {
        return 6;
    }

    /// <summary>
    /// The float cast makes the division fractional before rounding up. Example: next 250, current
    /// 100 and config 40 give 150 / 40 = 3.75, so 4 visits are needed.
    /// </summary>
    public int GetNeedCount()
    {
        return Mathf.CeilToInt((float)(nextFriendShip - curFriendShip) / GameConfigManager.GetIntVal("PartnerVisitFriendValue"));
    }
}

public sealed class PartnerRecordDate : RecordData<string, PartnerRecordItem>
{
    public PartnerRecordDate()
    {
    }

    public override int GetCols()
    {
        return PartnerRecordItem.GetFieldCount();
    }

    public override string GetKey(GameTable table, int nRow)
    {
        string id = string.Empty;
        table.GetString(nRow, 0, ref id);
        return id;
    }

    public override bool LoadRowData(ref PartnerRecordItem item, GameTable table, int nRow)
    {
        item = new PartnerRecordItem();
        VarList Row = table.GetRow(nRow);
        item.Values.Attach(Row);
        if ((Row == null) || (Row.GetCount() < GetCols()))
        {
            return false;
        }
        return true;
    }

    public List<PartnerRecordItem> GetPartnerDataRecordList()
    {
        return this.datas.Values.ToList();
    }

    public PartnerRecordItem GetPartnerDataRecordItem(string partnerID)
    {
        if (this.datas.ContainsKey(partnerID))
        {
            return this.datas[partnerID];
        }
        return null;
    }

    /// <summary>
    /// Returns the first partner in enumeration order whose template's activeItemID matches, or
    /// null; GetTpl is called twice but caches after the first call.
    /// </summary>
    public PartnerRecordItem GetPartnerDatabyItemID(string itemID)
    {
        foreach (var value in this.datas)
        {
            if ((value.Value.GetTpl() != null) && (value.Value.GetTpl().activeItemID == itemID))
            {
                return value.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the enumeration position of the first match. When nothing matches it returns the
    /// number of entries, one past the last position; for example, 3 entries with no match return
    /// 3.
    /// </summary>
    public int GetPartnerRecordIndex(string itemID)
    {
        int index = 0;
        foreach (var value in this.datas)
        {
            if ((value.Value.GetTpl() != null) && (value.Value.GetTpl().activeItemID == itemID))
            {
                return index;
            }
            index++;
        }

        return index;
    }

    /// <summary>
    /// A partner qualifies when it has a template and a view object, its state is 2, its view's
    /// fightState is 0, and it is not in the role's partner array. For the first qualifying
    /// partner, the expression reduces to count &gt; 0; with none qualifying, the result is false
    /// whatever count is.
    /// </summary>
    public bool GetCanHelpPartner(int count)
    {
        foreach (var value in this.datas)
        {
            if ((value.Value.GetTpl() != null) && (value.Value.GetPartnerVo() != null) &&
                (value.Value.state == 2) && (value.Value.GetPartnerVo().fightState == 0) &&
                !ObjectManager.mRole.partnerArrayRecordData.CheckPartnerInArray(value.Value.id))
            {
                return (1 & (count > 0 ? 1 : 0)) != 0;
            }
        }
        return false;
    }

}
