/*
 * Builds one child node per entry in PlayerInfoData.cardList and hands each child that entry's
 * icon string, from which the child picks its card kind. It then registers itself with
 * RedPointTiperManager under the CardRedPointTipper kind. Any child change forces a refresh of
 * this node. The panel-refresh step pushes the children's ShowRed flags, in child order, to every
 * callback held in minePanelAction. Callbacks are added through SetPanelAction, removed through
 * RemovePanelAction, and all cleared on release.
 */
using System;
using System.Collections.Generic;

public class CardRedPointTipper : RedPoint.RPTTreeNode
{
    public List<Action<List<bool>>> minePanelAction = new List<Action<List<bool>>>();

    protected override void OnInit()
    {
        int count = PlayerInfoData.cardList.Count;
        // With an empty card list the method returns before creating any child or registering with
        // the manager.
        if (count == 0) return;

        InitChildList(count);
        for (int i = 0; i < count; ++i)
        {
            RedPoint.CardItemRedPointTipper tipper = new RedPoint.CardItemRedPointTipper();
            tipper.SetCardItemInfo(PlayerInfoData.cardList[i].icon);
            // SetCardItemInfo is called before Init so that the child's card type is already set,
            // because that type decides which role property its SetListeners binds.
            tipper.Init(this, i);
            this.AddChild(tipper, i);
        }

        Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.CardRedPointTipper, this, 0);
    }

    protected override void OnEvaluate()
    {
        // Passes false as this node's own value; the per-card states are read from the children
        // through GetStateArray.
        Update(false);
    }

    protected override void OnRelease()
    {
        minePanelAction.Clear();

        Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.CardRedPointTipper, 0);
    }

    protected override void OnEffectByChild(int childIndex)
    {
        ForceRefresh();
    }

    protected override void OnRefreshPanel()
    {
        for (int i = 0; i < minePanelAction.Count; ++i)
        {
            minePanelAction[i](GetStateArray());
        }
    }

    public void SetPanelAction(Action<List<bool>> action)
    {
        // An action already in the list is left where it is, so registering the same delegate
        // twice still invokes it only once per refresh.
        bool notAdded = true;
        for (int i = 0; i < minePanelAction.Count; ++i)
        {
            if (minePanelAction[i] == action)
            {
                minePanelAction[i] = action;
                notAdded = false;
                break;
            }
        }

        if (notAdded)
        {
            minePanelAction.Add(action);
        }
    }

    public void RemovePanelAction(Action<List<bool>> action)
    {
        for (int i = 0; i < minePanelAction.Count; ++i)
        {
            if (minePanelAction[i] == action)
            {
                minePanelAction.RemoveAt(i);
                break;
            }
        }
    }

    public List<bool> GetStateArray()
    {
        List<bool> boolean = new List<bool>();
        for (int i = 0; i < GetChildCount(); ++i)
        {
            RedPoint.RPTTreeNode child = GetChild<RedPoint.RPTTreeNode>(i);
            if (child != null)
            {
                boolean.Add(child.ShowRed);
            }
            else
            {
                boolean.Add(false);
            }
        }

        return boolean;
    }

    public void GetRedPointsState()
    {
        base.Action();
    }
}
