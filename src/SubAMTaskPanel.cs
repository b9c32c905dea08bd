/*
 * Lists every mentorship task template as a row in a scroll view. Each row is cloned from a
 * template object, given a SubAMTaskItem and opened with its template. Rows are built on the first
 * open only and closed, not destroyed, when the panel closes. The close button and the background
 * both hide the panel. The help button shows a tip through FriendPanel when it is present.
 */
using Galletro.Client.Core.Util;
using com.game.data;
using com.game.Public.Message;
using com.u3d.bases.display;
using com.u3d.bases.loader;
using com.u3d.bases.pool;
using Foundation.Tasks;
using System;
using LuaInterface;
using Pathfinding;
using UnityEngine;
using UnityEngine.UI;

public class SubAMTaskPanel : SubPanelLogic
{
    private Transform amTaskItemParent;
    private GameObject amTaskItem;

    protected override void OnInit()
    {
        base.OnInit();
        this.amTaskItemParent = base.gameObject.FindChild<Transform>("Root/All/ApprenticeScroll/Viewport/Content");
        this.amTaskItem = base.gameObject.FindChild("Root/All/ApprenticeScroll/Viewport/AMTaskItem");
        BindButton(base.gameObject.FindChild<Button>("Root/All/CloseBtn"), new UnityEngine.Events.UnityAction(this.Hide), UIBase.ButtonAniType.shake, true, 0f, 118);
        BindButton(base.gameObject.FindChild<Button>("Root/All/BtnHelp"), delegate
        {
            FriendPanel panelScript = UIManager.GetPanelScript<FriendPanel>();
            if (panelScript != null)
            {
                panelScript.ShowTips(TextManager.GetUIString("Friendpanel_AMTaskTips"), new object[]
                {
    
                });
            }
        }, UIBase.ButtonAniType.shake, true, 0f, 118);
        BindButton(base.gameObject.FindChild<Button>("BG"), new UnityEngine.Events.UnityAction(this.Hide), UIBase.ButtonAniType.shake, true, 0f, 118);
    }

    /// <summary>
    /// Builds rows only when the panel was not already open, so repeated opens do not duplicate
    /// them.
    /// </summary>
    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        if (!base.isOpened)
        {
            this.GenerateAMTastItems();
        }
    }

    /// <summary>
    /// Closes each row's component so its bag listener and pooled icons are released. The row
    /// objects stay under the content.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();
        if (this.amTaskItemParent != null && this.amTaskItemParent.childCount > 0)
        {
            for (int i = 0; i < this.amTaskItemParent.childCount; i++)
            {
                this.amTaskItemParent.GetChild(i).GetComponent<SubAMTaskItem>().Close();
            }
        }
    }

    /// <summary>
    /// A null template array builds nothing. For each row, Init runs before Open because OnInit
    /// finds the controls that RefreshUI fills. The back reference is set before Open so the row's
    /// confirm handler can hide this panel.
    /// </summary>
    private void GenerateAMTastItems()
    {
        MasterarptcTaskTpl[] taskTpls = TemplateManager.GetTemplateData<MasterarptcTaskData>().data;
        if (taskTpls != null)
        {
            GameObject itemObj = null;
            for (int i = 0; i < taskTpls.Length; i++)
            {
                itemObj = UnityEngine.Object.Instantiate<GameObject>(this.amTaskItem);
                itemObj.transform.AttachTo(this.amTaskItemParent, true);
                SubAMTaskItem subAMTaskItem = itemObj.AddComponent<SubAMTaskItem>();
                subAMTaskItem.Init();
                subAMTaskItem.subAMTaskPanel = this;
                subAMTaskItem.Open(new object[]
                {
                    taskTpls[i]
                });
            }
        }
    }
}
