/*
 * Tracks the items of view "15" by slot position and keeps each item's experience, level and the
 * ids it holds in each pack, read from the "random_pak_rec" table. on_view_addObject builds a
 * MeridianItem from object properties, and property changes refresh experience and level. Table
 * row events add, drop or rebuild the per-pack id lists. Add, remove and change delegates hand the
 * MeridianItem to subscribers. MeridianItem.BattleAbility turns the base pack and every held id
 * into one power figure, and InitSoulMeridainDic groups items by the SoulType of their
 * BianstoneMain template.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

/// <summary>
/// One slot's state; packageDic starts empty and is filled only by the table row handlers of
/// MeridianDataView.
/// </summary>
public class MeridianItem {
	public int basePackage;				//基本背包
	public int curExp;					//经验
	public int totalLevel;				//等级
	public string itemID;				//ID
	public string itemUID;				//唯一码
	public int pos;						//穴位   

	public Dictionary<int, List<int>> packageDic = new Dictionary<int, List<int>>();            //key：背包ID , value:背包内ID
	public int color;
	public int battleAbility;



	/// <summary>
	/// 计算所有背包的战力之和
	/// </summary>
	public int BattleAbility {
		// Adds the power of the base pack, chosen as basePackage + totalLevel, to the power of
		// every positive id in every pack list. For example, basePackage 1000 at level 5 reads
		// pack 1005. Each id is looked up with PropManager.GetBaseInfo and its ValueNum is parsed
		// with 0 as default. Ids of 0 or less are skipped, and no base pack is read when
		// basePackage is 0 or less.
		get {
			float calPower = 0;
			if (basePackage > 0) {
				PropPackNew pack = PropManager.GetMeridianPack (basePackage + totalLevel);
				calPower += UtilsProp.GetBattleAbility (pack, 1);
			}
			foreach (KeyValuePair<int, List<int>>  item in packageDic) {
					if (item.Key == 0) {
							for (int i = 0; i< item.Value.Count; i++) {
								if(item.Value[i] > 0 ){
									BasePackInfo baseInfo = PropManager.GetBaseInfo (item.Value[i]);
									calPower += UtilsProp.BaseCalcPower (baseInfo.ValueName, UtilTools.FloatParse (baseInfo.ValueNum, 0));
								}
							}
					}else {
							for (int i = 0; i < item.Value.Count; i++) {
								if( item.Value[i] > 0 ){
									BasePackInfo baseInfo = PropManager.GetBaseInfo (item.Value[i]);
									calPower += UtilsProp.BaseCalcPower (baseInfo.ValueName, UtilTools.FloatParse (baseInfo.ValueNum, 0));
								}
							}
					}
			}
			// Floors the float total, so 123.7 gives 123.
			return Mathf.FloorToInt (calPower);
		}
	}
}

public class MeridianDataView : DataViewListener {
	/// <summary>
	/// Keyed by the slot position parsed from the object index; later handlers parse
	/// obj.GetIdent(), so an item is found only when the ident parses to the same number.
	/// </summary>
	public Dictionary<int, MeridianItem> meridianPosItemDic = new Dictionary<int, MeridianItem>();
	UserDelegate meridianItemChanged = new UserDelegate();
	UserDelegate meridianItemAdd = new UserDelegate();
	UserDelegate meridianItemRemove = new UserDelegate();

	public void RegistViewCallback()
	{
		Instance.Get<ViewSystem>().RegistViewCallback("15", this);
	}
	
	public void UnRegistViewCallback()
	{
		Instance.Get<ViewSystem>().UnRegistViewCallback("15", this);
	}

	/// <summary>
	/// The six Regist/UnRegist methods ignore a null callback and otherwise add or remove it on one
	/// of the three delegates.
	/// </summary>
	public void RegistmeridianItemAdd(UserDelegate.OnCallBack callBack) {
		if (callBack != null) {
			meridianItemAdd.AppendCalls(callBack);
		}
	}

	public void UnRegistmeridianItemAdd(UserDelegate.OnCallBack callBack) {
		if (callBack != null) {
			meridianItemAdd.RemoveCalls(callBack);
		}
	}

	public void RegistmeridianItemRemove(UserDelegate.OnCallBack callBack) {
		if (callBack != null) {
			meridianItemRemove.AppendCalls(callBack);
		}
	}
	
	public void UnRegistmeridianItemRemove(UserDelegate.OnCallBack callBack) {
		if (callBack != null) {
			meridianItemRemove.RemoveCalls(callBack);
		}
	}

	public void RegistMeridianItemChanged(UserDelegate.OnCallBack callBack) {
		if (callBack != null) {
			meridianItemChanged.AppendCalls(callBack);
		}
	}
	
	public void UnRegistMeridianItemChanged(UserDelegate.OnCallBack callBack) {
		if (callBack != null) {
			meridianItemChanged.RemoveCalls(callBack);
		}
	}

	public override void on_create_view(string view_id, int capacity) {
		// Cleared before base so a recreated view starts with no slots from the previous one.
		meridianPosItemDic.Clear ();
		base.on_create_view(view_id, capacity);
	}

	public override void on_delete_view(string view_id) {
		base.on_delete_view (view_id);
	}

	public override void on_view_addObject (string view_id, string obj_index)
	{
		base.on_view_addObject (view_id, obj_index);
		IGameObject obj = Instance.Get <Galletro.Client.Logic.Game>().GetCore().GetView (view_id).GetObject (obj_index);
		MeridianItem meridianData = new MeridianItem ();
		obj.QueryPropInt ("BasePackage", ref meridianData.basePackage);
		obj.QueryPropInt ("SaveExp", ref meridianData.curExp);
		obj.QueryPropInt ("Level", ref meridianData.totalLevel);
		meridianData.pos = int.Parse (obj_index);
		obj.QueryPropString ("Config", ref meridianData.itemID);
		obj.QueryPropString ("UniqueID", ref meridianData.itemUID);
		obj.QueryPropInt ("ColorLevel", ref meridianData.color);


		// Indexer assignment replaces any item already at that position instead of throwing.
		meridianPosItemDic [int.Parse (obj_index)] = meridianData;
		meridianItemAdd.ExecuteCalls (meridianData);
	}
	public override void on_view_removeObject (string view_id, string obj_index)
	{
		MeridianItem tempItem;
		// The remove delegate fires only for a position that was being tracked.
		if (meridianPosItemDic.TryGetValue (int.Parse (obj_index), out tempItem)) {
			meridianPosItemDic.Remove (int.Parse (obj_index));
			meridianItemRemove.ExecuteCalls(tempItem);
		}
		base.on_view_removeObject (view_id, obj_index);
	}
	public override void on_view_object_prop_add (IGameObject obj, string strName, VarData value)
	{
		base.on_view_object_prop_add (obj, strName, value);
	}
	public override void on_view_object_prop_changed (IGameObject obj, string strName, VarData value)
	{
		base.on_view_object_prop_changed (obj, strName, value);
		MeridianItem meridianData;
		if (meridianPosItemDic.TryGetValue (int.Parse (obj.GetIdent ()), out meridianData)) {
			// Only SaveExp or Level changes are read, and both are re-read together; the item at
			// position 0 is never refreshed or announced here.
			if(strName.Equals("SaveExp") || strName.Equals("Level")){
				if(meridianData.pos == 0)
					return;
				obj.QueryPropInt ("SaveExp", ref meridianData.curExp);
				obj.QueryPropInt ("Level", ref meridianData.totalLevel);
				meridianItemChanged.ExecuteCalls (meridianData);
			}
		}
	}
	public override void on_view_object_table_add (IGameObject obj, GameTable table)
	{
		base.on_view_object_table_add (obj, table);
	}
	public override void on_view_object_table_remove_row (IGameObject obj, GameTable table, int nRow)
	{
		MeridianItem meridianData;
		if (meridianPosItemDic.TryGetValue (int.Parse (obj.GetIdent ()), out meridianData)) {
			// Removing a row drops only that row's id from its own pack's list.
			int id = 0, pak = 0;
			obj.QueryTableInt ("random_pak_rec", nRow, 0, ref id);
			obj.QueryTableInt ("random_pak_rec", nRow, 1, ref pak);
			if(meridianData.packageDic.ContainsKey(pak)){
				// List.Remove drops only the first equal id, so pack 2 holding [5, 5, 7] becomes
				// [5, 7] when a row with id 5 goes. An unknown pack leaves everything as it is.
				meridianData.packageDic[pak].Remove(id);
			}
		}
		
		base.on_view_object_table_remove_row (obj, table, nRow);
	}
	public override void on_view_object_table_new_row (IGameObject obj, GameTable table, int nRow)
	{
		base.on_view_object_table_new_row (obj, table, nRow);
		MeridianItem meridianData;
		if (meridianPosItemDic.TryGetValue (int.Parse (obj.GetIdent ()), out meridianData)) {
			// Nothing is recorded or announced unless obj has the "random_pak_rec" table; column 0
			// is the id and column 1 the pack.
			GameTable t = obj.GetTable ("random_pak_rec");
			if(t!=null) {
				int id = 0, pak = 0;
				
				obj.QueryTableInt ("random_pak_rec", nRow, 0, ref id);
				obj.QueryTableInt ("random_pak_rec", nRow, 1, ref pak);
				// Appends, creating the list on a pack's first id, so duplicates are kept: two
				// rows with id 9 in pack 1 give [9, 9].
				if(meridianData.packageDic.ContainsKey(pak)){
					meridianData.packageDic[pak].Add(id);
				}else{
					List<int> idList = new List<int>();
					idList.Add(id);
					meridianData.packageDic[pak] = idList;
				}
				meridianItemChanged.ExecuteCalls (meridianData);
			}
		}
	}
	public override void on_view_object_table_value_changed (IGameObject obj, GameTable table, int nRow, int nCol)
	{
		base.on_view_object_table_value_changed (obj, table, nRow, nCol);
		MeridianItem meridianData;
		if (meridianPosItemDic.TryGetValue (int.Parse (obj.GetIdent ()), out meridianData)) {
			// Every value change clears all packs and then rebuilds them from every row, so the
			// changed row's old value is gone and the other rows stay.
			meridianData.packageDic.Clear();
			// Because the clear happens first, a missing table leaves the item with no packs and
			// fires no change.
			GameTable t = obj.GetTable ("random_pak_rec");
			if(t!=null) {
				for (int row = 0; row < t.GetRowCount(); row++) {
					int id = 0, pak = 0; 
				
					obj.QueryTableInt ("random_pak_rec", row, 0, ref id);
					obj.QueryTableInt ("random_pak_rec", row, 1, ref pak);
				
					if(meridianData.packageDic.ContainsKey(pak)){
						meridianData.packageDic[pak].Add(id);
					}else{
						List<int> idList = new List<int>();
						idList.Add(id);
						meridianData.packageDic[pak] = idList;
					}
				}
				meridianItemChanged.ExecuteCalls (meridianData);
			}
		}
	}

	/// <returns>The soul meridain dic.</returns>
	public Dictionary<int,List<MeridianItem>> InitSoulMeridainDic() {
		// Reads the MeridianDataView held by Instance, which need not be this object. The template
		// key joins itemID and color as text, so "x" with color 3 gives "x3". Items whose SoulType
		// is 0 or less are left out, and each list keeps the order in which the dictionary values
		// are enumerated.
		Dictionary<int,List<MeridianItem>> dic = new Dictionary<int, List<MeridianItem>>();
		List<MeridianItem> meridainList = Instance.Get<MeridianDataView>().meridianPosItemDic.Values.ToList();

		for (int i = 0; i < meridainList.Count; i++) {
			TplBianStoneMain temp = TemplateManager.GetTemplateData<BianstoneMainData>().GetTemplate(meridainList[i].itemID+meridainList[i].color);
			if(temp.SoulType > 0) {
				if(dic.ContainsKey(temp.SoulType)) {
					dic[temp.SoulType].Add(meridainList[i]);
				} else {
					List<MeridianItem> tempMeridainList = new List<MeridianItem>();
					tempMeridainList.Add(meridainList[i]);
					dic[temp.SoulType] = tempMeridainList;
				}
			}
		}
		return dic;        
	}
}
