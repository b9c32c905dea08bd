/*
 * Red point on the friend button for received gifts, used as child slot 1 of the friend tab node.
 * Any change to the received-gift history sets it to true while the role is ready. It is cleared
 * only through SetFalse or HideRedPoint. Its evaluation sets no state and just pushes the current
 * ShowRed to the panel callback, if one is set.
 */
using System;

namespace RedPoint
{
    /// <summary>
    /// 私聊的时候外面好友按钮的小红点
    /// </summary>
    public class FriendGiftPointTipper : RPTTreeNode
    {

        /// <summary>
        /// 回调 
        /// </summary>
        public System.Action<bool> minePanelAction;
        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.Friends;
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.FriendGiftRedPointTipper, this);
        }


        protected override void OnRelease()
        {
            minePanelAction = null;
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.FriendGiftRedPointTipper);
        }
        protected override void SetListeners()
        {
            ObjectManager.mRole.receiveGiftHistory.OnRecordChange.AppendCalls(RefreshGiftData);
        }
        protected override void UnsetListeners()
        {
            ObjectManager.mRole.receiveGiftHistory.OnRecordChange.RemoveCalls(RefreshGiftData);
        }
        protected override void OnEvaluate()
        {
            // No Update happens here, so ForceRefresh passes only report the state set elsewhere.
            if (minePanelAction != null)
            {
                minePanelAction.Invoke(ShowRed);
            }
        }

        public void SetFalse()
        {
            Update(false);
        }

        /// <summary>
        /// Unlike SetFalse, this also tells the panel straight away.
        /// </summary>
        public void HideRedPoint()
        {
            Update(false);
            if (minePanelAction != null)
            {
                minePanelAction.Invoke(ShowRed);
            }
        }

        void RefreshGiftData(params object[] args)
        {
            // Changes that arrive before the role is ready do not set the point, though the
            // refresh still runs.
            if (ObjectManager.mRole.IsRoleReady)
            {
                Update(true);
            }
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
    }
}
