/*
 * Wish badge, on while the role still has wishes left. SetListeners hooks RefreshState to the
 * wish-info and wish callbacks and then requests wish info. RefreshState writes ShowRed directly,
 * and OnRefreshPanel passes it to the callback set through SetAction until RemoveAction clears it.
 */
using UnityEngine;
using RedPoint;
using Assets.Script.Common;

public class WishRedPointTipper : RPTTreeNode
{
    System.Action<bool> stateAction;

    protected override void OnInit()
    {
        Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.WishRedPointTipper, this);
    }

    protected override void SetListeners()
    {
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.getWishInfoCallback.AppendCalls(RefreshState);
            ObjectManager.mRole.wishCallback.AppendCalls(RefreshState);
            // The request is sent after both callbacks are attached.
            MessageHandler.GetWishInfo();
        }
    }
    protected override void UnsetListeners()
    {
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.getWishInfoCallback.RemoveCalls(RefreshState);
            ObjectManager.mRole.wishCallback.RemoveCalls(RefreshState);
        }
    }

    protected override void OnRelease()
    {
        Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.WishRedPointTipper);
    }

    protected override void OnRefreshPanel()
    {
        if (stateAction != null)
        {
            stateAction(ShowRed);
        }
    }

    public void RefreshState(params object[] args)
    {
        // Sets ShowRed directly instead of calling Update. For example, 1 remaining wish shows the
        // badge and 0 hides it.
        ShowRed = ObjectManager.mRole.wishLastNum > 0;
    }

    public void SetAction(System.Action<bool> action)
    {
        stateAction = action;
    }
    public void RemoveAction()
    {
        stateAction = null;
    }
}
