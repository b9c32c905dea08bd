using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The launch and update screen ("UpdateUI"): a back panel with the logo, an info line, a progress
/// slider and a message box with one or two buttons. It registers itself with Instance so that the
/// updaters can reach it, and goes away when the game enters the login stage (OnEntryGame).
/// </summary>
public class GuideUI : MonoBehaviour
{
    /// <summary>Button layouts of ShowMsgBox.</summary>
    public static class BoxType
    {
        public const int SingleBtn = 1;
        public const int DoubleBtn = 2;
    }

    /// <summary>While set, the slider creeps towards the end by itself (preloading has no progress).</summary>
    public bool BStartUpdateSlider = false;

    private GameObject mBackPanel;
    private GameObject mLogo;
    private Text mInfo;
    private Slider mProgress;
    private GameObject mMsgBox;
    private Text mMsgContent;
    private Button mBtn1;
    private Button mBtn2;
    private Action mOnBtn1;
    private Action mOnBtn2;

    void Awake()
    {
        Instance.Set(this);
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (Instance.Contains<GuideUI>() && ReferenceEquals(Instance.Get<GuideUI>(), this))
            Instance.Clean<GuideUI>();
    }

    private static GameObject NewChild(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    private static Text NewText(string name, Transform parent)
    {
        Text text = NewChild(name, parent).AddComponent<Text>();
        text.text = string.Empty;
        return text;
    }

    private Button NewButton(string name, Transform parent, bool first)
    {
        GameObject go = NewChild(name, parent);
        go.AddComponent<Image>();
        Button btn = go.AddComponent<Button>();
        NewText("Text", go.transform);
        btn.onClick.AddListener(() => OnClickBtn(first));
        return btn;
    }

    /// <summary>Builds the screen: back panel, logo, info line, progress and the hidden message box.</summary>
    public void CreateBackPanel()
    {
        if (mBackPanel != null)
            return;
        if (GetComponent<Canvas>() == null)
            gameObject.AddComponent<Canvas>();
        mBackPanel = NewChild("BackPanel", transform);
        mBackPanel.AddComponent<Image>();
        mLogo = NewChild("Logo", mBackPanel.transform);
        mLogo.AddComponent<Image>();
        mLogo.SetActive(false);
        mInfo = NewText("Info", mBackPanel.transform);
        mProgress = NewChild("Progress", mBackPanel.transform).AddComponent<Slider>();
        mProgress.minValue = 0f;
        mProgress.maxValue = 1f;
        mProgress.value = 0f;
        mMsgBox = NewChild("MsgBox", transform);
        mMsgContent = NewText("Content", mMsgBox.transform);
        mBtn1 = NewButton("Btn1", mMsgBox.transform, true);
        mBtn2 = NewButton("Btn2", mMsgBox.transform, false);
        mMsgBox.SetActive(false);
    }

    /// <summary>Shows the logo for the given seconds.</summary>
    public IEnumerator ShowLogo(float seconds)
    {
        CreateBackPanel();
        mLogo.SetActive(true);
        yield return new WaitForSeconds(seconds);
    }

    public void HideLogo()
    {
        if (mLogo != null)
            mLogo.SetActive(false);
    }

    public void ShowInfo(string info)
    {
        CreateBackPanel();
        mInfo.text = info ?? string.Empty;
        LogSystem.Log("[UpdateUI] ", info);
    }

    /// <summary>Shows the update text of the given Config word key on the screen, if there is one.</summary>
    public static void ShowProgressInfo(string key)
    {
        if (Instance.Contains<GuideUI>())
            Instance.Get<GuideUI>().ShowInfo(Config.GetUdpateLangage(key));
    }

    public void ShowProgressRate(float finish, float total)
    {
        CreateBackPanel();
        BStartUpdateSlider = false;
        mProgress.value = total > 0f ? Mathf.Clamp01(finish / total) : 0f;
    }

    /// <summary>
    /// Shows the message box: type BoxType.SingleBtn shows btn1 only, DoubleBtn both. A click
    /// hides the box and calls that button's action.
    /// </summary>
    public void ShowMsgBox(int type, string content, string btn1, string btn2, Action onBtn1, Action onBtn2 = null)
    {
        CreateBackPanel();
        mMsgContent.text = content ?? string.Empty;
        mBtn1.GetComponentInChildren<Text>(true).text = btn1 ?? string.Empty;
        mBtn2.GetComponentInChildren<Text>(true).text = btn2 ?? string.Empty;
        mBtn2.gameObject.SetActive(type == BoxType.DoubleBtn);
        mOnBtn1 = onBtn1;
        mOnBtn2 = onBtn2;
        mMsgBox.SetActive(true);
        LogSystem.Log("[UpdateUI] message: ", content);
    }

    private void OnClickBtn(bool first)
    {
        Action action = first ? mOnBtn1 : mOnBtn2;
        mOnBtn1 = null;
        mOnBtn2 = null;
        mMsgBox.SetActive(false);
        if (action != null)
            action();
    }

    /// <summary>The game has reached the login stage: the launch screen is no longer needed.</summary>
    public void OnEntryGame()
    {
        BStartUpdateSlider = false;
        Destroy(gameObject);
    }

    void Update()
    {
        if (BStartUpdateSlider && mProgress != null && mProgress.value < 0.99f)
            mProgress.value = Mathf.Min(0.99f, mProgress.value + Time.deltaTime * 0.2f);
    }
}
