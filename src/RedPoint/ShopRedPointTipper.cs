/*
 * Builds the shop red points. ShopRedPointTipper creates seven ChildShopRedPointTipper nodes for
 * shop types 1–7. Each child registers with the manager under its shop type as a key. A child
 * re-evaluates when the shop goods refresh event names its type, and it reports true whenever it
 * is evaluated. On OnAction the parent passes the children's states, in index order, to a panel
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace RedPoint
{
	public class ChildShopRedPointTipper : RPTTreeNode
	{
		/// <summary>
		/// Must be set through SetTarget before Init, because OnInit uses it as the registration
		/// key.
		/// </summary>
		private MessageDefine.ShopType target;
		#region RPTTreeNode
		
		protected override void OnInit()
		{
			base.OnInit ();

			// A target of zero or less registers under key 0.
			Instance.Get<RedPointTiperManager>().RegistRedPointTipper (RedPointTiperManager.RedPointTippperKind.ChildShopRedPointTipper, this, (int)(target > 0 ? target : 0));
		}
		
		protected override void OnRelease()
		{
			base.OnRelease();

			Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.ChildShopRedPointTipper, (int)target);
		}

		protected override void SetListeners()
		{
			base.SetListeners ();
			
			ObjectManager.mRole.ShopGoodsRefresh.AppendCalls(OnChildShopRefresh);
		}
		
		protected override void UnsetListeners()
		{
			base.UnsetListeners();
			
			ObjectManager.mRole.ShopGoodsRefresh.RemoveCalls(OnChildShopRefresh);
		}
		
		protected override void OnEvaluate()
		{
			base.OnEvaluate();
			
            this.Update(true);
		}
		#endregion

		private void OnChildShopRefresh (params object[] args)
		{
			if (args == null)
				return;
            
			// args[0] must be a boxed int. It is unboxed first and then converted to the shop
			// type.
			MessageDefine.ShopType t = (MessageDefine.ShopType)(int)args [0];

			if (target != t)
				return;
            
			ForceRefresh ();
		}
		public void SetTarget (MessageDefine.ShopType target)
		{
			this.target = target;
		}
	}

	/// <summary>
	/// 商店红点。
	/// </summary>
	public class ShopRedPointTipper : RPTTreeNode
	{
		private Action<List<bool>> panelAction;
		#region RPTTreeNode

		protected override void OnInit()
		{
			int _childShopCount = 7;

			// The list is sized before base.OnInit runs and before any child is added.
			InitChildList(_childShopCount);

			base.OnInit();


			for (int index = 0; index < _childShopCount; index++) {
				ChildShopRedPointTipper childshop = new ChildShopRedPointTipper ();
				// Shop types start at 1, so slot 0 gets type 1 and slot 6 gets type 7.
				childshop.SetTarget (((MessageDefine.ShopType)(index+1)));
				childshop.Init (this, index);
				AddChild (childshop, index);
			}
            
			Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.ShopRedPointTipper, this);
		}
		
		protected override void OnRelease()
		{
			base.OnRelease();
			
			Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.ShopRedPointTipper);
		}
		
		protected override void OnEvaluate()
		{
			base.OnEvaluate();
			
			this.Update(false);
		}

		protected override void OnEffectByChild(int childIndex)
		{
			this.ForceRefresh();
		}
		
		protected override void OnAction()
		{
			base.OnAction();
			

			if (panelAction != null) {
				// The panel gets the states only when one is set through SetPanelAction.
				panelAction (GetStateArray ());
			}
		}

		/// <summary>
		/// 获取子功能状态数组
		/// </summary>
		/// <returns>The state array.</returns>
		private List<bool> GetStateArray ()
		{
			List<bool> states = new List<bool> ();

			for (int i = 0; i < GetChildCount (); i++) {

				RPTTreeNode child = this.GetChild< RPTTreeNode> (i);

				// Children of other types are skipped, so the list can be shorter than the child
				// count.
				if (!(child is ChildShopRedPointTipper))
					continue;
				
				states.Add (child.ShowRed);
			}

			return states;
		}

		#endregion
		/// <summary>
		/// 设置 处理子功能红点回调函数
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void SetPanelAction (Action<List<bool>> callback)
		{
			panelAction = callback;
		}

	}
}
