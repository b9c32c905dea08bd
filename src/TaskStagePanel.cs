/*
 * Shows a sliding dialog for one task stage, or an escort prompt, driven by showParams. Slot [0]
 * is the escort flag; for escort, [1] is passed on to EscortPanel. Otherwise [1] is the task id,
 * [2] the stage as an int, and an optional [3] the id of an NPC to face. The panel slides in,
 * fills title, description and pooled reward icons, and shows the accept or complete button for
 * the stage. Those buttons send the task message and slide the panel out, and the slide-out hides
 * it. Closing recycles the icons and, after an escort prompt, restores the main panel's CallEscort
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class TaskStagePanel : PanelLogic
{
    Button acceptBtn;
    Button completeBtn;
    Button escortBtn;
    Button amCloseBtn;
    Text taskTitle;
    Text taskDesc;
    Transform awards;
    /// <summary>
    /// Set in OnOpen and read by FitPanel and OnClose.
    /// </summary>
    bool isEscort;
    List<GameObject> awardList = new List<GameObject>();
    RectTransform bgAni;
    /// <summary>
    /// Holds the last NPC matched by RotateNPC.
    /// </summary>
    CNpcObject npcobj;
    #region Init

    public TaskStagePanel() : base("TaskStagePanel")
    {
    }

    protected override void OnInit()
    {
        acceptBtn = Extensions.FindChild<Button>(gameObject, "AcceptBtn", null);
        taskTitle = Extensions.FindChild<Text>(gameObject, "TaskTitle", null);
        taskDesc = Extensions.FindChild<Text>(gameObject, "DescText", null);
        completeBtn = Extensions.FindChild<Button>(gameObject, "CompleteBtn", null);
        escortBtn = Extensions.FindChild<Button>(gameObject, "EscortBtn", null);
        awards = Extensions.FindChild<Transform>(gameObject, "Awards", null);
        bgAni = Extensions.FindChild<RectTransform>(gameObject, "BG", null);
        amCloseBtn = Extensions.FindChild<Button>(gameObject, "AMCloseBtn", null);
    }
    
    /// <summary>
    /// Waits a frame so the LayOut rect has its laid-out height, then gives Top the remaining
    /// space. With LayOut 500, Mid 200 and Bottom 100, Top is 200, or 400 for escort, where Mid is
    /// hidden.
    /// </summary>
    IEnumerator FitPanel()
    {
        yield return 0;
        float allHeight = Extensions.FindChild<RectTransform>(gameObject, "LayOut", null).rect.height;
        float mid = Extensions.FindChild<LayoutElement>(gameObject, "Mid", null).minHeight;
        float bottom = Extensions.FindChild<LayoutElement>(gameObject, "Bottom", null).minHeight;
        // isEscort is assigned after StartCoroutine in OnOpen, but it is read only after the
        // yield, so the current open's value applies.
        float top = isEscort ? allHeight - bottom : allHeight - mid - bottom;
        Extensions.FindChild<LayoutElement>(gameObject, "Top", null).minHeight = top;
    }

    #endregion

    #region The button of the corresponding event
    protected override void OnOpen(params object[] showParams)
    {
        StartCoroutine(FitPanel());
        // Slides the background in and keeps every button disabled until the 0.4 s tween ends.
        PlyayerAni(true);
        isEscort = (bool) showParams[0];
        if (isEscort)
        {
            PlayerMainPanel mainpanel = ObjectManager.mRole.mPlayerMainPanel;
            if (mainpanel != null)
            {
                // Hides CallEscort while the prompt is open; OnClose turns it back on.
                mainpanel.UpdateNpcBtnsTemp("CallEscort",false);
            }
            Extensions.FindChild(gameObject, "Mid", null).SetActive(false);
            completeBtn.gameObject.SetActive(false);
            acceptBtn.gameObject.SetActive(false);
            escortBtn.gameObject.SetActive(true);
            BindButton(escortBtn, () =>
            {
                HideSelf();
                // The panel hides first, then EscortPanel opens with showParams[1].
                UIManager.CreatePanel<EscortPanel>(true, showParams[1]);
            }, ButtonAniType.shake);
            taskTitle.text = TextManager.GetString("TaskStagePanel_EscortTitle");
            taskDesc.text = TextManager.GetString("TaskStagePanel_EscortDesc");
            
        }
        else
        {
            
            Extensions.FindChild(gameObject, "Mid", null).SetActive(true);
            escortBtn.gameObject.SetActive(false);
            int taskId = (int) showParams[1];
            Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskId);
            taskTitle.text = TaskManager.GetString(task.Title);
            taskDesc.text = task.GetDesc();
            // The stage arrives boxed as an int and is unboxed before the enum cast.
            TaskStages stage = (TaskStages) (int) showParams[2];
            if (showParams.Length >= 4)
            {
                RotateNPC((string)showParams[3]);
            }
            Award award = null;
            List<PackDataViewBaseItem> showItems = null;
            // Type 9 rewards come from the role's current escort award, with every non-Capital
            // item's ratio reset to 1.
            if (task.Type == 9)
            {
                showItems = ObjectManager.mRole.GetCurrentEscortAward();
                //兼容客户端AwardManager.ConvertToList方法的比率算法
                for (var i = 0; i < showItems.Count; i++)
                {
                    if (showItems[i].itemInfo.itemType != ItemInfoType.Capital)
                    {
                        showItems[i].ratio = 1;
                    }
                }
            }
            else if (task.Type == 6)
            {
                //船运的奖励走Task表的Award,有有冲存活动不用客户端算奖励,清除比率
                if (!string.IsNullOrEmpty(task.AwardID))
                {
                    award = TemplateManager.GetTemplateData<AwardData>().GetTemplate(task.AwardID);
                    if (award != null)
                    {
                        // Only with a nonzero activtiyTime and activityNum 2 is the list built
                        // with the ActivityRadio config value, and non-Capital ratios are then
                        // reset to 1; otherwise the default conversion is used.
                        if (ObjectManager.mRole.activtiyTime != 0 && ObjectManager.mRole.activityNum == 2)
                        {
                            showItems = AwardManager.ConvertToList(award, true,
                                GameConfigManager.GetFloatVal("ActivityRadio"));
                            for (var i = 0; i < showItems.Count; i++)
                            {
                                if (showItems[i].itemInfo.itemType != ItemInfoType.Capital)
                                {
                                    showItems[i].ratio = 1;
                                }
                            }
                        }
                        else
                        {
                            showItems = AwardManager.ConvertToList(award);
                        }
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(task.AwardID))
                {
                    award = TemplateManager.GetTemplateData<AwardData>().GetTemplate(task.AwardID);
                    if (award != null)
                    {
                        showItems = AwardManager.ConvertToList(award);
                    }
                }
            }

            if (showItems != null && showItems.Count != 0)
            {
                foreach (var backBaseItem in showItems)
                {
                    //刷新边境防线比率
                    if (task.Type == 4)
                    {
                        // For Type 4, this overrides whatever ratio the conversion produced.
                        if (ObjectManager.mRole.isInBorderActivityTime)
                        {
                            backBaseItem.ratio = 2f; //边疆防线双倍经验奖励
                        }
                        else
                        {
                            backBaseItem.ratio = 1;
                        }
                    }

                    var item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                    NormalItem.NormalItemParam param = new NormalItem.NormalItemParam()
                    {
                        itemInfo = backBaseItem.itemInfo,
                        num = backBaseItem.StackNumber,
                        ratio = backBaseItem.ratio,
                        showTip = true,
                    };
                    item.Open(param);
                    item.transform.AttachTo(awards);
                    awardList.Add(item.gameObject);
                }
            }

            // Complete appears only at TASK_STAGE_SUBMIT and accept only at TASK_STAGE_LOCK; in
            // any other stage both stay hidden.
            completeBtn.gameObject.SetActive(stage == TaskStages.TASK_STAGE_SUBMIT);
            acceptBtn.gameObject.SetActive(stage == TaskStages.TASK_STAGE_LOCK);
            BindButton(completeBtn, () =>
            {
                // The message is sent first, then the panel slides out and hides.
                MessageHandler.OnLogicSubmitTask(taskId);
                PlyayerAni(false);
            }, ButtonAniType.shake);

            BindButton(acceptBtn, () =>
            {
                MessageHandler.OnLogicActiveTask(taskId);
                PlyayerAni(false);
            }, ButtonAniType.shake);
        }

        BindButton(amCloseBtn, () =>
        {
            PlyayerAni(false);
        }, ButtonAniType.shake);
    }

    /// <summary>
    /// Disables all four buttons and tweens the background's anchored x over 0.4 s, to its rect
    /// width when opening or to 0 when closing, e.g. 400 wide goes to 400. When the tween finishes
    /// the buttons are re-enabled, and a closing slide hides the panel.
    /// </summary>
    public void PlyayerAni(bool isOpen)
    {
        amCloseBtn.interactable = false;
        acceptBtn.interactable = false;
        completeBtn.interactable = false;
        escortBtn.interactable = false;
        RectTransform trans = bgAni.transform as RectTransform;
        trans.DOAnchorPosX(trans.rect.width * (isOpen ? 1 : 0), 0.4f).OnComplete(() =>
        {
            amCloseBtn.interactable = true;
            acceptBtn.interactable = true;
            completeBtn.interactable = true;
            escortBtn.interactable = true;
            if (!isOpen)
            {
                HideSelf();
            }
        });
    }

    //旋转NPC方向
    private void RotateNPC(string npcId)
    {
        // Scans every object for an NPC with this id and a loaded mFBX; when several match, the
        // last one wins.
        foreach (var item in ObjectManager.mObjects)
        {
            if ((item.Value is CNpcObject) && (item.Value as CNpcObject).mNpcInfo.ID == npcId && item.Value.mFBX != null)
            {
                npcobj = item.Value as CNpcObject;
                
            }
        }
        if (npcobj != null)
        {
            // The NPC and the role are turned to face each other.
            npcobj.mDynamicUnit.LookAt(ObjectManager.mRole.mDynamicUnit.position);
            ObjectManager.mRole.mDynamicUnit.LookAt(npcobj.mDynamicUnit.position);
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        if (awardList != null)
        {
            foreach (var item in awardList)
            {
                // Every reward icon goes back to the NormalItem pool before the list is cleared.
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item);
            }
            awardList.Clear();
        }
        //设置了趣事的接受按钮不会主动隐藏,所以关亲托的时候同时关闭面板
        if (isEscort)
        {
            PlayerMainPanel mainpanel = ObjectManager.mRole.mPlayerMainPanel;
            if (mainpanel != null)
            {
                mainpanel.UpdateNpcBtnsTemp("CallEscort", true);
            }
        }
    }

    #endregion
}
