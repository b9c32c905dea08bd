/*
 * Provides a pooled, toggleable row for one guild member in a call-member list. OnOpen expects the
 * member info and the owning SubCallMemberPanel; with any other argument count it logs and returns
 * the object to the pool. Each toggle shows or hides the Selected marker and adds the member to,
 * or removes it from, the owning panel's list. That keeps the panel's list in step with the
 * markers. OnClose drops both references.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;

public class CallMemberItem : SubPanelLogic
{
    Text textName;
    GameObject selected;
    GuildCallMemberInfo data;
    SubCallMemberPanel subCallMemberPanel;

    protected override void OnInit()
    {
        base.OnInit();
        textName = gameObject.FindChild<Text>("NameText");
        selected = gameObject.FindChild("Selected");

        BindButton(gameObject.GetComponent<Button>(), OnClickSelectBtn, UIBase.ButtonAniType.shake);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        
        if(args.Length == 2)
        {
            // The owner is stored before the data is refreshed, because SetSelected calls into it.
            subCallMemberPanel = args[1] as SubCallMemberPanel;
            Refresh(args[0]);
        }
        else
        {
            LogSystem.Log("CallMemberItem Open Args Is Less");
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GCFCallMemberItem, gameObject);
            return;
        }
    }

    protected override void OnRefresh(params object[] args)
    {
        base.OnRefresh(args);
        if(args.Length == 1)
        {
            data = args[0] as GuildCallMemberInfo;
            UpdateInfo();
        }
        else
        {
            LogSystem.Log("CallMemberItem Open Args Is Less");
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
        data = null;
        subCallMemberPanel = null;
    }

    private void UpdateInfo()
    {
        BindText(textName, data.Name);
    }

    private void OnClickSelectBtn()
    {
        SetSelected(!selected.activeSelf);
    }

    /// <summary>
    /// Public so the owning panel can set the state directly. Each call reports to the panel, so
    /// setting the same state twice repeats the add or remove call.
    /// </summary>
    public void SetSelected(bool b)
    {
        selected.SetActive(b);
        if(selected.activeSelf)
        {
            subCallMemberPanel.AddToListCallMemeberItems(data);
        }
        else
        {
            subCallMemberPanel.DelFromListCallMemeberItems(data);
        }
    }
}
