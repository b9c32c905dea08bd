/*
 * Mirrors the server's package view into client maps keyed by slot index and answers bag queries
 * from them. The view callbacks keep mPackItems and its bind and unbind split in step with the
 * server, and FetchPackData builds or refreshes one entry from a game object's properties. After
 * each change the one registered PackDataUpdataCallBack is called with an UpdataType so a listener
 * can redraw. The queries scan mPackItems linearly. on_create_view must run before the property
 * and add callbacks, because it sets the mPackView they read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galletro.Client.Core;

public class PackageDataView : DataViewListener
{
    /// <summary>
    /// Set from the core in on_create_view; on_view_property and on_view_addObject query it without
    /// a null check.
    /// </summary>
    public IGameView mPackView;

    /// <summary>
    /// Holds LockedSize and Capacity read from the view, plus FreePackBoxCount used by
    /// GetFreeBagPos; Clear swaps in a fresh instance.
    /// </summary>
    public PackageDataViewItem packageViewProp = new PackageDataViewItem();
    /// <summary>
    /// Every item in the bag, keyed by the slot index parsed from the view's obj_index; most
    /// queries scan this map.
    /// </summary>
    public Dictionary<int, PackDataViewBaseItem> mPackItems = new Dictionary<int, PackDataViewBaseItem>();
    /// <summary>
    /// Same item objects as mPackItems, split by BindStatus; FetchPackData puts each stored item in
    /// this map or mBindPackItems according to its bLock flag.
    /// </summary>
    public Dictionary<int, PackDataViewBaseItem> mUnBindPackItems = new Dictionary<int, PackDataViewBaseItem>();
    public Dictionary<int, PackDataViewBaseItem> mBindPackItems = new Dictionary<int, PackDataViewBaseItem>();

    /// <summary>
    /// These four collections are emptied together by ClearFastDic, which Clear also calls.
    /// </summary>
    public Dictionary<int, PackDataViewBaseItem> fastEquipDic = new Dictionary<int, PackDataViewBaseItem>();
	public List<PackDataViewBaseItem> fastPackItems = new List<PackDataViewBaseItem>();
    public Dictionary<int, PackDataViewBaseItem> fastEnchantDic = new Dictionary<int, PackDataViewBaseItem>();
    public List<PackDataViewBaseItem> mustUstItems = new List<PackDataViewBaseItem>();

    /// <summary>
    /// Holds a single listener, so each registration replaces the one before.
    /// </summary>
    public PackDataUpdataCallBack packDataUpdataCallBack = null;
    #region Delegate
    /// <summary>
    /// obj_index is the slot index as a string and is passed for ADD, REMOVE_BEFORE, REMOVE and
    /// CHANAGE; name carries the changed property name only for CHANAGE.
    /// </summary>
    public delegate void PackDataUpdataCallBack(UpdataType updataType, string obj_index = null, string name = null);  
    #endregion
    /// <summary>
    /// Resolved through Instance.Get on every access rather than cached here.
    /// </summary>
    public static PackageDataView instance
    {
        get { return Instance.Get<PackageDataView>(); }
    }
    /// <summary>
    /// The view id is the numeric value of ViewType.PACKAGE as a string; UnRegistViewCallback must
    /// use the same key.
    /// </summary>
    public void RegistViewCallback()
    {
        Instance.Get<ViewSystem>().RegistViewCallback(((int)ViewType.PACKAGE).ToString(), this);
    }
    public void UnRegistViewCallback()
    {
        Instance.Get<ViewSystem>().UnRegistViewCallback(((int)ViewType.PACKAGE).ToString(), this);
    }

    /// <summary>
    /// Pass null to stop notifications.
    /// </summary>
    public void RegistPackageDataViewCallBack(PackDataUpdataCallBack callBack)
    {
        packDataUpdataCallBack = callBack;
    }

    /// <summary>
    /// Also empties mBindPackItems and mUnBindPackItems, so no entries survive from before a view
    /// is recreated.
    /// </summary>
    public void Clear()
    {
        packageViewProp = new PackageDataViewItem();
        mPackItems.Clear();
        mBindPackItems.Clear();
        mUnBindPackItems.Clear();
        ClearFastDic();
    }
	
	public void ClearFastDic()
	{
		this.fastEquipDic.Clear();
		this.fastPackItems.Clear();
        this.fastEnchantDic.Clear();
        mustUstItems.Clear();
	}

    /// <summary>
    /// An empty slot yields null instead of a KeyNotFoundException, which GetFreeBagPos relies on.
    /// </summary>
    public PackDataViewBaseItem GetPackItemByIndex(int iIndex)        //传索引标签
    {
        if (mPackItems.ContainsKey(iIndex))
        {
            return mPackItems[iIndex];
        }

        return null;
    }
    /// <summary>
    /// Slots are numbered from 1, so the first gap between 1 and Count plus the free boxes is
    /// returned; with items at 1, 2 and 4 the answer is 3. Returns 0 when no such slot is free.
    /// </summary>
    public int GetFreeBagPos()
    {
        // Worked case: items at 1, 2 and 4 with FreePackBoxCount 2 give a bound of 5, so i runs 0
        // to 4, checks slots 1 to 5 and stops at 3.
        for (int i = 0; i < mPackItems.Count + packageViewProp.FreePackBoxCount; ++i)
        {
            // The scan covers the filled slots plus the free boxes.
            if (i < mPackItems.Count + packageViewProp.FreePackBoxCount)
            {
                if(GetPackItemByIndex(i + 1) == null)
                {
                    return i + 1;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns the first match in dictionary enumeration order, or null when no item has that
    /// uniqueId.
    /// </summary>
    public PackDataViewBaseItem GetPackItemByUID(string uid)
    {
        foreach (KeyValuePair<int, PackDataViewBaseItem> pair in mPackItems)
        {
            if (pair.Value.uniqueId.Equals(uid))
            {
                return pair.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Adds stack sizes rather than entries, so stacks of 5 and 3 of the same id give 8.
    /// </summary>
    public int GetPackItemCountByItemId(string itemid)
    {
        int count = 0;

        foreach (KeyValuePair<int, PackDataViewBaseItem> pair in mPackItems)
        {
            if (pair.Value.itemInfo.strID.Equals(itemid))
            {
                count += pair.Value.StackNumber;
            }
        }
        return count;
    }

    /// <summary>
    /// Same sum over bound items only; with GetUnBindPackItemCountByItemId it adds up to the full
    /// count for items FetchPackData has stored.
    /// </summary>
    public int GetBindPackItemCountByItemId(string itemid)
    {
        int count = 0;

        foreach (KeyValuePair<int, PackDataViewBaseItem> pair in mBindPackItems)
        {
            if (pair.Value.itemInfo.strID.Equals(itemid))
            {
                count += pair.Value.StackNumber;
            }
        }
        return count;
    }

    public int GetUnBindPackItemCountByItemId(string itemid)
    {
        int count = 0;

        foreach (KeyValuePair<int, PackDataViewBaseItem> pair in mUnBindPackItems)
        {
            if (pair.Value.itemInfo.strID.Equals(itemid))
            {
                count += pair.Value.StackNumber;
            }
        }
        return count;
    }

    /// <summary>
    /// Collects every stack with this item id in enumeration order; an empty list means none are
    /// held.
    /// </summary>
    public List<PackDataViewBaseItem> GetListByItemId(string itemId)
    {
        List<PackDataViewBaseItem> list = new List<PackDataViewBaseItem>();
        foreach (KeyValuePair<int, PackDataViewBaseItem> pair in mPackItems)
        {
            if (pair.Value.itemInfo.strID.Equals(itemId))
            {
                list.Add(pair.Value);
            }
        }
        return list;   
    }

    /// <summary>
    /// Merges bag jewels of the same iItemType and lower iLevel than the target into one entry per
    /// item id, summing stacks. Target level 3 with two level-1 stacks of 4 and 2 and one level-2
    /// stack of 1 gives two entries, 6 and 1. New PackDataViewJewelItem objects hold the sums so
    /// bag entries keep their own counts; an unknown or non-jewel strId gives an empty list.
    /// </summary>
    public List<PackDataViewBaseItem> GetComposeGemList(string strId)
    {
        var dic = new Dictionary<string, PackDataViewBaseItem>();
        JewelItemInfo composeItemInfo = UtilsProp.GetItemInfo(strId, 0) as JewelItemInfo;
        if(null != composeItemInfo)
        {
            foreach (KeyValuePair<int, PackDataViewBaseItem> pair in mPackItems)
            {
                if(composeItemInfo.iItemType == pair.Value.itemInfo.iItemType && (pair.Value.itemInfo as JewelItemInfo).iLevel < composeItemInfo.iLevel)
				{
					if (dic.ContainsKey(pair.Value.itemInfo.strID))
					{
						dic[pair.Value.itemInfo.strID].stackNumber += pair.Value.stackNumber;
					}
					else
					{
						dic.Add(pair.Value.itemInfo.strID, new PackDataViewJewelItem() {
							uniqueId = pair.Value.uniqueId,
							itemInfo = pair.Value.itemInfo,
							stackNumber = pair.Value.stackNumber
						});
					}
                }
            }
        }
        return dic.Values.ToList();
    }

    /// <summary>
    /// Result is keyed by uniqueId; entries without itemInfo are skipped.
    /// </summary>
    public DictionaryEx<string, PackDataViewBaseItem> GetCertainKindOfItems(ItemInfoType type)
    {
        DictionaryEx<string, PackDataViewBaseItem> dicEx = new DictionaryEx<string, PackDataViewBaseItem>();

        foreach (KeyValuePair<int, PackDataViewBaseItem> pair in mPackItems)
        {
            if (pair.Value.itemInfo != null && pair.Value.itemInfo.itemType == type)
            {
                dicEx.Add(pair.Value.uniqueId, pair.Value);
            }
        }
        return dicEx;
    }

    /// <summary>
    /// Same as GetCertainKindOfItems but matches the integer iItemType instead of the itemType
    /// enum.
    /// </summary>
    public DictionaryEx<string, PackDataViewBaseItem> GetSubCertainKindOfItems(int type)
    {
        DictionaryEx<string, PackDataViewBaseItem> dicEx = new DictionaryEx<string, PackDataViewBaseItem>();

        foreach (KeyValuePair<int, PackDataViewBaseItem> pair in mPackItems)
        {
            if (pair.Value.itemInfo != null && pair.Value.itemInfo.iItemType == type)
            {
                dicEx.Add(pair.Value.uniqueId, pair.Value);
            }
        }
        return dicEx;
    }

    /// <summary>
    /// Keeps bian stones whose template, looked up by item id joined with colour level, has
    /// ExtractionLib above 0 and whose colour level is at least 4; items with no such template are
    /// skipped.
    /// </summary>
    public DictionaryEx<string, PackDataViewBaseItem> GetBianStoneWithSpecial()
    {
        DictionaryEx<string, PackDataViewBaseItem> dicEx = new DictionaryEx<string, PackDataViewBaseItem>();
        foreach (KeyValuePair<int, PackDataViewBaseItem> pair in mPackItems)
        {
            string strKeyName = UtilTools.StringBuilder(pair.Value.itemInfo.strID, pair.Value.itemInfo.iColorLevel);
            if (TemplateManager.GetTemplateData<BianstoneMainData>().HasTemplate(strKeyName))
            {
                TplBianStoneMain tpl = TemplateManager.GetTemplateData<BianstoneMainData>().GetTemplate(strKeyName);
                if (pair.Value.itemInfo != null && pair.Value.itemInfo.itemType == ItemInfoType.BianStone && tpl.ExtractionLib > 0 && pair.Value.itemInfo.iColorLevel >= 4)
                {
                    dicEx.Add(pair.Value.uniqueId, pair.Value);
                }
            }
        }
        return dicEx;
    }

    /// <summary>
    /// Like GetListByItemId but skips entries with no itemInfo.
    /// </summary>
    public List<PackDataViewBaseItem> GetCertainKindOfItemsByItemID(string itemID)
    {
        List<PackDataViewBaseItem> list = new List<PackDataViewBaseItem>();

        foreach (KeyValuePair<int, PackDataViewBaseItem> pair in mPackItems)
        {
            if (pair.Value.itemInfo != null && pair.Value.itemInfo.strID.Equals(itemID))
            {
                list.Add(pair.Value);
            }
        }
        return list;
    }

    /// <summary>
    /// Sums stack sizes of all items of the given type, skipping entries without itemInfo.
    /// </summary>
    public int GetKindOfItemsCount(ItemInfoType type)
    {
        int itemCount = 0;
        foreach (KeyValuePair<int, PackDataViewBaseItem> pair in mPackItems)
        {
            if (pair.Value.itemInfo != null && pair.Value.itemInfo.itemType == type)
            {
                itemCount += pair.Value.StackNumber;
            }
        }
        return itemCount;
    }

    /// <summary>
    /// Clear runs first so entries from a previous view cannot survive; LockedSize and Capacity are
    /// then read before listeners get CREATE.
    /// </summary>
    override public void on_create_view(string view_id, int capacity)
    {
        Clear();
        mPackView = Instance.Get<Galletro.Client.Logic.Game>().GetCore().GetView(view_id);
        mPackView.QueryPropInt("LockedSize", ref packageViewProp.mLockedGrid);
        mPackView.QueryPropInt("Capacity", ref packageViewProp.mCapactity);
        
        if (packDataUpdataCallBack != null)
        {
            packDataUpdataCallBack(UpdataType.CREATE);
        }
    }

    /// <summary>
    /// DELETE is sent after clearing, so a listener sees empty maps.
    /// </summary>
    override public void on_delete_view(string view_id)
    {
        Clear();

        if (packDataUpdataCallBack != null)
        {
            packDataUpdataCallBack(UpdataType.DELETE);
        }
    }

    /// <summary>
    /// Both values are re-read on any property change; count is not used.
    /// </summary>
    override public void on_view_property(string view_id, int count)
    {
        mPackView.QueryPropInt("LockedSize", ref packageViewProp.mLockedGrid);
        mPackView.QueryPropInt("Capacity", ref packageViewProp.mCapactity);

        if (packDataUpdataCallBack != null)
        {
            packDataUpdataCallBack(UpdataType.PROPERTY);
        }
    }

    /// <summary>
    /// The slot key is obj_index parsed as an int, and int.Parse throws if it is not numeric. ADD
    /// is sent after FetchPackData, even when that returned early on an unknown item.
    /// </summary>
    override public void on_view_addObject(string view_id, string obj_index)
    {
        base.on_view_addObject(view_id, obj_index);

        FetchPackData(int.Parse(obj_index), mPackView.GetObject(obj_index));

        if (packDataUpdataCallBack != null)
        {
            packDataUpdataCallBack(UpdataType.ADD, obj_index);
        }
    }

    /// <summary>
    /// An index not in mPackItems is ignored with no callback. REMOVE_BEFORE fires while the entry
    /// can still be read, REMOVE after it is gone from all three maps.
    /// </summary>
    override public void on_view_removeObject(string view_id, string obj_index)
    {
        int iObjIndex = int.Parse(obj_index);
        if (mPackItems.ContainsKey(iObjIndex))
        {
            if (packDataUpdataCallBack != null)
            {
                packDataUpdataCallBack(UpdataType.REMOVE_BEFORE, obj_index);
            }
            mPackItems.Remove(iObjIndex);
            mBindPackItems.Remove(iObjIndex);
            mUnBindPackItems.Remove(iObjIndex);

            if (packDataUpdataCallBack != null)
            {
                packDataUpdataCallBack(UpdataType.REMOVE, obj_index);
            }
        }
    }

    /// <summary>
    /// Only items already stored are refreshed, and the whole entry is re-read rather than just
    /// strName.
    /// </summary>
    override public void on_view_object_prop_changed(IGameObject obj, string strName, Galletro.Client.Core.Util.VarData value)
    {
        int index = int.Parse(obj.GetIdent());
        if (mPackItems.ContainsKey(index))
        {
            FetchPackData(index, obj);
            if (packDataUpdataCallBack != null)
            {
                packDataUpdataCallBack(UpdataType.CHANAGE, obj.GetIdent(),strName);
            }
        }
    }

    /// <summary>
    /// Each random_pak_rec row holds a value in column 0 and a key in column 1; values with the
    /// same key are appended in row order, so rows (10, 2) and (7, 2) give packageDic[2] = [10, 7].
    /// battleAbility is then recomputed and ADD sent again for the slot.
    /// </summary>
    override public void on_view_object_table_new_row(IGameObject obj, GameTable table, int nRow)
    {
        base.on_view_object_table_new_row(obj, table, nRow);

        PackDataViewBaseItem viewBaseItem = null;
        if (mPackItems.TryGetValue(int.Parse(obj.GetIdent()),out viewBaseItem))
        {
            GameTable randPackRecordTable = obj.GetTable("random_pak_rec");

            if (null != randPackRecordTable)
            {
                int value = 0, column = 0;

                obj.QueryTableInt("random_pak_rec", nRow, 0, ref value);
                obj.QueryTableInt("random_pak_rec", nRow, 1, ref column);

                if (viewBaseItem.packageDic.ContainsKey(column))
                {
                    viewBaseItem.packageDic[column].Add(value);
                }
                else
                {
                    List<int> results = new List<int>();
                    results.Add(value);
                    viewBaseItem.packageDic[column] = results;
                }
            }
            viewBaseItem.battleAbility = UtilsProp.GetPackageBianStonePower(viewBaseItem);

            if (packDataUpdataCallBack != null)
            {
                packDataUpdataCallBack(UpdataType.ADD, obj.GetIdent());
            }
        }       
    }

    /// <summary>
    /// Looks up an existing entry by the object's own ident but stores it under iObjIndex; an
    /// existing entry is updated in place.
    /// </summary>
    void FetchPackData(int iObjIndex, IGameObject vObj)
    {
        PackDataViewBaseItem item;

		if (mPackItems.TryGetValue(int.Parse(vObj.GetIdent()), out item))
        {

        }
        else
        {
            item = new PackDataViewBaseItem();
        }

        vObj.QueryPropString("UniqueID", ref item.uniqueId);
        vObj.QueryPropInt("Amount", ref item.stackNumber);
        int iValue = 0;
        vObj.QueryPropInt("BindStatus", ref iValue);
        item.bLock = iValue == 1;

        string ItemID = string.Empty;
        vObj.QueryPropString("Config", ref ItemID);

        ItemInfo itemInfo = UtilsProp.GetItemInfo(ItemID, 0);
        // On an unknown Config the method logs and returns before storing, so a new slot is never
        // added, while an existing entry keeps the uniqueId, amount and lock already written
        // above.
        if (null == itemInfo)
        {
            LogSystem.LogErrorFormat("Can not find item:{0}", new object[] { ItemID });
            return;
        }
        // Colour level and uniqueId are written onto the ItemInfo that GetItemInfo returned.
        int iColorLevel = 0;
        vObj.QueryPropInt("ColorLevel", ref iColorLevel);
        itemInfo.iColorLevel = iColorLevel;
        itemInfo.uniqueId = item.uniqueId;
        if (itemInfo is EquipItemInfo)
        {
            int iAddition = 0;
            vObj.QueryPropInt("AddPackage", ref iAddition);
            (itemInfo as EquipItemInfo).strAddPackage = iAddition;

            String strModifyPackage = String.Empty;
            vObj.QueryPropString("ModifyAddPackage", ref strModifyPackage);
            (itemInfo as EquipItemInfo).strModifyPackage = strModifyPackage;

            // For equipment ids longer than 9 characters, the tenth character becomes the first
            // digit of the colour level: level 5 puts '5' there, level 12 puts '1'. ItemID itself
            // is unchanged.
            char[] objs = ItemID.ToCharArray();
            if (objs.Length > 9)
            {
                char[] cs = iColorLevel.ToString().ToCharArray();
                if (cs.Length > 0)
                {
                    objs[9] = cs[0];
                }
                itemInfo.strID = new String(objs);
            }
            item.battleAbility = UtilsProp.GetSelfEquipBattleAbility(itemInfo as EquipItemInfo, true);
        }
        item.itemInfo = itemInfo;

        item.index = iObjIndex;
        // Level and SaveExp are read before the power call because GetPackageBianStonePower takes
        // the item.
        if (itemInfo.itemType == ItemInfoType.BianStone)
        {
            vObj.QueryPropInt("Level", ref item.level);
            vObj.QueryPropInt("SaveExp", ref item.bianStoneExp);
            item.battleAbility = UtilsProp.GetPackageBianStonePower(item);
        }

        // CheckTradable runs after itemInfo and index are set on the item.
        item.bTrade = ObjectManager.mRole.CheckTradable(item);

        // The map is written only after every field is filled, so callbacks fired after this see a
        // complete entry.
        mPackItems[iObjIndex] = item;

        // The item goes into only one split map here, and its entry in the other map is dropped,
        // so a bind change moves it across.
        if (item.bLock)
        {
            mBindPackItems[iObjIndex] = item;
            mUnBindPackItems.Remove(iObjIndex);
        }
        else
        {
            mUnBindPackItems[iObjIndex] = item;
            mBindPackItems.Remove(iObjIndex);
        }
    }
}
