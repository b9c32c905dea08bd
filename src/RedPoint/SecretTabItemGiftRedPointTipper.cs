/*
 * One secret realm tab, lit when its record has a maxScore of exactly 3 and IsFirstPass is false.
 * The record starts as an ID-only placeholder from SetInfo. It is replaced whenever the record
 * data reports an insert or update for the same ID. Release drops the record, after which id
 * returns an empty string.
 */
using UnityEngine;

namespace RedPoint
{
    /// <summary>
    /// 秘境head 标签红点
    /// </summary>
    // 一个周本，多一个 红点显示 
    public class SecretTabItemGiftRedPointTipper : RPTTreeNode
    {

		private  CloneSceneRecordItem item ;

		/// <summary>
		/// Empty string when no record is held, for example after OnRelease.
		/// </summary>
		public string id { get { if (item != null) {
				return item.id; 
			} else
				return string.Empty;
		}}

        #region RPTTreeNode

        protected override void OnInit()
        {
			if (ObjectManager.mRole == null)
				return;
            
			funcType = CRoleObject.FuncType.Secret;
        }

		protected override void SetListeners ()
        {
            // Every tab hears every record change, and OnRecordValueChange keeps only its own.
            ObjectManager.mRole.cloneSceneRecordData.RegistCallback(OnRecordValueChange);
        }

        protected override void UnsetListeners()
        {
			ObjectManager.mRole.cloneSceneRecordData.UnRegistCallback(OnRecordValueChange);
        }

        protected override void OnEvaluate()
        {
              // A placeholder from SetInfo never lights the point unless its maxScore is 3.
              if ( item != null &&  item.maxScore == 3 && !item .IsFirstPass )    
                    this.Update(true);
            else
                this.Update(false);
        }

        protected override void OnRelease()
        {
            // 释放引用
			item = null ;
        }

        #endregion
        /// <summary>
        /// 设置 秘境 各个item 的记录信息
        /// </summary>
        /// <param name="paramItem">秘境数据 item .</param>
        public void SetSecretTabItemInfo( CloneSceneRecordItem paramItem)
        {
            // Cleared first so the old state does not linger until the refresh completes.
            this.ShowRed = false;
            item = paramItem;
			ForceRefresh ();
        }

		#region 秘境记录数据监听事件

        public void OnRecordValueChange(RecordMode mode, string key, CloneSceneRecordItem item)
        {
            // 数据更新
			if (mode == RecordMode.INSERT || mode == RecordMode.UPDATE)
            {
				// Matches on realm ID, so other realms' changes leave this tab untouched. Modes
				// other than insert and update are ignored.
				if (this.item .id == item.id ) {
					this.item = item ;
					ForceRefresh ();
				}
				else
					return;

            }
        }
		#endregion

		public void SetInfo (string itemID )
		{
			// A fresh record holding only the ID, used until real data arrives.
			item = new CloneSceneRecordItem () ;
			item.id =itemID ;
		}

    }
}
