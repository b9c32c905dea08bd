/*
 * Caches the properties of each mount view object in MountDataViewObjectItem entries keyed by
 * object index, and refreshes open mount UI panels when objects arrive, leave or change.
 * on_create_view must run before objects arrive, because it creates the dictionary the other
 * handlers use. Property changes update only the field for the changed name.
 * ReadViewObjectProperty reads one property directly from an object, and the two getters expose
 * the cache as a list or as its active mount.
 */
using UnityEngine;
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
public class MountDataViewObjectItem
{
	public string mountId;		//坐骑ID
	public string script;		//坐骑脚本
	public int mountActived;	//坐骑激活   1:激活    0：未激活
	/// <summary>
	/// True only when mountActived is exactly 1; any other value counts as inactive.
	/// </summary>
	public bool actived {		//是否激活
		get{ 
			return mountActived == 1;
		}
	}
	public int index;			//对象索引
	public int level;			//坐骑等级
	public int stepLevel;		// 阶级
	public int upgradeFeeding;	//强化形象用
	public int rideStar;		//坐骑星星
}

public class MountDataView : DataViewListener
{
	/// <summary>
	/// Null until the first on_create_view; keys are the object index strings.
	/// </summary>
	public Dictionary<string , MountDataViewObjectItem> mountDataViewObjectItems;
	
	public void RegistViewCallback()
	{
		Instance.Get <ViewSystem>().RegistViewCallback (((int)EViewType.ViewMount).ToString (), this);
	}
	
	public void UnRegistViewCallback()
	{
		Instance.Get <ViewSystem>().UnRegistViewCallback (((int)EViewType.ViewMount).ToString (), this);
	}
	

	public override void on_create_view(string view_id, int capacity)
	{
		// A later create clears the existing dictionary instead of replacing it, so references
		// already held to it stay valid.
		if (mountDataViewObjectItems == null) {
			mountDataViewObjectItems = new Dictionary<string, MountDataViewObjectItem> ();
		}else {
			mountDataViewObjectItems.Clear();
		}
	}
	
	public override void on_delete_view(string view_id)
	{
		base.on_delete_view(view_id);
		if (mountDataViewObjectItems != null) {
			mountDataViewObjectItems.Clear ();
		}
	}
	
	public override void on_view_addObject (string view_id, string obj_index)
	{
		base.on_view_addObject (view_id, obj_index);
		IGameObject mount = Instance.Get <Galletro.Client.Logic.Game>().GetCore().GetView (view_id).GetObject (obj_index);
		MountDataViewObjectItem mountItem = new MountDataViewObjectItem ();
		mountItem.index = int.Parse (obj_index);	
		mount.QueryPropString ("Config", ref mountItem.mountId);
		mount.QueryPropString ("Script", ref mountItem.script);
		mount.QueryPropInt ("RideActived", ref mountItem.mountActived);
		mount.QueryPropInt ("RideLevel", ref mountItem.level);
		mount.QueryPropInt ("RideStep", ref mountItem.stepLevel);
		mount.QueryPropInt ("RideStar", ref mountItem.rideStar);
		mount.QueryPropInt ("UpgradeFeeding", ref mountItem.upgradeFeeding);
		// Dictionary.Add throws if the index is already present. The MountPanel and the
		// PlayerMainPanel ride button are each refreshed only when that panel exists.
		mountDataViewObjectItems.Add (obj_index, mountItem);

		
		if(UIManager.HasPanel<MountPanel>()){
			UIManager.GetPanelScript<MountPanel>().MountChageCallback();
		}

		if (UIManager.HasPanel<PlayerMainPanel>()) {
			UIManager.GetPanelScript<PlayerMainPanel> ().RefreshRideBtn ();
		}
	}

	
	public override void on_view_removeObject (string view_id, string obj_index)
	{
		// Only MountPanel is refreshed on removal; an unknown index leaves the dictionary
		// unchanged.
		mountDataViewObjectItems.Remove (obj_index);

		if(UIManager.HasPanel<MountPanel>()){
			UIManager.GetPanelScript<MountPanel>().MountChageCallback();
		}
	}
	
	public override void on_view_object_prop_changed (IGameObject obj, string strName, VarData value)
	{
		// Objects not in the cache are ignored. For cached ones, a name outside the switch changes
		// no field, but MountPanel is still refreshed.
		if (!mountDataViewObjectItems.ContainsKey (obj.GetIdent ())) {
			return;
		}
		MountDataViewObjectItem mountItem = mountDataViewObjectItems [obj.GetIdent ()];
		switch(strName)
		{
		case "Config":
			obj.QueryPropString ("Config", ref mountItem.mountId);
			break;
		case "Script":
			obj.QueryPropString ("Script", ref mountItem.script);
			break;
		case "RideActived":
			obj.QueryPropInt ("RideActived", ref mountItem.mountActived);
			break;
		case "RideLevel":
			obj.QueryPropInt ("RideLevel", ref mountItem.level);
			break;
		case "RideStep":
			obj.QueryPropInt ("RideStep", ref mountItem.stepLevel);
			break;
		case "UpgradeFeeding":
			obj.QueryPropInt ("UpgradeFeeding", ref mountItem.upgradeFeeding);
			break ;
		case "RideStar":
			obj.QueryPropInt ("RideStar", ref mountItem.rideStar);
			break ;
		}
		if(UIManager.HasPanel<MountPanel>()){
			UIManager.GetPanelScript<MountPanel>().MountChageCallback();
		}
	}

	public override void ReadViewObjectProperty (IGameObject obj, string propName, ref object propValue)
	{
		// Boxes the current value into propValue; names not listed, RideStar among them, leave
		// propValue as passed in.
		switch(propName)
		{
		case "Config":
			string mount = string.Empty;
			obj.QueryPropString ("Config", ref mount);
			propValue = mount;
			break;
		case "Script":
			string script = string.Empty;
			obj.QueryPropString ("Script", ref script);
			propValue = script;
			break;
		case "RideActived":
			int mountActived = 0;
			obj.QueryPropInt ("RideActived", ref mountActived);
			propValue = mountActived;
			break;
		case "RideLevel":
			int mountLv = 0;
			obj.QueryPropInt ("RideLevel", ref mountLv);
			propValue = mountLv;
			break;
		case "RideStep":
			int stepLevel = 0;
			obj.QueryPropInt ("RideStep", ref stepLevel);
			propValue = stepLevel;
			break;
		case "UpgradeFeeding":
			int feeding = 0;
			obj.QueryPropInt ("UpgradeFeeding", ref feeding);
			propValue = feeding;
			break;
		}
	}

	/// <summary>
	/// 获取坐骑信息
	/// </summary>
	/// <returns>The remote mount list.</returns>
	public List<MountDataViewObjectItem> GetRemoteMountList() {
		// Returns a new list, empty when the view was never created, so callers can change it
		// without touching the cache.
		List<MountDataViewObjectItem> list = new List<MountDataViewObjectItem>();
		if (mountDataViewObjectItems != null) {
			foreach (MountDataViewObjectItem temp in mountDataViewObjectItems.Values) {
				list.Add(temp);
			}
		}
		return list;
	}

	public MountDataViewObjectItem GetActiveRemoteMount() {
		if (mountDataViewObjectItems != null) {
			// Returns the first active mount in enumeration order, or null if none is active or
			// the dictionary is null.
			foreach (MountDataViewObjectItem temp in mountDataViewObjectItems.Values) {
				if(temp.actived) {
					return temp;
				}
			}
		}
		return null;
	}
}
