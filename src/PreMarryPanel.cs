/*
 * Shows a small pre-marriage prompt with a close button and a go-to-task button. The task button
 * looks in the player main panel's quick tasks for entries whose weight is 7, clicks each one it
 * finds and then hides this panel.
 */
using Galletro.Client;
using Galletro.CommonDefine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Galletro.Framework;
using WRTemplate;
using Galletro.Client.Core.Util;

public class PreMarryPanel : PanelLogic
{
    private Button closeBtn = null;
    //去任务
    private Button goTask = null;

    public PreMarryPanel() : base("PreMarryPanel")
	{
    }

    protected override void OnInit()
    {
        base.OnInit();
        closeBtn = this.FindChild<Button>(gameObject, "BG/Middle/CloseBtn");
        goTask = this.FindChild<Button>(gameObject, "BG/Middle/GoTask");
        this.BindButton(closeBtn, this.HideSelf, UIBase.ButtonAniType.shake, true, 0, 118);
        this.BindButton(goTask, () => {

            PlayerMainPanel playerPanelScript = UIManager.GetPanelScript<PlayerMainPanel>();
            // If the main panel is not found, no task is clicked, but the panel is still hidden.
            if (playerPanelScript != null)
            {
                // Every matching entry is clicked, not just the first one.
                foreach (var taskInfo in playerPanelScript.fastTaskInfos)
                {
                    if (taskInfo.Value.GetWeight() == 7)
                    {//求婚的快捷任务
                        taskInfo.Value.OnClick();
                    }
                }
            }

            UIManager.HidePanel(this, true);
        }
        , UIBase.ButtonAniType.shake, true, 0, 118);
    }
    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);

    }
 
}
