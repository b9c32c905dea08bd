/*
 * Tracks which apprentices can graduate from master/apprentice record changes. It keeps names in
 * two lists: graduateList for those who may graduate now, and graduatedList for those who left
 * that list. A name moves between the lists as records change. When graduateList becomes empty,
 * the point is set to false. The panel callback gets ShowRed and both lists.
 */
using System.Collections.Generic;

namespace RedPoint
{
    /// <summary>
    /// 出师小红点
    /// </summary>
    public class MARedPointTipper : RPTTreeNode
    {
        /// <summary>
        /// Names that may graduate now; a name moves to graduatedList when it stops qualifying or
        /// its record is removed.
        /// </summary>
        public List<string> graduateList;                       //- 可出师的师傅名字
        public List<string> graduatedList;                      //- 已经出师的师傅名字

        /// <summary>
        /// 回调 
        /// </summary>
        public System.Action<bool, List<string>, List<string>> minePanelAction;   //- 提供给UI显示全部红点状态
        
        protected override void OnInit()
        {
            graduateList = new List<string>();
            graduatedList = new List<string>();
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.MARedPointTipper, this);
        }
        protected override void SetListeners()
        {
            ObjectManager.mRole.masterApprenticeReccord.RegistCallback(OnMARecordChange);
        }
        protected override void UnsetListeners()
        {
            ObjectManager.mRole.masterApprenticeReccord.UnRegistCallback(OnMARecordChange);
        }
        protected override void OnEvaluate()
        {
            // Evaluation always reports true; false comes only from the emptying branches below or
            // from GetRedPointsState.
            Update(true);
        }
        protected override void OnRelease()
        {
            graduatedList.Clear();
            graduateList.Clear();
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.MARedPointTipper);
        }

        protected override void OnRefreshPanel()
        {
            if (minePanelAction != null)
            {
                minePanelAction.Invoke(ShowRed, graduateList, graduatedList);
            }
        }

        /// <summary>
        /// 设置 回调
        /// </summary>
        /// <param name="panelAction"></param>
        public void SetPanelAction(System.Action<bool, List<string>, List<string>> panelAction)
        {
            minePanelAction = panelAction;
        }

        /// <summary>
        /// Sets the state from the list: true when graduateList has at least one name, otherwise
        /// false.
        /// </summary>
        public void GetRedPointsState()
        {
            if (graduateList.Count > 0) { Update(true); }
            else { Update(false); }
        }

        void OnMARecordChange(RecordMode mode, string key, MAMemberInfoItem item)
        {
            switch (mode)
            {
                case RecordMode.ADD:
                case RecordMode.UPDATE:
                    string masterName = string.Empty;
                    // The role's own master name is read so that the master's record is skipped.
                    ObjectManager.mRole.mDataObject.QueryPropWideStr("MasterName", ref masterName);
                    if (item.name != masterName)
                    {
                        // A member qualifies when the level check returns MAY_GRADUATION and
                        // relationShip is not 2.
                        if (ObjectManager.mRole.GetMasterPupilRela(item.lv, 1) == MasterApprenticeCondition.MAY_GRADUATION && item.relationShip != 2)
                        {
                            ForceRefresh();
                            // The Contains check keeps each name in graduateList at most once.
                            if (!graduateList.Contains(item.name))
                            {
                                graduateList.Add(item.name);
                                if (graduatedList.Contains(item.name))
                                {
                                    graduatedList.Remove(item.name);
                                }
                            }
                        }
                        else
                        {
                            // Only names that were qualifying are moved. A name never in
                            // graduateList is not added to graduatedList.
                            if (graduateList.Contains(item.name))
                            {
                                graduateList.Remove(item.name);
                                graduatedList.Add(item.name);
                                if (graduateList.Count == 0)
                                {
                                    Update(false);
                                }
                            }
                        }
                    }
                    break;
                // Removing a record moves a qualifying name across. The empty check runs either
                // way, so any removal while graduateList is empty sets false.
                case RecordMode.REMOVE:
                    if (graduateList.Contains(item.name))
                    {
                        graduateList.Remove(item.name);
                        graduatedList.Add(item.name);
                    }
                    if (graduateList.Count == 0)
                    {
                        Update(false);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
