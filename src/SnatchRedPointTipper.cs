/*
 * Builds one SnatchItemRedPointTipper per snatch treasure template; each child gets its template
 * before Init and is evaluated right after it is added. The node registers with
 * RedPointTiperManager under SnatchRedPointTipper. A child change forces a refresh of this node,
 * and the panel refresh pushes the children's flags, in template order, to every callback in
 * minePanelAction. GetRedPointsState runs the base action and then has each item child re-arm its
 * free-time timer.
 */
using System;
using System.Collections.Generic;
using RedPoint;
public class SnatchRedPointTipper : RPTTreeNode
{
    public List<Action<List<bool>>> minePanelAction = new List<Action<List<bool>>>();

    protected override void OnInit()
    {
        var templates = TemplateManager.GetTemplateData<SnatchTresureData>().GetAll();
        int count = templates.Length;
        // With no templates the node neither registers with the manager nor creates any children.
        if (count == 0)
            return;

        Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.SnatchRedPointTipper, this, 0);
        InitChildList(count);
        for (int i = 0; i < count; ++i)
        {
            RedPoint.SnatchItemRedPointTipper tipper = new RedPoint.SnatchItemRedPointTipper();
            // SetTarget comes before Init because the item's evaluation and timer code both read
            // its template.
            tipper.SetTarget(templates[i]);
            tipper.Init(this, i);

            this.AddChild(tipper, i);
            tipper.Evaluate();
        }
    }

    protected override void OnEvaluate()
    {
        // Passes false as this node's own value; the item states are collected through
        // GetStateArray.
        Update(false);
    }

    protected override void OnRelease()
    {
        minePanelAction.Clear();

        Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.SnatchRedPointTipper, 0);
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

    /// <summary>
    /// 设置更新面板的回调
    /// </summary>
    /// <param name="action"></param>
    public void SetPanelAction(Action<List<bool>> action)
    {
        // A delegate already in the list stays where it is, so each callback is held at most once;
        // RemovePanelAction removes the first equal entry.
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
        List<bool> result = new List<bool>();
        for (int i = 0; i < GetChildCount(); ++i)
        {
            RedPoint.RPTTreeNode child = GetChild<RedPoint.RPTTreeNode>(i);
            if (child != null)
            {
                result.Add(child.ShowRed);
            }
            else
            {
                result.Add(false);
            }
        }

        return result;
    }

    public void GetRedPointsState()
    {
        base.Action();
        for (int i = 0; i < GetChildCount(); ++i)
        {
            // GetChild is asked for the item type, and a null result is skipped.
            var child = GetChild<RedPoint.SnatchItemRedPointTipper>(i);
            if (child != null)
                child.SetRefreshTime();
        }
    }
}
