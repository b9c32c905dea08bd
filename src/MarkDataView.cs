/*
 * Mirrors the objects of view "21" into Mark entries from CRoleObject and into the attribute
 * values of their MarkPropGrowInfo templates, then tells subscribers. The overrides below send
 * each changed object through ViewChangeData, while a new table row rescans every slot through
 * QueryData. ViewChangeData finds the mark by the object's "Config" string, raises its level, sets
 * its new flag and copies attribute values out of the "rec_marker_baptise" table. It fires the
 * level-up, add and modify delegates in that order. GetMarkTotalPower reads the same shared
 * template data, and ResetMarkState wipes it when the view is deleted.
 */
using UnityEngine;
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
public class MarkDataView : DataViewListener
{
	//当前等级
	public int markLevel = 0;
	/// <summary>
	/// Marks seen in the view, each added once; ResetMarkState does not clear this list.
	/// </summary>
	public List<Mark> markDatas = new List<Mark>();
	//新增
	UserDelegate markNewAddCallBack = new UserDelegate();
	//属性变化
	UserDelegate markModifyCallBack = new UserDelegate();
	//印记简约界面数据变化
	public UserDelegate markConciseCallBack = new UserDelegate();
	/// <summary>
	/// Level-up delegate; ViewChangeData fires it with the Mark whenever it raises that mark's
	/// stored level.
	/// </summary>
	UserDelegate markLvUpCallBack = new UserDelegate();
	/// <summary>
	/// The Regist and UnRegist pairs below add or remove a handler on one of four delegates; the
	/// level-up, add and modify delegates are fired from ViewChangeData with the Mark as argument.
	/// </summary>
	public void RegistMarkConciseCallBack(UserDelegate.OnCallBack callback) {
		if (markConciseCallBack != null) {
			markConciseCallBack.AppendCalls(callback);
		}
	}
	
	public void UnRegistMarkConciseCallBack(UserDelegate.OnCallBack callback) {
		if (markConciseCallBack != null) {
			markConciseCallBack.RemoveCalls(callback);
		}
	}
	public void RegistMarkModifyCallback(UserDelegate.OnCallBack callback)
	{
		if (markModifyCallBack != null)
		{
			markModifyCallBack.AppendCalls(callback);
		}
	}
	
	public void UnRegistMarkModifyCallback(UserDelegate.OnCallBack callback)
	{
		if (markModifyCallBack != null)
		{
			markModifyCallBack.RemoveCalls(callback);
		}
	}
	public void RegistMarkLvUpCallBack(UserDelegate.OnCallBack callback) {
		if (markLvUpCallBack != null) {
			markLvUpCallBack.AppendCalls(callback);
		}
	}

	public void UnRegistMarkLvUpCallBack(UserDelegate.OnCallBack callback) {
		if (markLvUpCallBack != null) {
			markLvUpCallBack.RemoveCalls(callback);
		}
	}
	public void RegistMarkAddCallBack(UserDelegate.OnCallBack callback)
	{
		if (markNewAddCallBack != null)
		{
			markNewAddCallBack.AppendCalls(callback);
		}
	}
	
	public void UnRegistMarkAddCallBack(UserDelegate.OnCallBack callback)
	{
		if (markNewAddCallBack != null)
		{
			markNewAddCallBack.RemoveCalls(callback);
		}
	}
	/// <summary>
	/// The on_ overrides below handle this view's events once this listener is registered for "21".
	/// </summary>
	public void RegistViewCallback()
	{
		Instance.Get<ViewSystem>().RegistViewCallback("21", this);
	}
	
	public void UnRegistViewCallback()
	{
		Instance.Get<ViewSystem>().UnRegistViewCallback("21", this);
	}

	/// <summary>
	/// Rescans slots 1 through the view's capacity, fetching each by its index string, so capacity
	/// 3 gives "1", "2" and "3". A missing current player or view stops it before any slot is read,
	/// and a null object is skipped inside ViewChangeData.
	/// </summary>
	private void QueryData(){
		IGameSceneObject role = Instance.Get<Galletro.Client.Logic.Game>().GetCore().GetCurrentPlayer();
		if(role == null)
			return;
		
		IGameView viewData = Instance.Get<Galletro.Client.Logic.Game>().GetCore().GetView("21");
		if(viewData == null)
			return;
		int nRow = viewData.GetCapacity();
		
		for (int i = 1; i < nRow + 1; i++) {
			IGameObject obj = Instance.Get<Galletro.Client.Logic.Game>().GetCore().GetViewObject("21", i.ToString());
			ViewChangeData("21", obj);
		}
	}

	/// <summary>
	/// Nothing happens when obj is null, has no "Config" string, or maps to no Mark through
	/// CRoleObject.GetMarkByID.
	/// </summary>
	private void ViewChangeData(string view_id, IGameObject obj){
		if (obj != null)
		{
			string id = string.Empty;
			if (obj.QueryPropString("Config", ref id))
			{
				int n = 0;
				Mark mark = CRoleObject.GetMarkByID(id);
				if (mark == null)
				{
					return;
				}


				MarkPropGrowInfo info = TemplateManager.GetTemplateData<MarkPropGrowData>().GetMarkPropById(id);
				mark.isHave = true;
				int level = 0;
				obj.QueryPropInt("Level", ref level);
				// markLevel takes the level of whichever object was processed last, not the
				// highest one.
				markLevel = level;
				// The stored level only rises: stored 3 with server level 5 sets 5 and fires
				// level-up, while server level 2 leaves 3 and fires nothing.
				if (mark.level < level) {
					mark.level = level;

					markLvUpCallBack.ExecuteCalls(mark);
				}
				int isNew = 0;
				obj.QueryPropInt("IsLook", ref isNew);
				// An IsLook value of 0 marks the mark as new; the add delegate below fires on
				// every pass, whatever the flag is.
				mark.isNew = isNew == 0; 
				markNewAddCallBack.ExecuteCalls(mark);
				if(!markDatas.Contains(mark))
					markDatas.Add(mark);
				// 印记也有属性变化记得读表格row count
				GameTable table = obj.GetTable("rec_marker_baptise");
				if (table != null) {
					n = table.GetRowCount();
				}
				// Each row holds an attribute name in column 0 and its value in column 1. The
				// value overwrites the matching Attri for the mark's current level in the shared
				// template, and rows with no match are ignored.
				for (int i = 0; i < n; i++) {
					string name = string.Empty;
					obj.QueryTableString("rec_marker_baptise", i, 0, ref name);
					int value = 0;
					obj.QueryTableInt("rec_marker_baptise", i, 1, ref value);
					Attri a = GetAttrByType(info, mark.level, name);
					if (a != null) {
						a.value = value;
					}
				}
				if (markModifyCallBack != null) {
					markModifyCallBack.ExecuteCalls(mark);
				}
			}
		}
	}


	/// <summary>
	/// Maps attrName to an AttrType and returns the first Attri of that type in the level's list.
	/// It returns null when the level has no entry or no Attri matches.
	/// </summary>
	private Attri GetAttrByType(MarkPropGrowInfo propInfo, int level, string attrName)
	{
		//1、搜集属性信息
		AttrType attr = CRoleObject.getAttType(attrName);
		if (!propInfo.attrDic.ContainsKey(level))
		{
			return null;
		}
		foreach (Attri a in propInfo.attrDic[level]) {
			if (a.type == attr) {
				return a;
			}
		}
		return null;
	}

	public override void on_view_addObject(string view_id, string obj_index)
	{
		base.on_view_addObject(view_id, obj_index);
		// The object is fetched from view "21" by index, whatever view_id holds.
		IGameObject obj = Instance.Get<Galletro.Client.Logic.Game>().GetCore().GetViewObject("21", obj_index);
		ViewChangeData(view_id, obj);

	}

	public override void on_delete_view(string view_id)
	{
		base.on_delete_view(view_id);
		// Returns all template marks and grow values to their reset state; markDatas and markLevel
		// keep their contents.
		ResetMarkState();
	}

	public override void on_view_property(string view_id, int count)
	{
		base.on_view_property(view_id, count);
	}

	public override void on_view_removeObject(string view_id, string obj_index)
	{
		base.on_view_removeObject(view_id, obj_index);
	}
	
	public override void on_view_object_prop_changed(IGameObject obj, string strName, VarData value)
	{
		ViewChangeData("21", obj);
	}
	
	public override void on_view_object_prop_add(IGameObject obj, string strName, VarData value)
	{
		base.on_view_object_prop_add(obj, strName, value);
	}

	public override void on_view_object_table_add(IGameObject obj, GameTable table)
	{
		base.on_view_object_table_add(obj, table);
	}

	public override void on_view_object_table_clear(IGameObject obj, GameTable table)
	{
		base.on_view_object_table_clear(obj, table);
	}
	
	public override void on_view_object_table_new_row(IGameObject obj, GameTable table, int nRow)
	{
		base.on_view_object_table_new_row(obj, table, nRow);
		// A new row on any object rescans the whole view, not only obj.
		QueryData();
	}

	public override void on_view_object_table_removed(IGameObject obj, string strName)
	{
		base.on_view_object_table_removed(obj, strName);
	}

	public override void on_view_object_table_remove_row(IGameObject obj, GameTable table, int nRow)
	{
		base.on_view_object_table_remove_row(obj, table, nRow);
	}

	public override void on_view_object_table_value_changed(IGameObject obj, GameTable table, int nRow, int nCol)
	{
		base.on_view_object_table_value_changed(obj, table, nRow, nCol);
		ViewChangeData("21", obj);
	}


	/// <summary>
	/// Sums, over owned marks, each attribute value at the mark's level times the rate for its
	/// propName, truncating per attribute. Values 150 and 3 with rates 0.5 and 0.3 give 75 + 0 =
	/// 75.
	/// </summary>
	public int GetMarkTotalPower(){
		int power = 0;
		for (int i = 0; i < CRoleObject.GetMarkList().Count; i++) {
			Mark item = CRoleObject .GetMarkList()[i];
			if (item.isHave) {
				MarkPropGrowInfo info = TemplateManager.GetTemplateData<MarkPropGrowData>().GetMarkPropById(item.id);
				for (int a = 0; a < info.attrDic[item.level].Count; a++) {
					Attri att = info.attrDic[item.level][a];
					power+=(int)(att.value * GetPropRateByName(att.propName));
				}
			}
		}
		return power;	
	}
	/// <summary>
	/// Returns 0 when the table data or a template for name is absent, so such attributes add no
	/// power.
	/// </summary>
	private float GetPropRateByName(string name){
		RoleBattleAbilityData roleData = TemplateManager.GetTemplateData<RoleBattleAbilityData>();
		if(roleData!=null && roleData.HasTemplate(name)){
			return roleData.GetTemplate(name).rate;
		}
		return 0;
	}
	
	public void ResetMarkState() {
		for (int i = 0; i < TemplateManager.GetTemplateData<MarkData>().GetAll().Length; i++) {
			TemplateManager.GetTemplateData<MarkData>().GetAll()[i].Reset();
		}
		TemplateManager.GetTemplateData<MarkPropGrowData>().ResetMarkValue();
	}
}
