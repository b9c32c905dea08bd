/*
 * Keeps a table of clone-scene rows keyed by the string id in column 0; the items are class
 * instances, so lookups can return null. Each item reads its fields from its attached row and
 * finds its SecretItemTpl through id. On a new row or a value change, the item is fetched by key
 * and passed to the matching public delegate when one is set. The query helpers translate between
 * scene ids, clone ids, scene modes and catalogs through template data. GetTotalCompleteTimes
 * builds on GetUnlockByType's mode map.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CloneSceneRecordItem
{
    public RecordItem Values;

    public string id
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetString(Values.m_pValues, 0, string.Empty); }
        set { Galletro.Client.Core.Util.VarListHelper.SetString(Values.m_pValues, 0, value); }
    }

    public int type
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 1, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 1, value); }
    }

    /// <summary>
    /// The slots don't follow declaration order: maxScore is slot 2, firstPass slot 3, firstEntry
    /// slot 4, then lastTimes 5, maxTimes 6 and beBuyNum 7.
    /// </summary>
    public int firstPass
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 3, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 3, value); }
    }

    public int firstEntry
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 4, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 4, value); }
    }

    public int maxScore
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 2, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 2, value); }
    }

    public int lastTimes
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 5, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 5, value); }
    }

    public int maxTimes
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 6, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 6, value); }
    }

    public int beBuyNum
    {
        get { return Galletro.Client.Core.Util.VarListHelper.GetInt32(Values.m_pValues, 7, 0); }
        set { Galletro.Client.Core.Util.VarListHelper.SetInt32(Values.m_pValues, 7, value); }
    }

    /// <summary>
    /// A plain field that is not bound to the row, so LoadRowData never fills it and every newly
    /// loaded item starts at 0.
    /// </summary>
    public int bePassNum;

    /// <summary>
    /// Looks up the template by id on every call; nothing is cached on the item.
    /// </summary>
    public SecretItemTpl GetTempTpl()
    {
        return TemplateManager.GetTemplateData<SecretItemData>().GetTemplate(id);
    }
    public MessageDefine.SecretType Type
    {
        get { return (MessageDefine.SecretType)type; }
    }
    /// <summary>
    /// The two flags use opposite encodings: IsFirstPass is true when firstPass is 0, and
    /// IsFirstEntry is true when firstEntry is 1.
    /// </summary>
    public bool IsFirstPass
    {
        get { return firstPass == 0; }
    }

    public bool IsFirstEntry
    {
        get { return firstEntry == 1; }
    }

    /// <summary>
    /// LoadRowData demands this many entries, which covers slots 0 through 7 read above.
    /// </summary>
    public static int GetFieldCount()
    {
        return 8;
    }
}

public sealed class CloneSceneRecordData : RecordData<string, CloneSceneRecordItem>
{
    public delegate void OnRecordNewRowDelegate(CloneSceneRecordItem item);
    public delegate void OnRecordValueChangeDelegate(CloneSceneRecordItem item);

    public OnRecordNewRowDelegate OnRecordNewRowCallBackDelegate;
    public OnRecordValueChangeDelegate OnRecordValueChangeCallBackDelegate;

    public override void OnRecordNewRow(CGameObject obj, Galletro.Client.Core.GameTable table, int nRow)
    {
        base.OnRecordNewRow(obj, table, nRow);

        // The item is fetched by key only when a listener is set.
        if (OnRecordNewRowCallBackDelegate != null)
        {
            CloneSceneRecordItem item = GetValue(GetKey(table, nRow));
            OnRecordNewRowCallBackDelegate(item);
        }
    }

    public override void OnRecordRemovRow(CGameObject obj, Galletro.Client.Core.GameTable table, int nRow)
    {
        base.OnRecordRemovRow(obj, table, nRow);
    }

    public override void OnRecordValueChanged(CGameObject obj, Galletro.Client.Core.GameTable table, int nRow, int nCol)
    {
        base.OnRecordValueChanged(obj, table, nRow, nCol);
        // The change path raises the value-change callback.
        if (OnRecordValueChangeCallBackDelegate != null)
        {
            CloneSceneRecordItem item = GetValue(GetKey(table, nRow));
            OnRecordValueChangeCallBackDelegate(item);
        }
    }

    public override int GetCols()
    {
        return CloneSceneRecordItem.GetFieldCount();
    }

    public override string GetKey(Galletro.Client.Core.GameTable table, int nRow)
    {
        string key = string.Empty;
        table.GetString(nRow, 0, ref key);
        return key;
    }

    /// <summary>
    /// Each load creates a new item, so row-independent fields such as bePassNum go back to 0; the
    /// result is true only for a non-null row with at least eight entries.
    /// </summary>
    public override bool LoadRowData(ref CloneSceneRecordItem item, Galletro.Client.Core.GameTable table, int nRow)
    {
        item = new CloneSceneRecordItem();

        Galletro.Client.Core.Util.VarList vList = table.GetRow(nRow);
        item.Values.Attach(vList);

        return vList != null && !(vList.GetCount() < GetCols());
    }

    /// <summary>
    /// 按场景ID查询副本数据
    /// </summary>
    /// <param name="no">场景ID</param>
    /// <returns></returns>
    public CloneSceneRecordItem QueryCloneSceneDataBySceneID(int no)
    {
        if (datas.Count == 0)
        {
            return null;
        }

        // Two steps: the scene id is turned into a string, SecretItemData maps it to a clone id,
        // and that clone id is looked up here. The result is null when no record has that id.
        string id = TemplateManager.GetTemplateData<SecretItemData>().GetIDBySceneID(no.ToString());

        CloneSceneRecordItem item;
        if (datas.TryGetValue(id, out item))
        {
            return item;
        }

        return null;
    }

    /// <summary>
    /// 按副本ID查询副本数据
    /// </summary>
    /// <param name="no">副本ID</param>
    /// <returns></returns>
    public CloneSceneRecordItem QueryCloneSceneDataByID(string no)
    {
        // A direct lookup by clone id that returns null in the same cases as the scene-id query.
        if (datas.Count == 0)
        {
            return null;
        }

        CloneSceneRecordItem item;
        if (datas.TryGetValue(no, out item))
        {
            return item;
        }

        return null;
    }

    //个人副本已完成次数
    public int GetTotalCompleteTimes()
    {
        // For each scene mode in both m_dailyZones and GetUnlockByType, adds maxTimes minus
        // lastTimes; for example, maxTimes 5 with lastTimes 2 adds 3. Modes without a record add
        // nothing.
        int times = 0;
        Dictionary<SceneMode, CloneSceneRecordItem> selectedCloneItems = GetUnlockByType();
        foreach (var item in CRoleObject.m_dailyZones)
        {
            if (selectedCloneItems.ContainsKey(item.Key))
            {
                CloneSceneRecordItem recordItem = selectedCloneItems[item.Key];
                times += (recordItem.maxTimes - recordItem.lastTimes);
            }
        }
        return times;
    }

    /// <summary>
    /// 获得解锁副本集合
    /// </summary>
    /// <returns></returns>
    public Dictionary<MessageDefine.CloneCatalog, List<string>> GetUnlockCloneMap()
    {
        // Returns null both for an empty table and when any record's scene id has no match on the
        // role; in the second case, any groups already built are thrown away.
        if (datas.Count == 0)
        {
            return null;
        }

        Dictionary<MessageDefine.CloneCatalog, List<string>> dicCloneList = new Dictionary<MessageDefine.CloneCatalog, List<string>>();
        List<CloneSceneRecordItem> list = datas.Values.ToList();

        for (int i = 0; i < list.ToList().Count; i++)
        {
            string cloneId = list[i].id;
            SecretItemTpl item = ObjectManager.mRole.GetDataBySceneID(list[i].GetTempTpl().SceneID);

            if (item == null)
            {
                LogSystem.LogError("the clone Id is error : " + cloneId);
                return null;
            }
            // Groups clone ids by catalog in record order; for example, ids A and B in one catalog
            // and C in another give the two lists [A, B] and [C].
            MessageDefine.CloneCatalog cloneCatalog = (MessageDefine.CloneCatalog)item.CloneCatalog;
            if (dicCloneList.ContainsKey(cloneCatalog))
            {
                dicCloneList[cloneCatalog].Add(cloneId);
            }
            else
            {
                List<string> arrCloneIds = new List<string>();
                arrCloneIds.Add(cloneId);
                dicCloneList.Add(cloneCatalog, arrCloneIds);
            }
        }

        return dicCloneList;
    }

    public Dictionary<SceneMode, CloneSceneRecordItem> GetUnlockByType()
    {
        Dictionary<SceneMode, CloneSceneRecordItem> tplDic = new Dictionary<SceneMode, CloneSceneRecordItem>();

        // Records with no template or no scene are skipped. When two records resolve to the same
        // SceneMode, the one enumerated later overwrites the earlier.
        foreach (KeyValuePair<string, CloneSceneRecordItem> pairs in datas)
        {
            SecretItemTpl tpl = TemplateManager.GetTemplateData<SecretItemData>().GetTemplate(pairs.Key);
            if (tpl != null)
            {
                // int.Parse throws FormatException when SceneID isn't a whole number, which ends
                // the whole call.
                SceneClient scene = TemplateManager.GetTemplateData<SceneClientData>().GetTemplate(int.Parse(tpl.SceneID));
                if (scene != null)
                {
                    SceneMode type = GameSceneManager.GetSceneType(scene.script);
                    tplDic[type] = pairs.Value;
                }
            }
        }

        return tplDic;
    }
}
