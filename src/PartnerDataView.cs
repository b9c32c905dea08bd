/*
 * Keeps a client copy of the player's partners keyed by partner config id, together with each
 * partner's gift rows from the pet_talent_rec table. PartnerDataView turns view callbacks into
 * updates: adds build a PartnerDataViewObjectItem from properties, property changes re-read one
 * field, and table callbacks keep dicGiftRecord keyed by row number. Each change is passed on to
 * ObjectManager.mRole. Handlers find a partner by reading the object's Config property, so an
 * object whose Config is not in the dictionary changes no stored data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galletro.Client.Core;

/// <summary>
/// Fields are filled from the view object's properties in on_view_addObject.
/// </summary>
public class PartnerDataViewObjectServerItem
{
    public int objIndex;
    public string partnerID = string.Empty;
    public string uniqueID = string.Empty;
    public int level;
    public int starLevel;
    public int stepLevel;
    /// <summary>
    /// Keyed by row number in pet_talent_rec.
    /// </summary>
    public Dictionary<int, PartnerGiftRecordItem> dicGiftRecord = new Dictionary<int, PartnerGiftRecordItem>();

    public int fightState;                         //伙伴的出战状态
    public long lastRestTime;             //最近休息时间
    public int score;       //当前分数    
    /// <summary>
    /// Holds score as it was before the latest PetScore change.
    /// </summary>
    public int  lastScore;
}

public class PartnerGiftRecordItem    //伙伴礼物记录存储结构
{
    public string id = string.Empty;       //礼物ID
    public int giftState;       //礼物状态
    public int slotState;      //礼物放置状态,0表示没有放置任何东西，1表示放置了礼物

    /// <summary>
    /// Looks the template up by id on every call.
    /// </summary>
    public PartnerGiftTpl GetTpl()
    {
        return TemplateManager.GetTemplateData<PartnerGiftData>().GetTpl(id);
    }
}

/// <summary>
/// fightValue and cdRemainSeconds are not set in this class; CanStepLevelUp is computed on add and
/// on Level or StepLevel changes.
/// </summary>
public class PartnerDataViewObjectItem : PartnerDataViewObjectServerItem    //服务器同步来的玩家伙伴数据
{
    public int  fightValue;
    public long cdRemainSeconds;
    public bool CanStepLevelUp;
    public PartnerMainTpl GetPetMainTpl()
    {
        return TemplateManager.GetTemplateData<PartnerMainData>().GetTemplate(partnerID);
    }
    public PartnerRecordItem GetRecordItem() {
        return ObjectManager.mRole.partnerRecordDate.GetPartnerDataRecordItem(partnerID);
    }
    /// <summary>
    /// Orders by objIndex alone; obj must be a PartnerDataViewObjectItem or the cast throws.
    /// </summary>
    public int CompareTo(object obj)
    {
        int ret = 0;
        PartnerDataViewObjectItem petDataViewObject = (PartnerDataViewObjectItem)obj;
        if (ret == 0)
        {
            if (this.objIndex > petDataViewObject.objIndex) ret = 1;
            else if (this.objIndex < petDataViewObject.objIndex) ret = -1;
        }
        return ret;
    }
}

//玩家拥有的伙伴列表
public class PartnerDataView : DataViewListener
{
    /// <summary>
    /// Keyed by partnerID (the Config property), not by object index, so each partner id can appear
    /// once.
    /// </summary>
    public Dictionary<string, PartnerDataViewObjectItem> dicPartnerDataViewObject = new Dictionary<string, PartnerDataViewObjectItem>();
    public void RegistViewCallback()
    {
        Instance.Get<ViewSystem>().RegistViewCallback("12", this);
    }
    public void UnRegistViewCallback()
    {
        Instance.Get<ViewSystem>().UnRegistViewCallback("12", this);
    }

    /// <summary>
    /// Stored partners are cleared before the role is told the view exists.
    /// </summary>
    override public void on_create_view(string view_id, int capacity)
    {
        dicPartnerDataViewObject.Clear();
        ObjectManager.mRole.OnCreatPartnerViewCallBack();
    }

    /// <summary>
    /// The object is read from the view named by view_id, not from a stored field. Dictionary.Add
    /// throws if a second object arrives with the same Config.
    /// </summary>
    override public void on_view_addObject(string view_id, string obj_index)
    {
        base.on_view_addObject(view_id, obj_index);
        IGameObject vObj = Instance.Get<Galletro.Client.Logic.Game>().GetCore().GetView(view_id).GetObject(obj_index);
        PartnerDataViewObjectItem petItem = new PartnerDataViewObjectItem();
        petItem.objIndex = Int32.Parse(obj_index);
        vObj.QueryPropString(PartnerConfig, ref petItem.partnerID);
        vObj.QueryPropString(ParnterUniqueID, ref petItem.uniqueID);
        vObj.QueryPropInt(PartnerLevel, ref petItem.level);
        vObj.QueryPropInt(PartnerStarLevel, ref petItem.starLevel);
        vObj.QueryPropInt(ParnterStepLevel, ref petItem.stepLevel);
        vObj.QueryPropInt(PartnerWork, ref petItem.fightState);
        vObj.QueryPropInt64(PartnerWorkCD, ref petItem.lastRestTime);
        vObj.QueryPropInt(PartnerScore, ref petItem.score);
        // Computed after all properties are read, as the condition check takes the whole item.
        petItem.CanStepLevelUp = ObjectManager.mRole.CheckLevelStepCondition(petItem);
        dicPartnerDataViewObject.Add(petItem.partnerID,petItem);
        ObjectManager.mRole.OnPartnerViewAddObject(petItem);
    }

    /// <summary>
    /// Clears the partners without notifying the role.
    /// </summary>
    public override void on_delete_view(string view_id)
    {
        base.on_delete_view(view_id);
        dicPartnerDataViewObject.Clear();
    }

    /// <summary>
    /// The dictionary is keyed by partner id, so removal by object index scans a copy of the
    /// values; the copy lets Remove run inside the loop.
    /// </summary>
    override public void on_view_removeObject(string view_id, string obj_index)
    {
        List<PartnerDataViewObjectItem> list = dicPartnerDataViewObject.Values.ToList<PartnerDataViewObjectItem>();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].objIndex == UtilTools.IntParse(obj_index))
            {
                dicPartnerDataViewObject.Remove(list[i].partnerID);
            }
        }
    }

    #region 伙伴礼物记录表pet_talent_rec

    private readonly string PARTNERGIFTRECORD = "pet_talent_rec";
    /// <summary>
    /// When the gift table is added for a partner, its stored records are cleared so the rows that
    /// follow rebuild them.
    /// </summary>
    override public void on_view_object_table_add(IGameObject obj, GameTable table)//添加Table，初始化记录
    {
        base.on_view_object_table_add(obj, table);
        if (table.GetName() != PARTNERGIFTRECORD) return;
        string strPartnerID = string.Empty;
        obj.QueryPropString(PartnerConfig, ref strPartnerID);
        if (this.dicPartnerDataViewObject.ContainsKey(strPartnerID))
            this.dicPartnerDataViewObject[strPartnerID].dicGiftRecord.Clear();
    }

    /// <summary>
    /// Columns 0, 1 and 2 hold gift id, gift state and slot state. Add throws if the row number is
    /// already stored; the role is notified even when the partner is unknown.
    /// </summary>
    override public void on_view_object_table_new_row(IGameObject obj, GameTable table, int nRow)
    {
        base.on_view_object_table_new_row(obj, table, nRow);
        if (table.GetName() != PARTNERGIFTRECORD) return;
        PartnerGiftRecordItem record = new PartnerGiftRecordItem();
        obj.QueryTableString(PARTNERGIFTRECORD, nRow, 0, ref record.id);
        obj.QueryTableInt(PARTNERGIFTRECORD, nRow, 1, ref record.giftState);
        obj.QueryTableInt(PARTNERGIFTRECORD, nRow, 2, ref record.slotState);

        string strPartnerID = string.Empty;
        obj.QueryPropString(PartnerConfig, ref strPartnerID);
        if (this.dicPartnerDataViewObject.ContainsKey(strPartnerID))
            this.dicPartnerDataViewObject[strPartnerID].dicGiftRecord.Add(nRow, record);

        ObjectManager.mRole.OnPartnerGiftRecordAdd(strPartnerID, nRow);
    }

    /// <summary>
    /// The role is notified of the removed row whether or not the partner was found.
    /// </summary>
    override public void on_view_object_table_remove_row(IGameObject obj, GameTable table, int nRow)
    {
        base.on_view_object_table_remove_row(obj, table, nRow);
        if (table.GetName() != PARTNERGIFTRECORD) return;
        string strPartnerID = string.Empty;
        obj.QueryPropString(PartnerConfig, ref strPartnerID);
        if (this.dicPartnerDataViewObject.ContainsKey(strPartnerID))
            this.dicPartnerDataViewObject[strPartnerID].dicGiftRecord.Remove(nRow);
        ObjectManager.mRole.OnPartnerGiftRecordRemove(strPartnerID, nRow);
    }

    /// <summary>
    /// The whole record is rebuilt from its three columns and replaces the row's entry; the role is
    /// told only when the partner is known.
    /// </summary>
    override public void on_view_object_table_value_changed(IGameObject obj, GameTable table, int nRow, int nCol)
    {
        base.on_view_object_table_value_changed(obj, table, nRow, nCol);
        base.on_view_object_table_remove_row(obj, table, nRow);
        if (table.GetName() != PARTNERGIFTRECORD) return;

        string strPartnerID = string.Empty;
        obj.QueryPropString(PartnerConfig, ref strPartnerID);
        if (this.dicPartnerDataViewObject.ContainsKey(strPartnerID))
        {
            PartnerGiftRecordItem record = new PartnerGiftRecordItem();
            obj.QueryTableString(PARTNERGIFTRECORD, nRow, 0, ref record.id);
            obj.QueryTableInt(PARTNERGIFTRECORD, nRow, 1, ref record.giftState);
            obj.QueryTableInt(PARTNERGIFTRECORD, nRow, 2, ref record.slotState);
            this.dicPartnerDataViewObject[strPartnerID].dicGiftRecord[nRow] = record;
            ObjectManager.mRole.OnPartnerGiftRecordChange(strPartnerID, nRow);
        }
    }
    # endregion
    #region 伙伴属性

    /// <summary>
    /// Property names queried on partner objects; the switch in on_view_object_prop_changed matches
    /// strName against them.
    /// </summary>
    public const string PartnerConfig = "Config";
    public const string ParnterUniqueID = "UniqueID";
    public const string PartnerLevel = "Level";
    public const string PartnerStarLevel = "StarLevel";
    public const string ParnterStepLevel = "StepLevel";
    public const string PartnerWork = "Work";
    public const string PartnerWorkCD = "WorkCD";
    public const string PartnerScore = "PetScore";

    /// <summary>
    /// The partner is found by its current Config value, and strName picks which single field is
    /// re-read before the role is told.
    /// </summary>
    override public void on_view_object_prop_changed(IGameObject obj, string strName, Galletro.Client.Core.Util.VarData value)
    {
        string strPartnerID = string.Empty;
        obj.QueryPropString(PartnerConfig, ref strPartnerID);
        if (!this.dicPartnerDataViewObject.ContainsKey(strPartnerID)) return;
        PartnerDataViewObjectItem petDataViewObject = dicPartnerDataViewObject[strPartnerID];
        switch (strName)
        {
            case PartnerDataView.ParnterUniqueID:
                obj.QueryPropString(PartnerDataView.ParnterUniqueID, ref petDataViewObject.uniqueID);
                ObjectManager.mRole.OnPartnerPropChange(PartnerDataView.ParnterUniqueID, strPartnerID);
                break;
            case PartnerDataView.PartnerConfig:
                obj.QueryPropWideStr(PartnerDataView.PartnerConfig, ref petDataViewObject.partnerID);
                ObjectManager.mRole.OnPartnerPropChange(PartnerDataView.PartnerConfig, strPartnerID);
                break;
            case PartnerDataView.PartnerLevel:
                obj.QueryPropInt(PartnerDataView.PartnerLevel, ref petDataViewObject.level);
                petDataViewObject.CanStepLevelUp = ObjectManager.mRole.CheckLevelStepCondition(petDataViewObject);
                ObjectManager.mRole.OnPartnerPropChange(PartnerDataView.PartnerLevel, strPartnerID);
                break;
            case PartnerDataView.PartnerStarLevel:
                obj.QueryPropInt(PartnerDataView.PartnerStarLevel, ref petDataViewObject.starLevel);
                ObjectManager.mRole.OnPartnerPropChange(PartnerDataView.PartnerStarLevel, strPartnerID);
                break;
            case PartnerDataView.ParnterStepLevel:
                obj.QueryPropInt(PartnerDataView.ParnterStepLevel, ref petDataViewObject.stepLevel);
                petDataViewObject.CanStepLevelUp = ObjectManager.mRole.CheckLevelStepCondition(petDataViewObject);
                ObjectManager.mRole.OnPartnerPropChange(PartnerDataView.ParnterStepLevel, strPartnerID);
                break;
            case PartnerDataView.PartnerWork:
                obj.QueryPropInt(PartnerDataView.PartnerWork, ref petDataViewObject.fightState);
                ObjectManager.mRole.OnPartnerPropChange(PartnerDataView.PartnerWork, strPartnerID);
                break;
            case PartnerDataView.PartnerWorkCD:
                obj.QueryPropInt64(PartnerDataView.PartnerWorkCD, ref petDataViewObject.lastRestTime);
                // Runs after lastRestTime holds the new WorkCD value.
                ObjectManager.mRole.UpdateFightTime(petDataViewObject);
                ObjectManager.mRole.OnPartnerPropChange(PartnerDataView.PartnerWorkCD, strPartnerID);
                break;
            case PartnerDataView.PartnerScore:
                // Saved before the new score overwrites it.
                petDataViewObject.lastScore = petDataViewObject.score;
                obj.QueryPropInt(PartnerDataView.PartnerScore, ref petDataViewObject.score);
                ObjectManager.mRole.OnPartnerPropChange(PartnerDataView.PartnerScore, strPartnerID);
                break;

        }
    }
    #endregion

    #region 方法
   
    /// <summary>
    /// Returns the first record with this gift id, or null if the partner or the gift is missing.
    /// </summary>
    public PartnerGiftRecordItem GetPartnerGiftByID(string partnerID, string giftID)
    {
        if (dicPartnerDataViewObject.ContainsKey(partnerID))
        {
            foreach (KeyValuePair<int, PartnerGiftRecordItem> pair in dicPartnerDataViewObject[partnerID].dicGiftRecord)
            {
                if (pair.Value.id == giftID)
                {
                    return pair.Value;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// One entry per stored record in enumeration order, 1 when slotState is 1 and 0 otherwise;
    /// slot states 1, 0, 1 give [1,0,1,0,0,0,0,0]. An unknown partner gives eight zeros.
    /// </summary>
    public int[] GetPartnerSlotStateByID(string partnerID)
    {
        int[] datas=new int[8];
        int idx=0;
        if (dicPartnerDataViewObject.ContainsKey(partnerID))
        {

            foreach (KeyValuePair<int, PartnerGiftRecordItem> pair in dicPartnerDataViewObject[partnerID].dicGiftRecord)
            {
                if (pair.Value.slotState == 1)
                {
                    datas[idx] = 1;
                }
                else
                {
                    datas[idx] = 0;
                }
                idx++;
            }
        }
        return datas;

  
    }


    /// <summary>
    /// Builds a new list each call; returns null for an unknown partner.
    /// </summary>
    public List<PartnerGiftRecordItem> GetPartnerGiftsByID(string partnerID)
    {
        if (dicPartnerDataViewObject.ContainsKey(partnerID) && dicPartnerDataViewObject[partnerID].dicGiftRecord != null)
        {
            List<PartnerGiftRecordItem> recordItems = dicPartnerDataViewObject[partnerID].dicGiftRecord.Values.ToList();
            return recordItems;
        }
        return null;
    }


    /// <summary>
    /// partnerID must be in dicPartnerDataViewObject, since the indexer throws KeyNotFoundException
    /// otherwise.
    /// </summary>
    public bool CheckGiftLocked(string partnerID)
    {
        foreach (var record in dicPartnerDataViewObject[partnerID].dicGiftRecord)
        {
            if (record.Value.giftState == (int)PartnerGiftState.LOCKED)
            {
                return true;
            }
        }
        return false;
    }
    #endregion
}
