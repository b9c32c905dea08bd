/*
 * Red point for the friend tab. It holds two children: slot 0 for friend requests and slot 1 for
 * received gifts. Any child change forces a refresh. Its own evaluation reports false and then
 * pushes ShowRed to the panel callback if one is set.
 */
namespace RedPoint
{
    /// <summary>
    /// 好友Tab页
    /// </summary>
    public class FriendTabRedPointTipper : RPTTreeNode
    {

        /// <summary>
        /// 回调 
        /// </summary>
        public System.Action<bool> minePanelAction;
        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.Friends;
            // Two slots, matching the request and gift children added below.
            InitChildList(2);
            FriendRequestRedPointTipper friendGiftTipper = new FriendRequestRedPointTipper();
            friendGiftTipper.Init(this, 0);
            AddChild(friendGiftTipper, 0);
            
            FriendGiftPointTipper friendGiftTipperForGet = new FriendGiftPointTipper();
            friendGiftTipperForGet.Init(this, 1);
            AddChild(friendGiftTipperForGet, 1);

            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.FriendTabRedPointTipper, this);
        }
        protected override void OnRelease()
        {
            minePanelAction = null;
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.FriendTabRedPointTipper);
        }
        protected override void OnEvaluate()
        {
            // The node's own evaluation always reports false.
            Update(false);
            // The panel is told on every evaluation, not only on a panel refresh.
            if (minePanelAction != null)
            {
                minePanelAction.Invoke(ShowRed);
            }
        }
        protected override void OnEffectByChild(int childIndex)
        {
            ForceRefresh();
        }
        void RefreshMailData(params object[] args)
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
