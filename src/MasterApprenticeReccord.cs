/*
 * Keeps the player's master and apprentice roster, one MAMemberInfoItem per row keyed by the uid
 * string in column 0, and offers queries over it. Most queries walk datas in enumeration order and
 * filter on name, uid or relationShip, returning the first match or a new list. Three checks
 * instead compare against the role's MasterName property, read through ObjectManager.mRole, which
 * must be set before they run. MAMemberInfoItem also serves as an IComparer that puts members
 * whose offline value is 0 ahead of the rest.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

/// <summary>
/// Fourteen columns map to properties by fixed index. content is a plain field outside the row and
/// is only carried into MAApplyMemberInfo by GetMALocalItem.
/// </summary>
public class MAMemberInfoItem : IComparer<MAMemberInfoItem>
{
    public RecordItem Values;
    public string content;

    public string uid
    {
        get { return VarListHelper.GetString(Values.m_pValues, 0, string.Empty); }
        set { VarListHelper.SetString(Values.m_pValues, 0, value); }
    }

    public string name
    {
        get { return VarListHelper.GetWideStr(Values.m_pValues, 1, string.Empty); }
        set { VarListHelper.SetWideStr(Values.m_pValues, 1, value); }
    }

    public int lv
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 2, 0); }
        set { VarListHelper.SetInt32(Values.m_pValues, 2, value); }
    }

    public int nation
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 3, 0); }
        set { VarListHelper.SetInt32(Values.m_pValues, 3, value); }
    }

    public int job
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 4, 0); }
        set { VarListHelper.SetInt32(Values.m_pValues, 4, value); }
    }

    public int sex
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 5, 0); }
        set { VarListHelper.SetInt32(Values.m_pValues, 5, value); }
    }

    public int fight
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 6, 0); }
        set { VarListHelper.SetInt32(Values.m_pValues, 6, value); }
    }
    
    public string guildName
    {
        get { return VarListHelper.GetString(Values.m_pValues, 7, string.Empty); }
        set { VarListHelper.SetString(Values.m_pValues, 7, value); }
    }

    public long offline
    {
        get { return VarListHelper.GetInt64(Values.m_pValues, 8, 0); }      
        set { VarListHelper.SetInt64(Values.m_pValues, 8, value); }
    }

    public int release
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 9, 0); }
        set { VarListHelper.SetInt32(Values.m_pValues, 9, value); }
    }

    public int bApprenticeLevel
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 10, 0); }
        set { VarListHelper.SetInt32(Values.m_pValues, 10, value); }
    }

    public int bSync
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 11, 0); }
        set { VarListHelper.SetInt32(Values.m_pValues, 11, value); }
    }

    public long apprenticeTime
    {
        get { return VarListHelper.GetInt64(Values.m_pValues, 12, 0); }
        set { VarListHelper.SetInt64(Values.m_pValues, 12, value); }
    }
    public int relationShip
    {
        get { return VarListHelper.GetInt32(Values.m_pValues, 13, 0); }
        set { VarListHelper.SetInt32(Values.m_pValues, 13, value); }
    }
    /// <summary>
    /// Ranks members whose offline is 0 first, then by fight ascending within each group. For
    /// example, A (offline 0, fight 500) against B (offline 1700, fight 900) gives -1, so A sorts
    /// first. Two offline-0 members with fights 500 and 300 give a positive value.
    /// </summary>
    public int Compare(MAMemberInfoItem data1, MAMemberInfoItem data2)
    {
        if (data1.offline == data2.offline && data1.offline == 0)
        {
            return data1.fight.CompareTo(data2.fight);
        }
        if (data1.offline == 0)
        {
            return -1;
        }
        if (data2.offline == 0)
        {
            return 1;
        }
        return data1.fight.CompareTo(data2.fight);
    }

    public static int GetFieldCount()
    {
        return 14;
    }
}
public class MasterApprenticeReccord : RecordData<string, MAMemberInfoItem>
{
    public MasterApprenticeReccord()
    {
    }

    public override int GetCols()
    {
        return MAMemberInfoItem.GetFieldCount();
    }

    public override string GetKey(GameTable table, int nRow)
    {
        var result = string.Empty;
        table.GetString(nRow, 0, ref result);
        return result;
    }
    
    public override bool LoadRowData(ref MAMemberInfoItem item, GameTable table, int nRow)
    {
        item = new MAMemberInfoItem();
        VarList row = table.GetRow(nRow);
        item.Values.Attach(row);
        return null != row && !(row.GetCount() < GetCols());
    }

    public List<MAMemberInfoItem> GetValueList()
    {
        return this.datas.Values.ToList();
    }

    /// <summary>
    /// Looks up by the dictionary key, the column-0 uid string, and returns null on a miss.
    /// </summary>
    public MAMemberInfoItem GetRecordItemByName(string name)
    {
        if (datas.ContainsKey(name))
        {
            return datas[name];
        }
        return null;
    }

    /// <summary>
    /// Keeps every member whose name differs from masterName and whose relationShip is not 2; an
    /// empty roster or no match gives an empty list.
    /// </summary>
    public List<MAMemberInfoItem> GetNotGList(string masterName)
    {
        List<MAMemberInfoItem> aList = new List<MAMemberInfoItem>();
        foreach (KeyValuePair<string, MAMemberInfoItem> param in datas)
        {
            if (param.Value.name != masterName && param.Value.relationShip != 2)
            {
                aList.Add(param.Value);
            }          
        }
        return aList;
    }
    public List<MAMemberInfoItem> GetOfficeMAList()
    {
        List<MAMemberInfoItem> aList = new List<MAMemberInfoItem>();
        // With no role object the result is an empty list; otherwise only members with
        // relationShip 1 are kept.
        if (ObjectManager.mRole == null)
        {
            return aList;
        }
        foreach (KeyValuePair<string, MAMemberInfoItem> param in datas)
        {
            if(param.Value.relationShip == 1)
            {
                aList.Add(param.Value);
            }
        }
        return aList;
    }

    public bool IsMyMasterOrApprentice(string uid)
    {
        // Linear scan comparing each member's uid, so an empty roster gives false.
        foreach (KeyValuePair<string, MAMemberInfoItem> param in datas)
        {
            if (param.Value.uid == uid)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The result depends only on whether the role's MasterName property is non-empty, and the name
    /// argument is not read. ObjectManager.mRole is dereferenced directly, so a null role throws
    /// NullReferenceException.
    /// </summary>
    public bool IsHasMaster(string  name)
    {
        string masterName = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref masterName);//师父
        return !string.IsNullOrEmpty(masterName) ;
    }

    public bool IsApprentice(string name)
    {
        string masterName = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref masterName);//师父
        foreach (KeyValuePair<string, MAMemberInfoItem> param in datas)
        {
            // The test uses the loop entry only for relationShip, so the method returns true when
            // name differs from MasterName and at least one member has a relationShip other than
            // 2. For example, name "A", MasterName "B" and one member with relationShip 1 give
            // true, while an empty roster gives false.
            if (name != masterName && param.Value.relationShip != 2)
            {
                return true ;
            }
        }
        return false ;
    }

    public bool IsMyMaster(string name)
    {
        string masterName = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref masterName);//师父
        // Exact, case-sensitive comparison against the role's MasterName.
        if (name == masterName)
        {
            return true;
        }
        return false;
    }

    public MAMemberInfoItem GetMAItem(string name)
    {
        // Returns the first member in enumeration order whose name matches exactly, or null.
        var enumerator = datas.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var item = enumerator.Current;
            if (item.Value.name == name)
            {
                return item.Value;
            }
        }
        return null;
    }

    public MAApplyMemberInfo GetMALocalItem(string name)
    {
        var enumerator = datas.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var item = enumerator.Current;
            if (item.Value.name == name)
            {
                // Copies nine fields, including the non-row content field, into a new
                // MAApplyMemberInfo. offline, release and the remaining columns are not carried
                // over. Returns null when no name matches.
                return new MAApplyMemberInfo
                {
                    uid = item.Value.uid,
                    name = item.Value.name,
                    sex = item.Value.sex,
                    job = item.Value.job,
                    lv = item.Value.lv,
                    content = item.Value.content,
                    nation = item.Value.nation,
                    fight = item.Value.fight,
                    guildName = item.Value.guildName
                };
            }
        }
        return null;
    }
}
