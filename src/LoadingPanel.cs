/*
 * Loading screen that shows a random background and tip, then polls
 * GameSceneManager.mfSceneProgress on a repeating timer to drive the percentage text and slider.
 * MineHide stops that timer and marks the panel as not showing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : PanelLogic
{
    public const string Name = "LoadingPanel";

    private Image m_Back;
    private Text m_Content;
    private Text m_RateText;
    private Slider m_ProgressBar;

    public LoadingPanel()
        : base("LoadingPanel")
    { }

    protected override void OnInit()
    {
        m_Back = gameObject.FindChild<Image>("back");
        m_Content = gameObject.FindChild<Text>("content");
        m_RateText = gameObject.FindChild<Text>("rate");
        m_ProgressBar = gameObject.FindChild<Slider>("Slider");
    }

    protected override void OnOpen(object[] showParams)
    {
        // Integer Random.Range excludes its maximum, so backIndex is 1 to 5 and txtIndex below is
        // 1 to 29.
        int backIndex = UnityEngine.Random.Range(1, 6);
        BindImage(m_Back, ResourceDefine.UITexPath + "BackGrounds/loadingbeijing_" + backIndex, null);
        UpdateLoadingBar(0f);
        int txtIndex = UnityEngine.Random.Range(1, 30);
        // Pads the key to three digits: 7 gives loadingtips_007 and 12 gives loadingtips_012.
        if (txtIndex < 10)
        {
            m_Content.text = TextManager.GetUIString("loadingtips_00" + txtIndex);
        }
        else
        {
            m_Content.text = TextManager.GetUIString("loadingtips_0" + txtIndex);
        }
        // The timer is keyed by Name so that MineHide can destroy it with the same key.
        TimerManager.AddTimerRepeat(LoadingPanel.Name, 0, OnLoadingBar);
    }

    protected override void OnClose(bool pushSelf = true)
    {

    }
    private void OnLoadingBar(params object[] args)
    {
        float fProgress = GameSceneManager.mfSceneProgress;
        // The cast truncates, so a progress of 0.456 shows as 45%.
        m_RateText.text = string.Format("{0}%", (int)(fProgress * 100));
        m_ProgressBar.value = fProgress;
    }
    public void UpdateLoadingBar(float value)
    {
        m_RateText.text = string.Format("{0}%", (int)(value * 100));
        m_ProgressBar.value = value;
    }

    public void MineHide()
    {
        TimerManager.Destroy(LoadingPanel.Name);
        isShowing = false;
        if (m_Back != null)
        {
            m_Back.material = null;
        }
    }
}
