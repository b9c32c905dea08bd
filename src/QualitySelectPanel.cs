/*
 * Lets the player pick a picture quality no higher than the one SystemSetting recommends. On open
 * it reads the current quality into curGameQuality. RefreshUI then marks the recommended level,
 * fades the buttons above it and places the selected marker on the current level. A click on a
 * level above the recommendation shows a prompt and changes nothing. Any other click resets the
 * role count and image-effect switch for that level and hides the panel, and OnClose writes
 * curGameQuality to SystemSetting.ImageQuality.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 画质选择界面
/// </summary>
public class QualitySelectPanel : PanelLogic
{
    private Text textContent;
    private Button btnLevelHigh;
    private Button btnLevelMid;
    private Button btnLevelLow;
    private Button btnLevelSuperLow;
    private Transform recommendGo;
    private Transform selectGo;

    /// <summary>
    /// Recommended quality, set in RefreshUI; it is the upper limit checked in OnClickBtn.
    /// </summary>
    private GameQuality gameQuality = GameQuality.NONE;
    /// <summary>
    /// Quality marked as selected and committed on close, so closing without a choice keeps the
    /// value read on open.
    /// </summary>
    private GameQuality curGameQuality = GameQuality.NONE;

    public QualitySelectPanel() : base("QualitySelectPanel")
    {
    }

    /// <summary>
    /// 初始化界面
    /// </summary>
    protected override void OnInit()
    {
        base.OnInit();
        SystemSetting.First = false;
        textContent = gameObject.FindChild<Text>("Root/Content");

        btnLevelHigh = gameObject.FindChild<Button>("Root/ButtonBG/High");
        btnLevelMid = gameObject.FindChild<Button>("Root/ButtonBG/Mid");
        btnLevelLow = gameObject.FindChild<Button>("Root/ButtonBG/Low");
        btnLevelSuperLow = gameObject.FindChild<Button>("Root/ButtonBG/SuperLow");

        recommendGo = gameObject.FindChild<Transform>("Root/ButtonBG/Recommend");
        selectGo = gameObject.FindChild<Transform>("Root/ButtonBG/Selected");
        // Draws the selected marker at this panel's uiFlag order.
        selectGo.GetChild(0).GetChild(0).GetComponent<UIDepth>().order = uiFlag;
        selectGo.gameObject.SetActive(false);

        #region 点击事件绑定
        BindButton(btnLevelHigh, () =>
        {
            OnClickBtn(GameQuality.HIGH);
        }, UIBase.ButtonAniType.shake, true, 0.5f);
        BindButton(btnLevelMid, () =>
        {
            OnClickBtn(GameQuality.MIDDLE);
        }, UIBase.ButtonAniType.shake, true, 0.5f);
        BindButton(btnLevelLow, () =>
        {
            OnClickBtn(GameQuality.LOW);
        }, UIBase.ButtonAniType.shake, true, 0.5f);
        BindButton(btnLevelSuperLow, () =>
        {
            OnClickBtn(GameQuality.SUPER_LOW);
        }, UIBase.ButtonAniType.shake, true, 0.5f);
        BindButton(gameObject.FindChild<Button>("CloseBtn"), HideSelf, UIBase.ButtonAniType.none);
        BindButton(gameObject.FindChild<Button>("BGItem3/CloseBtn"), HideSelf);
        #endregion
    }
    
    /// <summary>
    /// 打开界面
    /// </summary>
    /// <param name="showParams">参数</param>
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        curGameQuality = SystemSetting.ImageQuality;
        RefreshUI();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        SystemSetting.ImageQuality = curGameQuality;
    }

    private void RefreshUI()
    {
        gameQuality = SystemSetting.GetRecommendQuality();
        switch (gameQuality)
        {
            case GameQuality.SUPER_LOW:
                recommendGo.AttachTo(btnLevelSuperLow.transform, true);
                recommendGo.gameObject.SetActive(true);
                // Levels above the recommendation get their image alpha set to 1/255, which is
                // nearly invisible. With SUPER_LOW recommended, that means High, Mid and Low.
                btnLevelHigh.gameObject.FindChild<Image>("Image").color = new Color(1, 1, 1, 1.0f / 255f);
                btnLevelMid.gameObject.FindChild<Image>("Image").color = new Color(1, 1, 1, 1.0f / 255f);
                btnLevelLow.gameObject.FindChild<Image>("Image").color = new Color(1, 1, 1, 1.0f / 255f);
                BindText(textContent, TextManager.GetUIString("QualitySettingTipSL"));
                break;
            case GameQuality.LOW:
                recommendGo.AttachTo(btnLevelLow.transform, true);
                recommendGo.gameObject.SetActive(true);
                btnLevelHigh.gameObject.FindChild<Image>("Image").color = new Color(1, 1, 1, 1.0f / 255f);
                btnLevelMid.gameObject.FindChild<Image>("Image").color = new Color(1, 1, 1, 1.0f / 255f);
                BindText(textContent, TextManager.GetUIString("QualitySettingTipL"));
                break;
            case GameQuality.MIDDLE:
                recommendGo.AttachTo(btnLevelMid.transform, true);
                recommendGo.gameObject.SetActive(true);
                btnLevelHigh.gameObject.FindChild<Image>("Image").color = new Color(1, 1, 1, 1.0f / 255f);
                BindText(textContent, TextManager.GetUIString("QualitySettingTipM"));
                break;
            case GameQuality.HIGH:
                recommendGo.AttachTo(btnLevelHigh.transform, true);
                recommendGo.gameObject.SetActive(true);
                BindText(textContent, TextManager.GetUIString("QualitySettingTipH"));
                break;
            // With no recognised recommendation, neither the marker nor the tip text is shown.
            default:
                recommendGo.gameObject.SetActive(false);
                textContent.gameObject.SetActive(false);
                break;
        }
        // Position and scale are set after re-parenting, so the marker lands at the same spot on
        // whichever button it was attached to.
        recommendGo.GetComponent<RectTransform>().anchoredPosition = new Vector2(42f, 107f);
        recommendGo.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
        // Marks the current quality without a click, so no settings change and the panel stays
        // open.
        OnClickBtn(SystemSetting.ImageQuality, false);
    }
    
    private void OnClickBtn(GameQuality quality, bool bClick = true)
    {
        // Relies on the enum order of GameQuality. With MIDDLE recommended, clicking HIGH shows
        // the prompt and returns before the marker moves. The same happens when RefreshUI passes a
        // saved quality above the recommendation.
        if (quality > gameQuality)
        {
            SystemPrompt.ShowMsgBox(TextManager.GetUIString("SystemPrompt_UI00031"), TextManager.GetUIString("QualitySettingTips"));
            return;
        }

        selectGo.gameObject.SetActive(true);
        // Only a real click resets the role count to the level's default. It also sets the image
        // effect off for SUPER_LOW and on for the other levels.
        if (bClick) SystemSetting.ScreenCount = SystemSetting.GetDefaultScreenCount(quality);
        switch (quality)
        {
            case GameQuality.SUPER_LOW:
                selectGo.AttachTo(btnLevelSuperLow.transform, true);
                if (bClick) SystemSetting.ImageEffectSwitch = false;
                break;
            case GameQuality.LOW:
                selectGo.AttachTo(btnLevelLow.transform, true);
                if (bClick) SystemSetting.ImageEffectSwitch = true;
                break;
            case GameQuality.MIDDLE:
                selectGo.AttachTo(btnLevelMid.transform, true);
                if (bClick) SystemSetting.ImageEffectSwitch = true;
                break;
            case GameQuality.HIGH:
                selectGo.AttachTo(btnLevelHigh.transform, true);
                if (bClick) SystemSetting.ImageEffectSwitch = true;
                break;
            default:
                break;
        }
        curGameQuality = quality;
        // A click closes the panel at once, and OnClose then commits curGameQuality.
        if (bClick)
        {
            HideSelf();
        }
    }
}
