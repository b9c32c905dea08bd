/*
 * Runs one step of a guide: it waits until the player role is ready, then after the step's Delay
 * it shows optional girl text and sound and starts the behaviour chosen by the step's Type. That
 * behaviour is a highlighted, clickable UI target, a joystick, move or camera check, or an image
 * page. The code relies on TimerManager callbacks keyed by name and on UIManager panel callbacks,
 * so most work happens asynchronously in chained handlers. Each finished path calls OnStepOver,
 * which runs the callback given to the constructor. OnRemove undoes the listeners, timers,
 * forced-panel state and shared effect counts, and sets currentStep to null so late callbacks
 * stop.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using Att;
/// <summary>
/// 引导步骤封装對象
/// </summary>
public class GuideStepContainer {

    /// <summary>
    /// Each timer key below is combined with the step's GuideID, so polling timers of different
    /// guides use different names and DestoryAllTimer can cancel them by the same name.
    /// </summary>
    const string FindDynamicTimerKey = "FindDynamicTimerKey";
    const string SetEffectDelayTimerKey = "SetEffectDelayTimerKey";
    const string RefreshEffectDelayTimerKey = "RefreshEffectDelayTimerKey";
    const string JoyCheckDelayTimerKey = "JoyCheckDelayTimerKey";
    const string CheckTerrainWalkableData = "CheckTerrainWalkableData";
    const string CheckRotateCameraOver = "CheckRotateCameraOver";
    const string CheckScaleCameraOver = "CheckScaleCameraOver";
    const string CheckRoleReady = "CheckRoleReady";
    const string RepeatGuideKey = "RepeatGuide";
    
    /// <summary>
    /// Filled only by SetForceClickTarget with the two names returned by
    /// UIManager.AddGuideNotHidePanel; allocated with two slots in CreatGuide.
    /// </summary>
    string[] guideNotClosePanel;
     


    GuideStep currentStep;
    public int guideId;
    /// <summary>
    /// Static reference count shared by every container, keyed by PanelScript plus ComponentPath,
    /// so steps that highlight the same component reuse one effect object and only the removal that
    /// brings the count to zero destroys it.
    /// </summary>
    static DictionaryEx<string, int> effectDic = new DictionaryEx<string, int>();
    /// <summary>
    /// UI特效對象
    /// </summary>
    GameObject btnEffect = null;
    /// <summary>
    /// 目標UI對象
    /// </summary>
    RectTransform targetUI = null;
    /// <summary>
    /// 目標ui層次
    /// </summary>
    int UIEffectLayer;

    /// <summary>
    /// Set in CreatGuide; both OnStepOver overloads invoke it, and they do nothing while it is
    /// null.
    /// </summary>
    System.Action mGuideOverCallBack = null;
    /// <summary>
    /// 目標對象UI大小
    /// </summary>
    Vector2 targetSize = Vector2.zero;

    /// <summary>
    /// 目標Pos
    /// </summary>
    Vector3 targetPosition = Vector3.zero;
    /// <summary>
    /// 临时添加按钮
    /// </summary>
    Button tempAddBtn = null;
    /// <summary>
    /// 虚拟摇杆
    /// </summary>
    VCAnalogJoystickBase joy;
    /// <summary>
    /// 控制器使用界限
    /// </summary>
    float joyOverDistance;
    /// <summary>
    /// 指引的位置
    /// </summary>
    Vector3 moveTarget = Vector3.zero;

    /// <summary>
    /// Camera state for the rotate and scale checks; a start value of 0 means it has not been
    /// captured yet.
    /// </summary>
    FirstPersonCameraControl cameraScript;
    float startRotate = 0f;
    float startScale = 0f;
    /// <summary>
    /// The step must not be null, because GuideID is read from it at once. Guide creation is
    /// deferred until ObjectManager.mRole exists and reports IsRoleReady.
    /// </summary>
    public GuideStepContainer(GuideStep step, System.Action guideOverCallBack)
    {
        currentStep = step;
        guideId = currentStep.GuideID;

        if (ObjectManager.mRole != null && ObjectManager.mRole.IsRoleReady)
        {
            CreatGuide(guideOverCallBack);
        }
        else
        {
            // Polls every 0.5 seconds, destroys its own timer once the role is ready, then builds
            // the guide with the same callback.
            TimerManager.AddTimerRepeat(CheckRoleReady + currentStep.GuideID, 0.5f, (args =>
            {
                if (ObjectManager.mRole != null && ObjectManager.mRole.IsRoleReady)
                {
                    TimerManager.Destroy(CheckRoleReady + currentStep.GuideID);
                    CreatGuide(guideOverCallBack);
                }
            }));
        }
        
    }

    static string BuildEffectDicKey(GuideStep step)
    {
        // Joins the panel script name and component path, so two steps on the same component of
        // the same panel share one effectDic entry.
        return UtilTools.StringBuilder(step.PanelScript, step.ComponentPath);
    }

    void CreatGuide(System.Action guideOverCallBack)
    {
        // The callback is stored only here, so OnStepOver does nothing until the role is ready and
        // CreatGuide has run.
        mGuideOverCallBack = guideOverCallBack;
        guideNotClosePanel = new string[2];


        // The main panel is looked up once here and captured by the delay lambda below, so that
        // later check uses this instance even if the panel changes.
        var pmp = UIManager.GetPanelScript<PlayerMainPanel>();
        if (pmp != null)
        {
            pmp.onHideFucPanel.AppendCalls(OnMainPanelStepReset);
        }

        // Closing the step's own panel ends the guide through OnStepReset, and OnRemove
        // unsubscribes it again.
        UIManager.OnPanelClose.AppendCalls(OnStepReset);

        // JoyHide is a number of seconds: the joystick is hidden now and shown again when the
        // JoyHide timer fires.
        if (currentStep.JoyHide != 0)
        {
            UIManager.SetJoyStickState(false);
            TimerManager.AddDelayTimer("JoyHideTime", currentStep.JoyHide, (atgs) =>
            {
                UIManager.SetJoyStickState(true);
            });
        }

        // RepeatGuide is an interval in seconds that re-flashes the forced target effect, and a
        // non-zero value also makes the step act as forced.
        if (currentStep.RepeatGuide != 0)
        {
            TimerManager.AddTimerRepeat(RepeatGuideKey + currentStep.GuideID, currentStep.RepeatGuide, RepeatGuide);
        }

        // Uses a fixed timer name without the guide id; DestoryAllTimer cancels it by that name.
        TimerManager.AddDelayTimer("GuideDelayTime", currentStep.Delay, (atgs) =>
        {
            // Only for the headbg component of PlayerMainPanel: the main panel's function state is
            // switched off before the guide begins.
            if (!string.IsNullOrEmpty(currentStep.PanelScript) && currentStep.PanelScript.Equals("PlayerMainPanel")
           && !string.IsNullOrEmpty(currentStep.ComponentPath) && currentStep.ComponentPath.Equals("headbg")
           && pmp != null)
            {
                pmp.SetFunctionState(false);
            }

            if (!string.IsNullOrEmpty(currentStep.GirlText))
            {
                if (!UIManager.HasPanel<GuidePanel>())
                {
                    UIManager.CreatePanel<GuidePanel>();
                }

                // Arguments go in the order text, position, anchors, matching the indices read in
                // OnGuidePanelOpenForGirlText.
                UIManager.CallPanelFunc<GuidePanel>(OnGuidePanelOpenForGirlText, currentStep.GirlText, UtilTools.ParseVector3(currentStep.TextPosi), currentStep.Anchors);     
            }

            //播放音效对词
            if (!string.IsNullOrEmpty(currentStep.Sound))
            {
                SoundControl.PlayUIAudio_TaskDialogue(currentStep.Sound);
            }

            // Type values not listed here start no behaviour, and only the girl text and sound are
            // shown.
            switch ((GuideType)currentStep.Type)
            {
                case GuideType.StaticUIGuide:
                    DoUIGuide();
                    break;
                case GuideType.DynamicStaticUIGuide:
                    DoUIGuide();
                    break;
                case GuideType.UseStick:
                    StickGuide();
                    break;
                case GuideType.Move:
                    MoveGuide();
                    break;
                case GuideType.RotateCamera:
                    RotateCameraGuide();
                    break;
                case GuideType.ScaleCamera:
                    ScaleCameraGuide();
                    break;
                case GuideType.ImageGuide:
                    ImageGuide();
                    break;

            }
        });
    }

    /// <summary>
    /// Timer callback for RepeatGuide; when the guide panel is missing it is created first and the
    /// effect is shown once it reports open.
    /// </summary>
    void RepeatGuide(object[] args)
    {
        var panel = UIManager.GetPanelScript<GuidePanel>();
        if (panel != null)
        {
            panel.ShowForceTargetEff();
        }
        else
        {
            UIManager.CreatePanel<GuidePanel>();

            UIManager.CallPanelFunc<GuidePanel>((panel2, args2) =>
            {
                if (panel2 != null)
                {
                    (panel2 as GuidePanel).ShowForceTargetEff();
                }
            });
        }
    }

    /// <summary>
    /// Cancels the per-guide polling timers and the shared step delay timer; called at the end of
    /// OnRemove.
    /// </summary>
    void DestoryAllTimer()
    {
        TimerManager.Destroy(FindDynamicTimerKey + currentStep.GuideID);
        TimerManager.Destroy(JoyCheckDelayTimerKey + currentStep.GuideID);
        TimerManager.Destroy(CheckTerrainWalkableData + currentStep.GuideID);
        TimerManager.Destroy(CheckRotateCameraOver + currentStep.GuideID);
        TimerManager.Destroy(CheckScaleCameraOver + currentStep.GuideID);
        TimerManager.Destroy(CheckRoleReady + currentStep.GuideID);
        TimerManager.Destroy(RepeatGuideKey + currentStep.GuideID);

        TimerManager.Destroy("GuideDelayTime");
    }

    void OnGuidePanelOpenForGirlText(PanelLogic panel, params object[] args)
    {
        if (panel == null)
            return;

        (panel as GuidePanel).SetGirlText(args[0] as string, (Vector3)args[1], args[2] as string);
    }

    /// <summary>
    /// 开始UI引导
    /// </summary>
    public void DoUIGuide()
    {
        // Asks UIManager for the step's panel by script name and continues in OnTargetPanelOpen
        // once it is available.
        UIManager.CallPanelFunc<PanelLogic>(currentStep.PanelScript, null, OnTargetPanelOpen);
    }

    void OnTargetPanelOpen(PanelLogic panel, params object[] args)
    {
        // currentStep is null after OnRemove, so a panel that opens late does not restart a
        // removed step.
        if (panel == null || currentStep == null)
            return;

        // The panel canvas sorting order is stored so OnUIEffectedLoaded can draw the effect one
        // layer above it.
        UIEffectLayer = panel.GetComponent<Canvas>().sortingOrder;
        switch ((GuideType)currentStep.Type)
        {
            case GuideType.StaticUIGuide:
                if (currentStep.PanelScript.Equals("CharacterMainPanel"))
                {
                    RectTransform target = panel.gameObject.FindChild<RectTransform>(currentStep.ComponentPath);
                    if (target != null)
                    {
                        // Force 1 or a repeating step blocks other input and leaves only this
                        // target clickable.
                        if (currentStep.Force == 1 || currentStep.RepeatGuide != 0)
                        {
                            SetForceClickTarget(target);
                        }

                        // The effect is attached after 0.02 seconds, and SetEffectTarget waits a
                        // further 5 frames.
                        TimerManager.AddDelayTimer(SetEffectDelayTimerKey + currentStep.GuideID, 0.02f, SetEffectTarget, target);
                    }
                }
                else
                {
                    RectTransform target = panel.gameObject.FindChild<RectTransform>(currentStep.ComponentPath);
                    if (target != null)
                    {
                        if (currentStep.Force == 1 || currentStep.RepeatGuide != 0)
                        {
                            SetForceClickTarget(target);
                        }

                        TimerManager.AddDelayTimer(SetEffectDelayTimerKey + currentStep.GuideID, 0.02f, SetEffectTarget, target);
                    }
                }
                break;
            case GuideType.DynamicStaticUIGuide:
                // CallbackArgs holds "index,path" or "index,path,index,path". For example "2,icon"
                // selects child 2 under ComponentPath, then its descendant icon. Any other count
                // starts no search.
                var str = currentStep.CallbackArgs.Split(',');
                if (str.Length == 2)
                {
                    // Polls every 0.2 seconds because list items may be created after the panel
                    // opens; the finder stops its own timer once the target is found.
                    TimerManager.AddTimerRepeat(FindDynamicTimerKey + currentStep.GuideID, 0.2f, FindDynamicObject, UtilTools.IntParse(str[0]), str[1], panel.gameObject);
                }
                if (str.Length == 4)
                {
                    TimerManager.AddTimerRepeat(FindDynamicTimerKey + currentStep.GuideID, 0.2f, FindNestedDynamicObject, UtilTools.IntParse(str[0]), str[1], panel.gameObject, UtilTools.IntParse(str[2]), str[3]);
                }
                break;

        }

    }

    /// <summary>
    /// Creates the guide panel if needed, keeps the allowed panel and the step's own panel visible,
    /// hides the rest through UIManager, then points the guide panel at the target.
    /// </summary>
    void SetForceClickTarget(RectTransform rectTransform)
    {
        if (!UIManager.HasPanel<GuidePanel>())
        {
            UIManager.CreatePanel<GuidePanel>();
        }
        UIManager.AddGuidePanel();

        // Both names returned here are released in OnRemove, when Force is 1 or the step repeats.
        guideNotClosePanel[0] = UIManager.AddGuideNotHidePanel(currentStep.NotLimitPanel);
        guideNotClosePanel[1] = UIManager.AddGuideNotHidePanel(currentStep.PanelScript);

        UIManager.HidePanelByGuide();

        UIManager.CallPanelFunc<GuidePanel>(WaitSetForceClickTarget, rectTransform);
    }

    /// <summary>
    /// The last argument to SetForceGuideTarget is true only when the step does not repeat.
    /// </summary>
    void WaitSetForceClickTarget(PanelLogic pView, params object[] args)
    {
        if (pView == null)
            return;

        var rect = args[0] as RectTransform;

        if (rect != null)
        {
            (pView as GuidePanel).SetForceGuideTarget(rect, currentStep.GuideID, currentStep.RepeatGuide == 0f);
        }
    }

    /// <summary>
    /// Runs 5 frames after SetEffectTarget. It attaches the highlight effect and then hooks the
    /// target's click so that it ends the step.
    /// </summary>
    void WaitFrameEnd(params object[] args)
    {
        if (currentStep == null)
            return;

        var rect = args[0] as RectTransform;
        if (!string.IsNullOrEmpty(currentStep.BtnEffect))
        {
            int i = 0;
            // Another step already highlights this component: the count goes up and the existing
            // child, renamed to BtnEffect by OnUIEffectedLoaded, is reused instead of loading a
            // new asset.
            if (effectDic.TryGetValue(BuildEffectDicKey(currentStep), out i))
            {
                ++i;
                effectDic[BuildEffectDicKey(currentStep)] = i;

                var effect = rect.FindChild(currentStep.BtnEffect);

                if (effect != null)
                {
                    OnUIEffectedLoaded(effect.gameObject);
                }



            }
            else
            {
                // First user of this key: the count starts at 1 and the asset loads asynchronously
                // into OnUIEffectedLoaded.
                effectDic.Add(BuildEffectDicKey(currentStep), 1);
                Instance.Get<EffectControl>().LoadEffectAsset(currentStep.BtnEffect, OnUIEffectedLoaded, true);
            }
        }

        // The listener is chosen in this order: a Button on the target, then a Button in its
        // children, then a Toggle in its children, and last a Button added to the target at
        // runtime. OnRemove mirrors this search to detach it.
        if (string.IsNullOrEmpty(currentStep.IsIntroduce))//点击监听
        {
            var target = rect.GetComponent<Button>();
            if (target == null)
            {
                target = rect.GetComponentInChildren<Button>();
                if (target != null)
                {
                    target.onClick.AddListener(OnStepOver);
                }
            }
            else
            {
                target.onClick.AddListener(OnStepOver);
            }

            if (target == null)
            {
                var toggle = rect.GetComponentInChildren<Toggle>();
                if (toggle != null)
                {
                    // Uses the bool overload of OnStepOver to match the Toggle event signature.
                    toggle.onValueChanged.AddListener(OnStepOver);
                }
                else
                {
                    tempAddBtn = rect.gameObject.AddComponent<Button>();
                    tempAddBtn.onClick.AddListener(OnStepOver);
                    LogSystem.Log(rect.name + "Do Not Have Button! Add a Temp Button Component!");
                }
            }
        }
        else//有介绍按钮
        {
            // With an introduce step the target is not clickable to advance; instead the guide
            // panel's step-over button ends the step.
            if (!UIManager.HasPanel<GuidePanel>())
            {
                UIManager.CreatePanel<GuidePanel>();
            }
            UIManager.CallPanelFunc<GuidePanel>(SetStepOverBtn);
        }
    }

    //直接设置气功
    void ClickQinggongBtn()
    {
        SetQinggong();
    }

    //直接设置气功
    void SetQinggong()
    {
        // Does nothing unless both the main panel and the QinggongShowControl exist. It enables
        // role control, switches camera view and arrow for the Sprint and SpeFiveUp stages, then
        // advances the stage and hides the show button.
        var pmp = UIManager.GetPanelScript<PlayerMainPanel>();
        var qsc = Instance.Get<QinggongShowControl>();
        if (qsc != null && pmp != null)
        {
            ObjectManager.mRole.JoyControl = true;//直接设置player控制器为可用
            if (pmp.currentStage == QinggongStage.Sprint)
            {
                ObjectManager.mRole.HideRoleArrow();
                SystemSetting.ChangeCameraView(EnumView.Free);
            }

            if (pmp.currentStage == QinggongStage.SpeFiveUp)
            {
                ObjectManager.mRole.DisplayRoleArrow();
                SystemSetting.ChangeCameraView(EnumView.Fixed);
            }
            qsc.GotoNextStage(pmp.currentStage);
            pmp.btnQingGongShow.SetActive(false);
        }
    }

    void SetEffectTarget(params object[] args)
    {
        // The target is stored in targetUI before the frame wait, because OnUIEffectedLoaded and
        // OnRemove both read it later.
        targetUI = args[0] as RectTransform;
        AsyncTrigger.CreateFrameTrigger(5, WaitFrameEnd, targetUI);

    }

    /// <summary>
    /// 设置介绍按钮文字
    /// </summary>
    void SetStepOverBtn(PanelLogic pView, params object[] args)
    {
        if (pView == null)
            return;

        GuidePanel panel = pView as GuidePanel;
        panel.BindStepOverBtn(OnStepOver);
    }
    /// <summary>
    /// UI引导特效调整
    /// </summary>
    void OnUIEffectedLoaded(params object[] args)
    {
        // The step was removed while the asset loaded, so the new effect is destroyed instead of
        // attached.
        if (currentStep == null)
        {
            EffectControl.DestroyEffect(args[0] as GameObject);
            return;
        }
        btnEffect = args[0] as GameObject;
        // Renamed so a later step on the same component can find it by BtnEffect in WaitFrameEnd.
        btnEffect.name = currentStep.BtnEffect;

        //目標位置賦值
        targetSize = targetUI.rect.size;
        //目標位置調整
        Vector3 offest = Vector3.zero;
        // Moves from the pivot to the rect centre in world units. For example, with pivot (0,1),
        // size 200x80 and scale 1 the offset is (100,-40), which puts the effect at the centre.
        offest.x = (0.5f - targetUI.pivot.x) * targetSize.x * targetUI.lossyScale.x;
        offest.y = (0.5f - targetUI.pivot.y) * targetSize.y * targetUI.lossyScale.y;
        // Positioned before parenting, so SetParent keeps this world position.
        targetPosition = targetUI.position + offest;
        //設置所需位置
        btnEffect.transform.position = targetPosition;
        //設置為指引按鈕Parent
        btnEffect.transform.SetParent(targetUI);

        // Sorting order is one above the target panel's canvas, so the effect draws over the
        // target.
        UIDepth uidepth = btnEffect.GetOrAddComponent<UIDepth>();
        //打开需要层次关系
        uidepth.order = this.UIEffectLayer + 1;

        if (!string.IsNullOrEmpty(currentStep.NeedAdapt))//特效需要自适应缩放
        {
            // Size is measured in units of 60 pixels. A 120x60 target gives width 2 and height 1,
            // so an Image child is sized 200x100 or the effect is scaled (2,1,1), and the text
            // gets offsets 1 and 0.
            float height = targetUI.rect.height;
            height /= 60;

            float width = targetUI.rect.width;
            width /= 60;

            //如果存在Image组件
            if (btnEffect.GetComponentInChildren<Image>())
            {
                btnEffect.transform.localScale = Vector3.one;
                RectTransform btnEffectCanvasRect = btnEffect.GetComponentInChildren<Image>().transform as RectTransform;
                btnEffectCanvasRect.sizeDelta = new Vector2(100 * width, 100 * height);
            }
            else
            {
                btnEffect.transform.localScale = new Vector3(width, height, 1.0f);
            }

            //预制体自适应指引框配置
            SetGuidepanelText(btnEffect.transform.position, width - 1, height - 1);
        }
        else
        {
            btnEffect.transform.localScale = Vector3.one;
            SetGuidepanelText(btnEffect.transform.position, 0, 0);
        }

        //指引框为不显示
        btnEffect.SetActive(false);

        // The effect stays hidden here and is shown 0.03 seconds later only if the target has no
        // child named BtnEffect plus "(Clone)".
        if (targetUI.FindChild(btnEffect.name + "(Clone)") == null)
        {
            TimerManager.AddDelayTimer(RefreshEffectDelayTimerKey + currentStep.GuideID, 0.03f, RefreshEffectTarget);
        }
    }

    void SetGuidepanelText(Vector3 targetPos, float xoffset, float yoffet)
    {
        // Text is shown only when Contant is set, and the arguments are passed as position, x
        // offset, y offset for SetText to unbox.
        if (!string.IsNullOrEmpty(currentStep.Contant))
        {
            if (!UIManager.HasPanel<GuidePanel>())
            {
                UIManager.CreatePanel<GuidePanel>();
            }
            UIManager.CallPanelFunc<GuidePanel>(SetText, targetPos, xoffset, yoffet);
        }

    }

    /// <summary>
    /// 设置箭头点出齐
    /// </summary>
    void SetText(PanelLogic pView, params object[] args)
    {
        if (pView == null)
            return;

        GuidePanel panel = pView as GuidePanel;
        // args must be a Vector3 and two boxed floats in that order; other boxed types make the
        // casts throw.
        panel.SetContant(currentStep.Direction, currentStep.Contant, (Vector3)args[0], (float)args[1], (float)args[2]);
    }

    void RefreshEffectTarget(params object[] args)
    {
        if (btnEffect != null)
            btnEffect.SetActive(true);
    }

    void FindDynamicObject(params object[] args)
    {
        // Arguments come from OnTargetPanelOpen as child index, optional descendant path, and the
        // panel's GameObject.
        int find1 = (int)args[0];
        string find2 = (string)args[1];
        GameObject obj = (GameObject)args[2];
        Transform parent = obj.FindChild<Transform>(currentStep.ComponentPath);
        // Index out of range means the list is not filled yet; the repeat timer tries again on its
        // next tick.
        if (parent.childCount <= find1)
            return;

        Transform child = parent.GetChild(find1);
        RectTransform rect = null;
        // An empty path targets the indexed child itself.
        if (string.IsNullOrEmpty(find2))
        {
            rect = child.gameObject.transform as RectTransform;
        }
        else
        {
            rect = child.gameObject.FindChild<RectTransform>(find2);
        }
        if (rect == null)
        {
            return;
        }

        if (currentStep.Force == 1 || currentStep.RepeatGuide != 0)
        {
            SetForceClickTarget(rect);
        }

        TimerManager.AddDelayTimer(SetEffectDelayTimerKey + currentStep.GuideID, 0.02f, SetEffectTarget, rect);

        // Found once, so the polling stops; a failed search keeps polling until DestoryAllTimer.
        TimerManager.Destroy(FindDynamicTimerKey + currentStep.GuideID);
    }

    /// <summary>
    /// Like FindDynamicObject, but after the first child and path it applies a second index and
    /// path (args 3 and 4) under that result.
    /// </summary>
    void FindNestedDynamicObject(params object[] args)
    {
        int find1 = (int)args[0];
        string find2 = (string)args[1];
        GameObject obj = (GameObject)args[2];

        Transform parent = obj.FindChild<Transform>(currentStep.ComponentPath);
        if (parent.childCount <= find1)
            return;

        Transform child = parent.GetChild(find1);
        RectTransform rect = null;
        if (string.IsNullOrEmpty(find2))
        {
            rect = child.gameObject.transform as RectTransform;
        }
        else
        {
            rect = child.gameObject.FindChild<RectTransform>(find2);
        }
        if (rect == null)
        {
            return;
        }


        // The same two locals are reused for the second level of the search.
        find1 = (int)args[3];
        find2 = (string)args[4];
        if (rect.childCount <= find1)
            return;

        Transform child2 = rect.GetChild(find1);
        RectTransform targetrect = null;
        if (string.IsNullOrEmpty(find2))
        {
            targetrect = child2.gameObject.transform as RectTransform;
        }
        else
        {
            targetrect = child2.gameObject.FindChild<RectTransform>(find2);
        }
        if (targetrect == null)
        {
            return;
        }

        if (currentStep.Force == 1 || currentStep.RepeatGuide != 0)
        {
            SetForceClickTarget(targetrect);
        }

        TimerManager.AddDelayTimer(SetEffectDelayTimerKey + currentStep.GuideID, 0.02f, SetEffectTarget, targetrect);

        TimerManager.Destroy(FindDynamicTimerKey + currentStep.GuideID);
    }

    void StickGuide()
    {
        // The joystick is looked up by the name stick, and the threshold is CallbackArgs parsed as
        // an integer distance.
        joy = VCAnalogJoystickBase.GetInstance("stick");
        joyOverDistance = UtilTools.IntParse(currentStep.CallbackArgs);


        if (!UIManager.HasPanel<GuidePanel>())
        {
            UIManager.CreatePanel<GuidePanel>();
        }

        UIManager.CallPanelFunc<GuidePanel>(OnGuidePanelOpen);

        TimerManager.AddTimerRepeat(JoyCheckDelayTimerKey + currentStep.GuideID, 0.2f, CheckJoyGuide);
    }

    void OnGuidePanelOpen(PanelLogic panel, params object[] args)
    {
        if (panel == null)
            return;

        (panel as GuidePanel).StickGuide();
    }

    /// <summary>
    /// Every 0.2 seconds it compares the world positions of the joystick base and knob. Dragging
    /// past the threshold ends the step and stops this timer.
    /// </summary>
    void CheckJoyGuide(params object[] args)
    {
        if (joy != null)
        {
            if (Vector2.Distance(joy.basePart.transform.position, joy.movingPart.transform.position) > joyOverDistance)
            {
                OnStepOver();
                TimerManager.Destroy(JoyCheckDelayTimerKey + currentStep.GuideID);
            }
        }
        else
        {
            // The joystick may not exist yet, so it is looked up again on each tick until found.
            joy = VCAnalogJoystickBase.GetInstance("stick");
        }
    }

    void MoveGuide()
    {
        // CallbackArgs must have exactly four comma parts, or no check is registered; only the
        // first three are read, as x, y and z.
        string[] param = currentStep.CallbackArgs.Split(',');
        if (param.Length != 4)
        {
            return;
        }

        TimerManager.Destroy(CheckTerrainWalkableData + currentStep.GuideID);

        moveTarget.x = UtilTools.FloatParse(param[0]);
        moveTarget.y = UtilTools.FloatParse(param[1]);
        moveTarget.z = UtilTools.FloatParse(param[2]);
        // The check is named GuideID_Step, for example 5_2 for guide 5 step 2, and is registered
        // with 3.0f.
        CheckPosManager.OnGuideAddCheck(moveTarget, UtilTools.StringBuilder(currentStep.GuideID, "_", currentStep.Step), 3.0f);
    }

    void OnMoveTargetEffect(params object[] args)
    {
    }

    public void RotateCameraGuide()
    {
        if (!UIManager.HasPanel<GuidePanel>())
        {
            UIManager.CreatePanel<GuidePanel>();
        }
        UIManager.CallPanelFunc<GuidePanel>(OnGuidePanelOpenForCameraRotate);

        cameraScript = Instance.Get<FirstPersonCameraControl>();

        // The threshold in CallbackArgs is parsed once and handed to each tick of
        // CheckCameraRotate as args[0].
        TimerManager.AddTimerRepeat(CheckRotateCameraOver + currentStep.GuideID, 0.2f, CheckCameraRotate, UtilTools.FloatParse(currentStep.CallbackArgs));
    }

    public void ScaleCameraGuide()
    {
        if (!UIManager.HasPanel<GuidePanel>())
        {
            UIManager.CreatePanel<GuidePanel>();
        }

        UIManager.CallPanelFunc<GuidePanel>(OnGuidePanelOpenForCameraScale);

        cameraScript = Instance.Get<FirstPersonCameraControl>();

        // Same pattern as camera rotation, but the check compares camera Distance instead of
        // Rotation.
        TimerManager.AddTimerRepeat(CheckScaleCameraOver + currentStep.GuideID, 0.2f, CheckCameraScale, UtilTools.FloatParse(currentStep.CallbackArgs));
    }

    public void ImageGuide()
    {
        if (!UIManager.HasPanel<GuidePanel>())
        {
            UIManager.CreatePanel<GuidePanel>();
        }


        UIManager.CallPanelFunc<GuidePanel>(OnGuidePanelOpenForGuideImage);
    }

    void OnGuidePanelOpenForCameraRotate(PanelLogic panel, params object[] args)
    {
        if (panel == null)
            return;

        (panel as GuidePanel).RotateCameraGuide();
    }

    void OnGuidePanelOpenForCameraScale(PanelLogic panel, params object[] args)
    {
        if (panel == null)
            return;

        (panel as GuidePanel).ScaleCameraGuide();
    }

    void OnGuidePanelOpenForGuideImage(PanelLogic panel, params object[] args)
    {
        if (panel == null)
            return;

        GuidePanel gp = panel as GuidePanel;
        gp.BindStepOverBtn(OnStepOver);
        // CallbackArgs is passed as the image identifier, and the step ends only through the
        // step-over button.
        gp.BindGuideImage(currentStep.CallbackArgs);
    }

    void CheckCameraRotate(params object[] args)
    {
        //重新获取摄像机
        if (cameraScript == null)
        {
            cameraScript = Instance.Get<FirstPersonCameraControl>();
            if (cameraScript == null)
            {
                return;
            }
        }

        if (ObjectManager.mRole != null && ObjectManager.mRole.IsRoleReady)
        {
            // The start angle is taken on the first tick with a ready role. If the angle really is
            // 0 it is taken again on the next tick. Example: start 30, threshold 45, current 80
            // gives |30-80| = 50 > 45, so the step ends.
            if (startRotate == 0)
            {
                startRotate = cameraScript.Rotation;
            }

            float arg = (float)args[0];
            if (arg < Math.Abs(startRotate - cameraScript.Rotation))
            {
                OnStepOver();
                // Cleared so a later guide in this container fetches the camera again.
                cameraScript = null;
                TimerManager.Destroy(CheckRotateCameraOver + currentStep.GuideID);
            }
        }
    }

    void CheckCameraScale(params object[] args)
    {
        //重新获取摄像机
        if (cameraScript == null)
        {
            cameraScript = Instance.Get<FirstPersonCameraControl>();
            if (cameraScript == null)
            {
                return;
            }
        }

        if (ObjectManager.mRole != null && ObjectManager.mRole.IsRoleReady)
        {
            // Same zero-as-unset rule as rotation. Example: start distance 10, threshold 2,
            // current 12.5 gives 2.5 > 2, so the step ends.
            if (startScale == 0)
            {
                startScale = cameraScript.Distance;
            }

            float arg = (float)args[0];
            if (arg < Math.Abs(startScale - cameraScript.Distance))
            {
                OnStepOver();
                cameraScript = null;
                TimerManager.Destroy(CheckScaleCameraOver + currentStep.GuideID);
            }
        }
    }
    /// <summary>
    /// 单步完成调用
    /// </summary>
    public void OnStepOver()
    {
        if (mGuideOverCallBack != null)
            mGuideOverCallBack();
    }

    /// <summary>
    /// Overload with the Toggle.onValueChanged signature; the toggle value is ignored.
    /// </summary>
    public void OnStepOver(bool result)
    {
        if (mGuideOverCallBack != null)
            mGuideOverCallBack();
    }
    /// <summary>
    /// 引导步骤移除時候的一些操作
    /// </summary>
    public void OnRemove()
    {
        // Same condition as SetForceClickTarget, so forced panel state is released only by steps
        // that set it.
        if (currentStep.Force == 1 || currentStep.RepeatGuide != 0)
        {
            UIManager.DelGuidePanel();

            if (guideNotClosePanel != null)
            {
                for (int i = 0; i < guideNotClosePanel.Length; i++)
                {
                    UIManager.DelGuideNotHidePanel(guideNotClosePanel[i]);
                }
            }
        }

        int effectCount = 0;
        // Only the step that lowers the shared count to zero destroys its own effect and drops the
        // key; other users keep the object.
        if (effectDic.TryGetValue(BuildEffectDicKey(currentStep), out effectCount))
        {
            --effectCount;
            effectDic[BuildEffectDicKey(currentStep)] = effectCount;
            if (effectCount == 0)
            {
                if (btnEffect != null)
                {
                    EffectControl.DestroyEffect(btnEffect);
                    btnEffect = null;
                }

                effectDic.Remove(BuildEffectDicKey(currentStep));
            }
        }

        joy = null;

        if (targetUI != null)
        {
            // Repeats the Button, child Button, Toggle search from WaitFrameEnd to detach
            // OnStepOver from the same control.
            if (string.IsNullOrEmpty(currentStep.IsIntroduce))
            {
                Button target = targetUI.GetComponent<Button>();
                if (target == null)
                {
                    target = targetUI.GetComponentInChildren<Button>();
                }
                if (target == null)
                {
                    var toggle = targetUI.GetComponentInChildren<Toggle>();
                    if (toggle != null)
                    {
                        toggle.onValueChanged.RemoveListener(OnStepOver);
                    }
                    LogSystem.Log(targetUI.name + "Do Not Have Button! Add a Temp Button Component!");
                }
                else
                {
                    var toggle = targetUI.GetComponentInChildren<Toggle>();
                    if (toggle != null)
                    {
                        toggle.onValueChanged.RemoveListener(OnStepOver);
                    }
                    else
                    {
                        target.onClick.RemoveListener(OnStepOver);
                    }


                    if (tempAddBtn != null)
                    {
                        // Removes the Button added at runtime by WaitFrameEnd.
                        UnityEngine.Object.Destroy(tempAddBtn.GetComponent<Button>());
                    }
                }
            }

            targetUI = null;
        }

        var gp = UIManager.GetPanelScript<GuidePanel>();
        // Guide 11 is the one exception, and its guide panel children are left visible.
        if (gp != null && currentStep.GuideID != 11)
        {
            gp.HideChilds();
        }

        UIManager.OnPanelClose.RemoveCalls(OnStepReset);
        

        var pmp = UIManager.GetPanelScript<PlayerMainPanel>();
        if (pmp != null)
        {
            pmp.onHideFucPanel.RemoveCalls(OnMainPanelStepReset);
        }

        DestoryAllTimer();

        // Null marks the container as removed; OnTargetPanelOpen, WaitFrameEnd, OnUIEffectedLoaded
        // and OnMainPanelStepReset return early on it.
        currentStep = null;
    }

    public void OnStepReset(object[] args)
    {
        // A non-empty DontReset keeps the guide running when panels close.
        if (!string.IsNullOrEmpty(currentStep.DontReset))
        {
            return;
        }

        // args[0] is the closed panel's name; only the step's own panel triggers the exit message,
        // sent with 2 and the guide id.
        var panelname = (string)args[0];
        if (panelname.Equals(currentStep.PanelScript))
        {
            //当前步骤的panel被关闭，则引导退出
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUIDE, 2, currentStep.GuideID);
        }
    }

    public void OnMainPanelStepReset(object[] args)
    {
        if (currentStep == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(currentStep.DontReset))
        {
            return;
        }

        // Hiding the main function panel ends the guide only for steps other than step 1 whose
        // panel is PlayerMainPanel.
        if (currentStep.Step != 1 && !string.IsNullOrEmpty(currentStep.PanelScript) && currentStep.PanelScript.Equals("PlayerMainPanel"))
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUIDE, 2, currentStep.GuideID);
        }
    }

    public void OnSceneChange(object[] args)
    {

    }
}
