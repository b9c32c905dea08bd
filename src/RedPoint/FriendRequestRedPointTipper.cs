/*
 * Red point for pending friend requests. It is on when the role's apply record has any entries,
 * and changes to that record force a refresh. It works as child slot 0 of the friend tab node.
 */
namespace RedPoint
{
    /// <summary>
    /// 上门有人好友请求红点
    /// </summary>
    public class FriendRequestRedPointTipper : RPTTreeNode
    {
        /// <summary>
        /// 回调 
        /// </summary>
        public System.Action<bool> minePanelAction;
        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.Friends;
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.FriendRequestPointTipper, this);
        }
        protected override void OnRelease()
        {
            minePanelAction = null;
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.FriendRequestPointTipper);
        }
        protected override void SetListeners()
        {
            ObjectManager.mRole.applyRecord.RegistCallback(RefreshGiftData);
        }
        protected override void UnsetListeners()
        {
            ObjectManager.mRole.applyRecord.UnRegistCallback(RefreshGiftData);
        }
        protected override void OnEvaluate()
        {
            // With no role, or with the Friends function inactive, nothing is updated and the
            // previous state and panel are left as they were.
            if (ObjectManager.mRole != null && ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Friends))
            {
                // Example: 0 pending requests gives false; 1 or more gives true.
                Update(ObjectManager.mRole.applyRecord.GetAllData().Count != 0);
                if (minePanelAction != null)
                {
                    // The panel gets the same count test directly rather than ShowRed.
                    minePanelAction.Invoke(ObjectManager.mRole.applyRecord.GetAllData().Count != 0);
                }
            }
        }
        protected override void OnEffectByChild(int childIndex)
        {
            ForceRefresh();
        }
        void RefreshGiftData(RecordMode mode, string key, FriendRecordItem data)
        {
            ForceRefresh();
        }
        /// <summary>
        /// 设置 回调
        /// </summary>
        /// <param name="panelAction"></param>
        public void SetPanelAction(System.Action<bool> panelAction)
        {
            minePanelAction = panelAction;
        }
        public void RequestRedPointState()
        {
            ForceRefresh();
        }
    }
}
