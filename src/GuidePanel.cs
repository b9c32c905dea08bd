/*
 * Draws tutorial overlays over the game UI. These are six directional hint bubbles plus a middle
 * one, a character speech box, gesture animations for the joystick and camera, a skip button, a
 * guide image, and a forced-guide click target. SetForceGuideTarget records the guide, stops the
 * player's movement and joystick input, and places the click target over a given RectTransform;
 * Update keeps it there each frame while a target is set. Taps on the four mask buttons around the
 * target count as wrong clicks in ShowForceTargetEff. The third wrong click shows a skip hint and
 * the fourth sends the guide message to the server. OnClose, which HideChilds also runs, hides
 * every overlay and re-enables the joystick if a target was set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System;

public class GuidePanel : PanelLogic
{
    public GuidePanel(string name) : base("GuidePanel")
    {
    }

    /// <summary>
    /// True only while clickTarget is active in the hierarchy. SetForceGuideTarget with
    /// showClickTarget false leaves this false even though input is locked.
    /// </summary>
    public bool isInForceGuide { get { return clickTarget.gameObject.activeInHierarchy; } }

    public void HideChilds()
    {
        // Runs the same reset as closing, with pushSelf false.
        OnClose(false);
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

        // Restores the joystick visibility that StickGuide turned off.
        if (vCAnalogJoystickUgui != null)
        {
            vCAnalogJoystickUgui.visibleWhenNotActive = true;
        }

        stickAni.SetActive(false);
        box.SetActive(false);
        rotateCameraAni.SetActive(false);
        scaleCameraAni.SetActive(false);
        textTarget.SetActive(false);
        for (int i = 0; i < contants.Length; i++)
        {
            contants[i].transform.parent.gameObject.SetActive(false);
        }

        stepOverButton.onClick.RemoveAllListeners();
        stepOverButton.gameObject.SetActive(false);
        guideImage.gameObject.SetActive(false);
        clickTarget.gameObject.SetActive(false);

        // The joystick is re-enabled only when SetForceGuideTarget had disabled it. The check must
        // run before _TargetTransform is cleared, and clearing it also stops the tracking in
        // Update.
        if (_TargetTransform != null)
        {
            UIManager.SetJoyStickState(true);
        }
        _TargetTransform = null;
    }
    Text[] contants;
    Text middleContant;
    GameObject box;
    Text girlText;

    GameObject textTarget;
    Button stepOverButton;
    Image guideImage;

    /// <summary>
    /// 强制指引特效
    /// </summary>
    RectTransform clickEff;
    /// <summary>
    /// 强制指引点击点
    /// </summary>
    RectTransform clickTarget;

    protected override void OnInit()
    {
        // The index of each bubble is the dir code used by SetContant: 0 TL, 1 TR, 2 ML, 3 MR, 4
        // BL, 5 BR.
        contants = new Text[6];
        isplayerEff = false;
        contants[0] = Extensions.FindChild<Text>(gameObject, "TL/Text");
        contants[1] = Extensions.FindChild<Text>(gameObject, "TR/Text");

        contants[2] = Extensions.FindChild<Text>(gameObject, "ML/Text");
        contants[3] = Extensions.FindChild<Text>(gameObject, "MR/Text");

        contants[4] = Extensions.FindChild<Text>(gameObject, "BL/Text");
        contants[5] = Extensions.FindChild<Text>(gameObject, "BR/Text");

        clickEff = Extensions.FindChild<RectTransform>(gameObject, "ClickEff");
        

        stickAni = Extensions.FindChild(gameObject, "StickAni");
        rotateCameraAni = Extensions.FindChild(gameObject, "RotateCameraAni");
        scaleCameraAni = Extensions.FindChild(gameObject, "ScaleCameraAni");

        middleContant = Extensions.FindChild<Text>(gameObject, "MiddleContant");
        box = Extensions.FindChild(gameObject, "Box");
        girlText = Extensions.FindChild<Text>(gameObject, "GirlText");
        textTarget = Extensions.FindChild(gameObject, "TextTarget");
        stepOverButton = Extensions.FindChild<Button>(gameObject, "StepOverButton");
        guideImage = Extensions.FindChild<Image>(gameObject, "GuideImage");

        clickTarget = Extensions.FindChild<RectTransform>(gameObject, "ClickTarget");

        // Mask1 to Mask4 all call ShowForceTargetEff, so a tap on any of them counts as a wrong
        // click.
        for (int i = 0; i < 4; i++)
        {
            Button btnMask = Extensions.FindChild<Button>(gameObject, "Mask" + (i + 1));
            BindButton(btnMask, ShowForceTargetEff, ButtonAniType.none, false);
        }
    }


    GameObject stickAni;
    GameObject rotateCameraAni;
    GameObject scaleCameraAni;

    private bool isplayerEff;
    readonly string WAITFORCEEFF = "WaitForceEff";

    /// <summary>
    /// 显示强制指引的播放特效
    /// </summary>
    public void ShowForceTargetEff()
    {
        // While the effect plays, taps are neither counted nor answered. With count 1 or 2 the
        // effect plays; at 3 the skip text also shows; from 4 on the guide message with guideID is
        // sent and no effect plays.
        if (isplayerEff) return;
        errorClickCount++;

        //点击错误3次提示
        if (errorClickCount == 3)
        {
            SystemText.ShowNoneSystemText(TextManager.GetString("GuideSkip"), true);
            isplayerEff = true;
        }
        //点击错误超过3次直接跳过
        else if (errorClickCount > 3)
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUIDE, 0, guideID);
            isplayerEff = false;
        }
        else
        {
            isplayerEff = true;
        }

        if (isplayerEff)
        {
            clickEff.gameObject.SetActive(true);
            // Stop any scale tween still running from the previous wrong click before restarting
            // it.
            clickEff.DOKill();

            clickEff.sizeDelta = clickTarget.rect.size;

            var same = GetComponent<Canvas>();

            Vector2 pos = Vector2.zero;

            RectTransformUtility.ScreenPointToLocalPointInRectangle(same.transform as RectTransform, Input.mousePosition,
               same.worldCamera, out pos);

            clickEff.anchoredPosition = pos;

            // The effect starts at six times its scale over clickTarget and shrinks to 1 over a
            // duration of 1. Completion hides it and clears isplayerEff, so the next wrong tap is
            // counted.
            clickEff.localScale = Vector3.one * 6;
            clickEff.anchoredPosition = clickTarget.anchoredPosition;
            clickEff.DOScale(Vector3.one, 1).OnComplete(() =>
            {
                clickEff.gameObject.SetActive(false);
                isplayerEff = false;
            });

            // After a delay of 0.5, the effect asset is loaded and attached under clickTarget by
            // OnEffectedLoaded.
            TimerManager.AddDelayTimer(WAITFORCEEFF,0.5f, (args)=>
            {
                Instance.Get<EffectControl>().LoadEffectAsset("EUI_Unlock004", OnEffectedLoaded);
            });
        }
    }

    void OnEffectedLoaded(object[] args)
    {
        // args[0] is the loaded effect object. It is attached only if clickTarget still exists.
        GameObject eff = args[0] as GameObject;
        if (clickTarget != null)
        {
            Extensions.AttachTo(eff.transform, clickTarget, true);
        }
    }

    public void StickGuide()
    {
        var panel = UIManager.GetPanelScript<PlayerMainPanel>();
        // The result is used without a null check, so PlayerMainPanel must be open when this runs.
        vCAnalogJoystickUgui = Extensions.FindChild<VCAnalogJoystickUgui>(panel.gameObject, "AnalogJoystick");

        vCAnalogJoystickUgui.visibleWhenNotActive = false;

        stickAni.SetActive(true);
    }

    public void RotateCameraGuide()
    {
        rotateCameraAni.SetActive(true);
    }

    public void ScaleCameraGuide()
    {
        scaleCameraAni.SetActive(true);
    }


    /// <summary>
    /// tip is a text key. Anchors is "minX,minY,maxX,maxY"; for example "0,1,0,1" pins the box to
    /// the top-left corner. An empty string, or any count other than four parts, centres the
    /// anchors at 0.5,0.5. textPos is then applied relative to those anchors.
    /// </summary>
    public void SetGirlText(string tip, Vector3 textPos, string Anchors)
    {
        RectTransform rt = (RectTransform)(box.transform);
        if (string.IsNullOrEmpty(Anchors))
        {
            rt.anchorMin = new Vector2(0.5f, 0.5f);
            rt.anchorMax = new Vector2(0.5f, 0.5f);
        }
        else
        {
            string[] strs = Anchors.Split(',');
            if (strs.Length == 4)
            {
                rt.anchorMin = new Vector2(UtilTools.FloatParse(strs[0]), UtilTools.FloatParse(strs[1]));
                rt.anchorMax = new Vector2(UtilTools.FloatParse(strs[2]), UtilTools.FloatParse(strs[3]));
            }
            else
            {
                rt.anchorMin = new Vector2(0.5f, 0.5f);
                rt.anchorMax = new Vector2(0.5f, 0.5f);
            }
        }

        box.SetActive(true);
        rt.anchoredPosition3D = textPos;
        girlText.text = TextManager.GetString(tip);
    }

    /// <summary>
    /// The bubble is first put at targetPos in world space, then moved in local space by the
    /// offsets times 60. Left-column dirs move left and right-column dirs move right; top dirs add
    /// y, middle dirs add none and bottom dirs subtract y. For example, dir 4 with offsets 2 and 1
    /// moves by (-120, -60).
    /// </summary>
    public void SetContant(int dir, string tip, Vector3 targetPos, float _xoffset, float _yoffset)
    {
        textTarget.SetActive(true);

        textTarget.transform.position = targetPos;

        float xoffset = 0;
        float yoffset = 0;
        switch (dir)
        {
            case 0:
                xoffset = -_xoffset;
                yoffset = _yoffset;
                break;
            case 1:
                xoffset = _xoffset;
                yoffset = _yoffset;
                break;
            case 2:
                xoffset = -_xoffset;
                yoffset = 0;
                break;
            case 3:
                xoffset = _xoffset;
                yoffset = 0;
                break;
            case 4:
                xoffset = -_xoffset;
                yoffset = -_yoffset;
                break;
            case 5:
                xoffset = _xoffset;
                yoffset = -_yoffset;
                break;
        }

        textTarget.transform.localPosition += new Vector3(xoffset * 60f, yoffset * 60f);

        for (int i = 0; i < contants.Length; i++)
        {
            contants[i].transform.parent.gameObject.SetActive(i == dir);
        }

        if (dir >= 0 && dir < contants.Length)
        {
            contants[dir].text = TextManager.GetString(tip);
        }
        // dir 6 hides all six bubbles, adds no offset and shows the middle bubble. Any other value
        // outside 0 to 6 shows no bubble at all.
        middleContant.gameObject.SetActive(dir == 6);
        middleContant.text = TextManager.GetString(tip);
    }

    public void BindStepOverBtn(UnityAction stepOver)
    {
        stepOverButton.gameObject.SetActive(true);
        // OnClose removes this listener and hides the button again.
        BindButton(stepOverButton, stepOver);
    }

    public void BindGuideImage(string imagePath)
    {
        guideImage.gameObject.SetActive(true);
        BindImage(guideImage, imagePath);
    }

    VCAnalogJoystickUgui vCAnalogJoystickUgui;
    /// <summary>
    /// offSet is a reused buffer that GetForceGuidePos overwrites on each call.
    /// </summary>
    Vector3 offSet = new Vector3();
    RectTransform _TargetTransform;
    int guideID = 0;
    int errorClickCount = 0;

    /// <summary>
    /// errorClickCount is reset here, so the wrong-click limit applies per guide step. The stored
    /// target enables tracking in Update, and the movement stops keep the player from acting until
    /// OnClose.
    /// </summary>
    public void SetForceGuideTarget(RectTransform _transform,int _guideID,bool showClickTarget)
    {
        guideID = _guideID;
        errorClickCount = 0;
        clickTarget.gameObject.SetActive(showClickTarget);
        _TargetTransform = _transform;
        clickTarget.position = GetForceGuidePos(_transform);
        
        ObjectManager.mRole.StopMove();
        FindRoadTool.BreakAutoMove();

        var main = UIManager.GetPanelScript<PlayerMainPanel>();
        if(main!=null)
        {
            main.SetPressState(false);
        }

        VCAnalogJoystickBase vCAnalogJoystickBase = VCAnalogJoystickBase.GetInstance("stick");
        if(null!= vCAnalogJoystickBase)
        {
            vCAnalogJoystickBase.StopTouch();
        }
        UIManager.SetJoyStickState(false);
    }

    /// <summary>
    /// Moves the pivot to the centre, using the rect's width and height; with pivot 0.5 the
    /// offset is zero.
    /// </summary>
    Vector3 GetForceGuidePos(RectTransform _transform)
    {
        // For example, pivot (0,0), rect 200x100 and lossyScale 1 give an offset of (100,50),
        // which is the world position of the rect's centre. The call also copies the target's
        // sizeDelta onto clickTarget.
        offSet.x = (0.5f - _transform.pivot.x) * _transform.rect.width * _transform.lossyScale.x;
        offSet.y = (0.5f - _transform.pivot.y) * _transform.rect.height * _transform.lossyScale.y;
        clickTarget.sizeDelta = _transform.sizeDelta;

        return _transform.position + offSet;
    }

    /// <summary>
    /// Re-places clickTarget each frame when the target has moved more than 0.1 from it, so the
    /// target keeps matching a RectTransform that scrolls or animates.
    /// </summary>
    private void Update()
    {
        //当clickTarget被激活时需要判定位置
        if (_TargetTransform != null && Vector2.Distance(clickTarget.position, GetForceGuidePos(_TargetTransform)) > 0.1f)
        {
            clickTarget.position = GetForceGuidePos(_TargetTransform);
        }
    }
}
