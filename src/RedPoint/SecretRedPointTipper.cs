/*
 * Builds one tab child per secret realm template row, and gives each child that realm's ID. After
 * registering, it pushes existing clone scene records into matching children. This makes the tab
 * points correct before any record callback fires. A panel receives the IDs of lit tabs through
 * the callback run by OnRefreshPanel, or by calling GetStateArray.
 */
using UnityEngine;
using System.Collections.Generic;
using System ;

namespace RedPoint
{
	/// <summary>
	/// 秘境红点。
	/// </summary>
	public class SecretRedPointTipper : RPTTreeNode
	{

		public  Action<List<string>> minePanelAction; // Role面板委托 
        

		#region RPTTreeNode

		protected override void OnInit()
		{
			funcType = CRoleObject.FuncType.Secret;

			SecretItemTpl[] tempDatas = TemplateManager.GetTemplateData<SecretItemData> ().data;
			InitChildList (tempDatas.Length ); // SecretItemTpl.Length
			for (int index = 0; index <  tempDatas .Length ; index++) {
				SecretTabItemGiftRedPointTipper secretTabItemRedPointTipper =
					new SecretTabItemGiftRedPointTipper ();
				secretTabItemRedPointTipper.Init (this, index, -1);
				// SetInfo gives the child an ID-only record. Its id property and
				// OnRecordValueChange both match on that ID.
				secretTabItemRedPointTipper.SetInfo (tempDatas [index].ID ); //  秘境ID
				this.AddChild (secretTabItemRedPointTipper, index);
			}
			Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.SecretRedPointTipper, this);

			// 手动初始化数据，解决先进入宠物任务的情况下，点开秘境界面会出现小红点
			Dictionary<string , CloneSceneRecordItem> data =  ObjectManager.mRole.cloneSceneRecordData.GetAllData();
			// With no record data, the children keep their ID-only records.
			if(data == null ) return;
			for (int index = 0; index < GetChildCount ();index ++ )
			{
				SecretTabItemGiftRedPointTipper child = this.GetChild<SecretTabItemGiftRedPointTipper>(index);
				// Only realms that already have a record are updated. The UPDATE mode makes the
				// child replace its record and refresh.
				if(data.ContainsKey(child.id) )
				  child.OnRecordValueChange(RecordMode.UPDATE,child.id ,data[child.id ]);
			}
           
		}

        
		protected override void OnEvaluate()
		{
			this.Update(false);
		}




		// 刷新 Role 面板的 mine panel
		protected override void OnRefreshPanel()
		{
			if (this.minePanelAction != null )
			{
				this.minePanelAction(this.GetStateArray());
			}
		}

		protected override void OnEffectByChild(int childIndex)
		{
			ForceRefresh();
		}
		protected override void OnRelease()
		{
			// Dropping the callback stops later refreshes from reaching a closed panel.
			this.minePanelAction = null;
			Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.SecretRedPointTipper);
		}


		#endregion



		// 设置面板回调函数
		public void SetPanelAction(Action<List<string>>  action)
		{
			this.minePanelAction = action;
		}
		// 获取秘境状态数组
		public List<string> GetStateArray()
		{
			// IDs come out in child order, which is the template row order.
			List<string> keys = new List<string>();

			for (int i = 0; i < this.GetChildCount(); i++)
			{
				SecretTabItemGiftRedPointTipper child = this.GetChild<SecretTabItemGiftRedPointTipper>(i);
				if (child != null && child.ShowRed)
				{
					 
					keys.Add(child.id);
					 
				}
			}
			return keys;
		}
		
		public void GetRedPointsState ()
		{
			this.Action () ;
		}
		


	}
}
