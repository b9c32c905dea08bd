/*
 * Shows a popup in one of four modes, chosen by the first open argument: a notice for an upcoming
 * function, a newly unlocked function, a newly unlocked skill, or an HP skill upgrade. OnInit
 * looks up the child objects once. OnOpen resets the per-open state, calls one Show method for the
 * chosen mode, and starts a countdown that presses the full-screen mask button if the player has
 * not tapped it. Each Show method binds its own handler to that mask button, so both a tap and the
 * countdown run the current mode's handler. In the unlock modes the handler tweens an icon toward
 * a target before hiding the panel, and OnClose releases the UI model, the notice image material
 * and the countdown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FuncActivityPanel : PanelLogic
{
    /// <summary>
    /// The values 0 and 1 of PrePanel and SuccessPanel also index the bool array in
    /// SetFuncActivityPanelState. OnOpen unboxes the first argument as an int and then casts it to
    /// this enum.
    /// </summary>
    public enum FuncActivityPanelType
    {
        PrePanel,
        SuccessPanel,
        SkillPanel,
        HPSkill
    }
        
    private Image imgNextFunc;

    private ModelUIFactory.UIModelInfo uiModel;

    private GameObject imageObj;

    private UGUISprite imgNewFunc;
    private Text labNewFuncName;
    private RectTransform newFuncIns;

    /// <summary>
    /// 技能解锁
    /// </summary>
    private GameObject skillOpen;

    private UGUISprite skillSprite;
    /// <summary>
    /// 技能名称
    /// </summary>
    private Text newSkillName;
    /// <summary>
    /// 技能描述
    /// </summary>
    private Text newSkillDesc;

    private Button btnMask;

    private Text newFunTitle;

    GameObject funcActivityPrePanel;
    GameObject funcActivitySuccessPanel;

    GameObject effGo;

    bool isMove; 

    public FuncActivityPanel(string name) : base("FuncActivityPanel")
    {

    }

    protected override void OnInit()
    {
        funcActivityPrePanel = Extensions.FindChild(gameObject,"TweenRoot/FuncActivityPre");
        funcActivitySuccessPanel = Extensions.FindChild(gameObject, "TweenRoot/FuncActivitySuccess");

        imgNextFunc = Extensions.FindChild<Image>(gameObject, "Bg", funcActivityPrePanel);


        newSkillName = Extensions.FindChild<Text>(gameObject, "NewSkillName");
        newSkillDesc = Extensions.FindChild<Text>(gameObject, "NewSkillDesc");
        imageObj = Extensions.FindChild(gameObject, "ImageBg", funcActivitySuccessPanel);
        



        newFuncIns = Extensions.FindChild<RectTransform>(gameObject, "NewFunc", funcActivitySuccessPanel);
        imgNewFunc = newFuncIns.GetComponentInChildren<UGUISprite>();
        labNewFuncName = Extensions.FindChild<Text>(gameObject, "NewFunc/Text", funcActivitySuccessPanel);
        
        newFunTitle = Extensions.FindChild<Text>(gameObject, "NewFunTitle");
        skillOpen = Extensions.FindChild(gameObject, "SkillOpen");
        skillSprite = Extensions.FindChild<UGUISprite>(gameObject, "SkillSprite");
        btnMask = Extensions.FindChild<Button>(gameObject, "BgImg");

        effGo = Extensions.FindChild(gameObject, "TweenRoot/EUI_FuncActivity");

        // The effect's UIDepth order is set to this panel's uiFlag, and the two canvases below get
        // uiFlag + 1, so their sorting order is one above the effect's depth.
        if(effGo != null)
        {
            var d = Extensions.FindChild<UIDepth>(effGo, "EUI_FuncActivity");
            d.order = this.uiFlag;
            effGo.SetActive(true);
        }

        Extensions.FindChild<Canvas>(gameObject, "TweenRoot/FuncActivitySuccess/NewFunc").sortingOrder = this.uiFlag + 1;
        Extensions.FindChild<Canvas>(gameObject, "TweenRoot/SkillOpen/SkillBg").sortingOrder = this.uiFlag + 1;


    }

    /// <summary>
    /// 清空位置的动画飞行结束后的回调
    /// </summary>
    System.Action closeSuccessUICallback;

    /// <summary>
    /// 点击屏蔽层
    /// </summary>
    bool isBtnMaskClick = false;

    /// <summary>
    /// Argument layouts: SkillPanel takes [type, Skill]; HPSkill takes [type, icon string, title
    /// string]; PrePanel and SuccessPanel take [type, FuncActivityTpl, Image, Vector3] plus an
    /// optional Action run after the fly-in. With no arguments nothing is shown, but the countdown
    /// still starts.
    /// </summary>
    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        // Clear the callback and tap flag from the previous opening so a stale callback cannot
        // run.
        closeSuccessUICallback = null;
        isBtnMaskClick = false;
        if (showParams.Length > 0) 
        {
            var type = (FuncActivityPanelType)((int)showParams[0]);
            if (type == FuncActivityPanelType.SkillPanel)
            {
                ShowSkillSuccess((Skill)showParams[1]);
            }
            else if(type == FuncActivityPanelType.HPSkill)
            {
                string icon = showParams[1] as string;
                string name = showParams[2] as string;
                ShowHPSkillUpgrade(icon, name);
            }
            else
            {
                FuncActivityTpl funcActivity = (FuncActivityTpl)showParams[1];
                Image targetImage = (Image)showParams[2];
                Vector3 targetPos = (Vector3)showParams[3];

                if (showParams.Length > 4)
                {
                    closeSuccessUICallback = (System.Action)showParams[4];
                }
                if (type == FuncActivityPanelType.PrePanel)
                {
                    ShowFuncActivityPreUI(funcActivity);
                }
                else if (type == FuncActivityPanelType.SuccessPanel)
                {
                    ShowFuncActivitySuccessUI(funcActivity, targetImage, targetPos);
                }
            }
        }

        // After a delay of 5, this presses the mask button as if tapped, unless the player already
        // tapped. The success and skill handlers destroy this timer themselves when tapped.
        TimerManager.AddDelayTimer("FuncActivityCountDown", 5, (args) =>
        {
            if (btnMask != null&& !isBtnMaskClick)
            {
                btnMask.onClick.Invoke();
            }
        });

    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

        // Clear uiModel after destroying it so a second close does not destroy it twice.
        if(uiModel!=null)
        {
            ModelUIFactory.DestroryUIModel(uiModel);
            uiModel = null;
        }

        DestroyUtils.AssetDestroy(imgNextFunc.material);
        funcActivityPrePanel = null;
        funcActivitySuccessPanel = null;

        // "FuncActivityCountDown" is the auto-close timer added in OnOpen.
        TimerManager.Destroy("FuncActivityCountDown");
    }

    private void ShowFuncActivityPreUI(FuncActivityTpl fa)
    {
        // The path is ResourceDefine.FuncNoticePath, then the enum name of the function type, then
        // "_notice".
        string path = UtilTools.StringBuilder(ResourceDefine.FuncNoticePath, ((CRoleObject.FuncType)fa._funcType).ToString(), "_notice");
        BindImage(imgNextFunc, path);
        effGo.SetActive(false);

        BindButton(btnMask, () =>
        {
            isBtnMaskClick = true;
            HideSelf();
        },ButtonAniType.none, true, 0, (int)Constants.EPRI.EPRI_FUNCACTTION);


        // {true, false} shows the notice layout and hides the success layout.
        SetFuncActivityPanelState(new bool[] { true, false });


    }

    private void ShowFuncActivitySuccessUI(FuncActivityTpl fa, Image targetImage,Vector3 targetPos)
    {
        // Reset isMove so that ActivityNewFuncEffect can start one fly-in for this opening.
        isMove = false;

        // The icon name comes from the FuncRecData template whose key is fa._spriteName.
        imgNewFunc.spriteName = TemplateManager.GetTemplateData<FuncRecData>().GetTemplate(fa._spriteName).IconName;
        labNewFuncName.text = TextManager.GetString(fa.FuncShortName);

        newFunTitle.text = TextManager.GetUIString("PlayerMainPanel_NewFunc");

        imageObj.SetActive(true);

        // A tap cancels the countdown so it cannot press the button again, then starts the fly-in
        // toward targetPos.
        BindButton(btnMask, () =>
        {
            isBtnMaskClick = true;
            effGo.SetActive(false);
            if (TimerManager.IsHaveTimer("FuncActivityCountDown"))
            {
                TimerManager.Destroy("FuncActivityCountDown");
            }
            ActivityNewFuncEffect(0, targetImage, targetPos); 
        },ButtonAniType.none, true, 0, (int)Constants.EPRI.EPRI_FUNCACTTION);

        SetFuncActivityPanelState(new bool[] { false, true });

    }

    public void ShowSkillSuccess(Skill skill)
    {
        
        // Switch to the skill layout. The notice and success layouts are hidden here directly, not
        // through SetFuncActivityPanelState.
        isMove = false;
        effGo.SetActive(true);
        funcActivitySuccessPanel.SetActive(false);
        funcActivityPrePanel.SetActive(false);
        skillOpen.gameObject.SetActive(true);

        newSkillName.text = TextManager.GetString(skill.skillName);

        var main = UIManager.GetPanelScript<PlayerMainPanel>();
        GameObject targetskill = null;
        if (main != null)
        {
            // The main panel may have no button for oldSkillID; then the panel just closes on tap.
            targetskill =  main.GetSkillBtnByID(skill.oldSkillID);
            if (targetskill != null)
            {
                // While the popup shows, the matching skill button on the main panel is hidden and
                // covered by its TempMask. The tap handler reverses this after the icon arrives.
                targetskill.gameObject.SetActive(false);
                Extensions.FindChild(targetskill.transform.parent.gameObject, "UnLockEff").SetActive(false);

                Extensions.FindChild(targetskill.transform.parent.gameObject, "TempMask").SetActive(true);
            }
        }
        

            // targetskill is captured by this handler. When it is null, or the main panel has
            // closed, the panel hides at once with no tween.
            BindButton(btnMask, () =>
            {
                isBtnMaskClick = true;
                // Kill the looping scale pulse on the icon's parent before starting the move tween
                // on that same transform.
                skillSprite.transform.parent.DOKill();
                Extensions.FindChild(gameObject, "TweenRoot/SkillOpen/ImageBg").SetActive(false);


                effGo.SetActive(false);
                if (TimerManager.IsHaveTimer("FuncActivityCountDown"))
                {
                    TimerManager.Destroy("FuncActivityCountDown");
                }

                var playMain = UIManager.GetPanelScript<PlayerMainPanel>();
                if (playMain != null)
                {
                    if(targetskill != null)
                    {
                        // The icon's parent flies to the skill button's world position over a
                        // duration of 1. Only on completion are the button, its TempMask and its
                        // UnLockEff restored and the panel hidden.
                        skillSprite.transform.parent.DOMove(targetskill.transform.position, 1).OnComplete(()=> {
                            targetskill.gameObject.SetActive(true);

                            Extensions.FindChild(targetskill.transform.parent.gameObject, "TempMask").SetActive(false);
                            Extensions.FindChild(targetskill.transform.parent.gameObject, "UnLockEff").SetActive(true);

                            HideSelf();
                        });
                    }
                    else
                        HideSelf();

                }
                else
                    HideSelf();
                // Removing the listeners makes a second tap, or the countdown, do nothing while
                // the move tween is still running.
                btnMask.onClick.RemoveAllListeners();
            }, ButtonAniType.shake, true, 0, (int)Constants.EPRI.EPRI_FUNCACTTION);

        skillSprite.spriteName = skill.spriteName;

        // A loop count of -1 with Yoyo pulses the scale between its current value and 1.2, taking
        // 0.5 each way, until the DOKill in the tap handler.
        skillSprite.transform.parent.DOScale(1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        

    }

    /// <summary>
    /// 显示HP小马升级成功
    /// </summary>
    private void ShowHPSkillUpgrade(string sp, string name)
    {
        // Reuses the success layout with the caller's icon and title. The function name label is
        // hidden, and a tap only hides the panel, with no fly-in.
        funcActivitySuccessPanel.SetActive(true);
        funcActivityPrePanel.SetActive(false);
        skillOpen.gameObject.SetActive(false);

        imgNewFunc.spriteName = sp;
        labNewFuncName.gameObject.SetActive(false);

        newFunTitle.text = name;

        imageObj.SetActive(true);
        BindButton(btnMask, () =>
        {
            isBtnMaskClick = true;
            HideSelf();
        }, ButtonAniType.none, true, 0, (int)Constants.EPRI.EPRI_FUNCACTTION);
    }

    /// <summary>
    /// 状态控制
    /// </summary>
    /// <param name="reals"></param>
    private void SetFuncActivityPanelState(bool[] reals)
    {
        // reals must have at least two entries. Index 0 sets the notice layout and index 1 sets
        // the success layout; each is skipped once OnClose has cleared it.
        if (null != funcActivityPrePanel)
            funcActivityPrePanel.SetActive(reals[(int)FuncActivityPanelType.PrePanel]);
        if(null != funcActivitySuccessPanel)
            funcActivitySuccessPanel.SetActive(reals[(int)FuncActivityPanelType.SuccessPanel]);
    }

    private void GotoNextFunc()
    {
        HideSelf();
        ObjectManager.mRole.DoMainTask();
    }

    /// <summary>
    /// 新功能特效
    /// </summary>
    private void ActivityNewFuncEffect(int count, params object[] args)
    {
        // Runs only for count 0 and while no move is in progress. isMove is set before the tween,
        // so repeated taps or the countdown cannot start a second tween. args must be [Image,
        // Vector3].
        if (newFuncIns != null && !isMove && count==0)
        {
            Image targetImage = (Image)args[0];
            Vector3 targetPos = (Vector3)args[1];
            isMove = true;
            imageObj.SetActive(false);

            newFuncIns.DOMove(targetPos, 1).OnComplete(() =>
            {
                // On arrival, the parent of the destination image is activated, the panel hides,
                // and only then does the caller's callback run.
                if (targetImage != null)
                {
                    targetImage.transform.parent.gameObject.SetActive(true);
                }
                HideSelf();
                if (closeSuccessUICallback != null)
                    closeSuccessUICallback();
            });
        }
    }
}
