/*
 * Root of the friend red points. It has a fixed two-slot tree: the friend tab node in slot 0 and
 * the master/apprentice testing node in slot 1. Its own evaluation always reports false, and any
 * child change forces a refresh. On a panel refresh it passes its ShowRed to the registered
 * callback.
 */
namespace RedPoint
{
    /// <summary>
    /// 好友总红点
    /// </summary>
    public class FriendRedPointTipper : RPTTreeNode
    {
        /// <summary>
        /// 回调 
        /// </summary>
        public System.Action<bool> minePanelAction;
        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.Friends;
            // Exactly two slots, matching the two children added below.
            InitChildList(2);
            FriendTabRedPointTipper friendTabRedPointTipper = new FriendTabRedPointTipper();
            friendTabRedPointTipper.Init(this, 0);
            AddChild(friendTabRedPointTipper, 0);

            MATestingRedPointTipper masterTabRedPointTipper = new MATestingRedPointTipper();
            masterTabRedPointTipper.Init(this, 1);
            AddChild(masterTabRedPointTipper, 1);

            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.FriendRedPointTipper, this);
        }
        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.FriendRedPointTipper);
        }

        protected override void OnEvaluate()
        {
            // The node's own evaluation is always false. Child changes arrive through
            // OnEffectByChild.
            Update(false);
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

        /// <summary>
        /// The callback is called only on a panel refresh, not on every evaluation.
        /// </summary>
        protected override void OnRefreshPanel()
        {
            if (minePanelAction != null)
            {
                minePanelAction.Invoke(ShowRed);
            }
        }
    }
}
