/*
 * Mirrors the player equipment view into m_EquipDatas, keyed by the view's object index. After
 * RegistViewCallback, each added object is read into a PackDataViewEquipmentItem with its template
 * info, equip slot, refine data and battle ability. RoleEquipmentInfo is notified once the cache
 * entry is in place. Removal, and creation or deletion of the view, drop entries.
 */
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Logic;
using Galletro.Client.Core.Util;

public class RoleEquipDataView : DataViewListener
{
    /// <summary>
    /// Keyed by the view's obj_index, not by UniqueID.
    /// </summary>
    public Dictionary<string, PackDataViewEquipmentItem> m_EquipDatas = new Dictionary<string, PackDataViewEquipmentItem>();

    public RoleEquipDataView()
    {

    }

    public void RegistViewCallback()
    {
        Instance.Get<ViewSystem>().RegistViewCallback(((int)ViewType.VIEW_PLAYER_EQUIP).ToString(), this);
    }
    
    public void UnRegistViewCallback()
    {
        Instance.Get<ViewSystem>().UnRegistViewCallback(((int)ViewType.VIEW_PLAYER_EQUIP).ToString(), this);
    }

    public override void on_create_view(string view_id, int capacity)
    {
        m_EquipDatas.Clear();

    }

    public override void on_delete_view(string view_id)
    {
        base.on_delete_view(view_id);

        m_EquipDatas.Clear();
    }

    public override void on_view_addObject(string view_id, string obj_index)
    { 
        base.on_view_addObject(view_id, obj_index);      

        IGameObject itemObj = Instance.Get<Game>().GetCore().GetView(((int)ViewType.VIEW_PLAYER_EQUIP).ToString()).GetObject(obj_index);
        PackDataViewEquipmentItem equipItem = new PackDataViewEquipmentItem();


        itemObj.QueryPropString("UniqueID", ref equipItem.uniqueId);
        itemObj.QueryPropInt("Amount", ref equipItem.stackNumber);

        string strTemplateID = string.Empty;
        itemObj.QueryPropString("Config", ref strTemplateID);
        int colorLevel = 0;
        itemObj.QueryPropInt("ColorLevel", ref colorLevel);
        // The tenth character of the Config ID is replaced by the first character of ColorLevel. A
        // 12-character ID with ColorLevel 3 gets '3' there, and ColorLevel 12 gives '1'. IDs of
        // nine characters or fewer are used unchanged.
        char[] idChars = strTemplateID.ToCharArray();
        if (idChars.Length > 9)
        {
            char[] colorChars = colorLevel.ToString().ToCharArray();
            if (colorChars.Length > 0)
            {
                idChars[9] = colorChars[0];
            }
            strTemplateID = new string(idChars);
        }
        ItemInfo itemEquipInfo = UtilsProp.GetItemInfo(strTemplateID, 0);
        EquipItemInfo equipInfo = itemEquipInfo as EquipItemInfo;
        
        
        // Equipment-specific fields are only written when the lookup returns EquipItemInfo.
        int addPackage = 0;
        itemObj.QueryPropInt("AddPackage", ref addPackage);
        if (equipInfo != null) equipInfo.strAddPackage = addPackage;

        string modifyAddPackage = string.Empty;
        itemObj.QueryPropString("ModifyAddPackage", ref modifyAddPackage);
        if (equipInfo != null) equipInfo.strModifyPackage = modifyAddPackage;


        if (equipInfo != null)
        {
            // Only equipment gets a slot index. For other items index keeps its default value,
            // which the refine lookup below still uses.
            equipItem.index = UtilsProp.GetEquipPosition(equipInfo.strEquipType);
        }

        if (itemEquipInfo != null) itemEquipInfo.strID = strTemplateID;
        equipItem.itemInfo = itemEquipInfo;
        
        // Refine records are keyed by slot, so the four refine values come from whatever record
        // RoleEquipmentInfo holds for that slot.
        if(Instance.Get<RoleEquipmentInfo>().m_EquipRefineDatas.ContainsKey(equipItem.index))
        {
            RefineApplyRecordItem checkItem = Instance.Get<RoleEquipmentInfo>().m_EquipRefineDatas[equipItem.index];
            equipItem.refineData.Clear();
            equipItem.refineData.Add(checkItem.refineData1);
            equipItem.refineData.Add(checkItem.refineData2);
            equipItem.refineData.Add(checkItem.refineData3);
            equipItem.refineData.Add(checkItem.refineData4);
        }
            
        // A repeated obj_index replaces the earlier item.
        if (!m_EquipDatas.ContainsKey(obj_index))
        {
            m_EquipDatas.Add(obj_index, equipItem);
        }
        else
        {
            m_EquipDatas[obj_index] = equipItem;
        }
        // Set after storing; the dictionary holds the same item object, so the stored entry sees
        // the value.
        if (equipInfo != null) equipItem.battleAbility = UtilsProp.GetSelfEquipBattleAbility(equipInfo, true);
        // Notified only after the cache entry has been stored.
        Instance.Get<RoleEquipmentInfo>().OnRoleEquipViewAddObject(view_id, obj_index);
    
    }

    public override void on_view_removeObject(string view_id, string obj_index)
    {
        m_EquipDatas.Remove(obj_index);
        // The entry is removed before RoleEquipmentInfo is told.
        Instance.Get<RoleEquipmentInfo>().OnRoleEquipViewRemoveObject(view_id, obj_index);
    }
}
