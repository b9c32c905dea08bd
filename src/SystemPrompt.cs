/*
 * Shows a modal message box with a title, a content line and one or two buttons, driven by a
 * PromptType held in m_promptData. ShowMsgBox first dismisses any open prompt, fills a pooled
 * PromptType and hands it through UIManager.CallPanelFunc to CreateSystemPromptCallback, which
 * calls UpdateContent. UpdateContent binds the optional backdrop close, starts an optional
 * countdown, then CalculateChildPos sets the texts and places the buttons by style. A click runs
 * the matching callback with the prompt data and hides the panel. OnClose returns the data to the
 * pool, re-enables the joystick and stops the countdown; WaitMessageBox wraps all of this in a
 * coroutine.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System;

public class SystemPrompt : PanelLogic
{
    /// <summary>
    /// The values match PromptType.top, which sets layer to 5 when true and 3 when false.
    /// </summary>
    public enum PromptLayer { SystemMessage = 3, team = 5 }
    /// <summary>
    /// Read by every handler below; OnClose disposes it back to the pool.
    /// </summary>
    PromptType m_promptData;

    Text labTitle;
    Text labContent;

    Text sureText;
    Text cancelText;
    Button btnSure;
    Button btnCancel;
    GameObject ani;

    public SystemPrompt() : base("SystemPrompt")
    {
    }

    protected override void OnInit()
    {
        BindObjs();
    }

    void BindObjs()
    {
        labTitle = GetText("title");
        labContent = GetText("content");
        sureText = GetText("sureText");
        cancelText = GetText("cancelText");
        btnSure = GetButton("sure");
        btnCancel = GetButton("cancel");

        // Both buttons share one shake animation type; the handlers read m_promptData when
        // clicked.
        BindButton(btnSure, OnSureClick, ButtonAniType.shake);
        BindButton(btnCancel, OnCancelClick, ButtonAniType.shake);

        ani = gameObject.FindChild("TweenRoot");
    }

    protected override void OnOpen(params object[] arge)
    {
        // With no arguments the previous m_promptData is kept, and CalculateChildPos does nothing
        // if it is null.
        if (arge.Length > 0)
        {
            m_promptData = arge[0] as PromptType;
        }

        CalculateChildPos();

        //动画播放
        PlayDotween(ani);

        // Disabled for as long as the prompt is open; OnClose turns it back on.
        UIManager.SetJoyStickState(false);
    }

    protected void PlayDotween(GameObject go)
    {
        Resources.Load(string.Empty);

        // Each scale step starts in the previous step's OnComplete: 0.9 over 0.05s, 0.95 over
        // 0.05s, 0.9 over 0.05s, then 1.0 over 0.1s, a 0.25s bounce.
        go.transform.DOScale(0.9f, 0.05f).OnComplete(delegate ()
        {
            go.transform.DOScale(0.95f, 0.05f).OnComplete(delegate ()
            {
                go.transform.DOScale(0.9f, 0.05f).OnComplete(delegate ()
                {
                    go.transform.DOScale(1.0f, 0.1f);
                });
            });
        });
    }

    public void UpdateContent(object arge)
    {
        m_promptData = arge as PromptType;
        // Lets the "CloseBtn" object dismiss the prompt, firing the callback chosen by style in
        // OnClickSpaceClose.
        if (m_promptData.bSpaceCancel)
            BindButton("CloseBtn", OnClickSpaceClose, isClear: false);

        if (m_promptData.limitTimeToClose > 0)
        {
            // The "SyspromtClose" key is the one OnClose destroys. While cnt is at least 1 the
            // chosen button shows its text plus the count, e.g. cnt 3 appends "(3)"; below 1 the
            // timeout callback runs and the panel hides.
            TimerManager.AddTimerCount("SyspromtClose", m_promptData.limitTimeToClose, (cnt, args) =>
            {
                if (cnt >= 1)
                {
                    if(m_promptData.limitTimeType == PromptType.LimitTimeType.Sure)
                    {
                        sureText.text = TextManager.GetString(m_promptData.sureText) + "(" + cnt + ")";
                    }
                    else if (m_promptData.limitTimeType == PromptType.LimitTimeType.Cancel)
                    {
                        cancelText.text = TextManager.GetString(m_promptData.cancelText) + "(" + cnt + ")";
                    }
                    
                }
                else
                {
                    if(m_promptData.limitTimeCallBack != null)
                    {
                        m_promptData.limitTimeCallBack();
                    }
                    HideSelf();
                }
            });
        }
        
        // Runs after the timer is added, so it sets the plain button labels; the count suffix
        // appears on later ticks.
        CalculateChildPos();
    }

    public void UpdateLabelContent(string text)
    {
        labContent.text = TextManager.GetString(text);
    }

    void CalculateChildPos()
    {
        if (m_promptData == null)
            return;

        // CANCEL_OK places sure at (-120,-120) and cancel at (120,-120); OK hides cancel and
        // centres sure at (0,-120). Other styles leave the title, content and buttons as they are.
        if (m_promptData.style == PromptType.Style.CANCEL_OK)
        {
            if (labTitle != null)
                labTitle.text = TextManager.GetString(m_promptData.title);

            // The title is passed through TextManager.GetString, but the content is shown exactly
            // as given.
            if (labContent != null)
                labContent.text = m_promptData.content;

            if (btnCancel != null)
                btnCancel.gameObject.SetActive(true);

            Vector3 vec = Vector3.zero;
            vec.x = -120.0f;
            vec.y = -120.0f;
            vec.z = 0.0f;
            if (btnSure != null)
                btnSure.transform.localPosition = vec;

            vec.x = 120.0f;
            vec.y = -120.0f;
            vec.z = 0.0f;
            if (btnCancel != null)
                btnCancel.transform.localPosition = vec;
        }
        else if (m_promptData.style == PromptType.Style.OK)
        {
            if (labTitle != null)
                labTitle.text = TextManager.GetString(m_promptData.title);

            if (labContent != null)
                labContent.text = m_promptData.content;

            if (btnCancel != null)
                btnCancel.gameObject.SetActive(false);

            Vector3 vec = Vector3.zero;
            vec.x = 0.0f;
            vec.y = -120.0f;
            vec.z = 0.0f;
            if (btnSure != null)
                btnSure.transform.localPosition = vec;
        }

        // Default labels are set first and replaced only by non-empty custom keys.
        sureText.text = TextManager.GetUIString("CampPanel_Sure");
        cancelText.text = TextManager.GetUIString("UI_Common_Cancel");

        if (!string.IsNullOrEmpty(m_promptData.sureText))
            sureText.text = TextManager.GetString(m_promptData.sureText);

        if (!string.IsNullOrEmpty(m_promptData.cancelText))
            cancelText.text = TextManager.GetString(m_promptData.cancelText);
    }

    protected override void OnClose(bool pushSelf)
    {
        if (m_promptData != null)
            m_promptData.Dispose();

        UIManager.SetJoyStickState(true);
        // Stops the countdown so it cannot tick or run its callback after the panel is closed.
        TimerManager.Destroy("SyspromtClose");
    }

    void OnSureClick()
    {
        // The callback receives the prompt data itself, so it can read okParam and the other
        // fields.
        if (m_promptData.callback_ok != null)
            m_promptData.callback_ok(m_promptData);

        HideSelf();
    }

    void OnCancelClick()
    {
        if (m_promptData.callback_cancel != null)
            m_promptData.callback_cancel(m_promptData);

        HideSelf();
    }

    public void OnClickSpaceClose()
    {
        // OK runs the ok callback, CANCEL_OK the cancel callback, other styles none; the panel
        // hides in every case.
        if (m_promptData.style == PromptType.Style.OK && m_promptData.callback_ok != null)
            m_promptData.callback_ok(m_promptData);

        if (m_promptData.style == PromptType.Style.CANCEL_OK && m_promptData.callback_cancel != null)
            m_promptData.callback_cancel(m_promptData);

        HideSelf();
    }

    public static void CallShow(PanelLogic view, params object[] args)
    {
        if (args != null)
        {
            // Only args[0] is read; the button texts that Show passes along are not used here.
            PromptType data = args[0] as PromptType;

            SystemPrompt sysView = view as SystemPrompt;
            if (sysView != null)
            {
                sysView.UpdateContent(data);
            }
        }
    }

    /// <summary>
    /// 显示消息提示
    /// </summary>
    public static void Show(PromptType prompt, string sureTxt = "", string cancelTxt = "")
    {
        UIManager.CreatePanel<SystemPrompt>(true);
        UIManager.CallPanelFunc<SystemPrompt>(CallShow, prompt, sureTxt, cancelTxt);
    }

    public static void ShowMsgBox(
            string strTitle,
            string strContent, 
            PromptType.Style style = PromptType.Style.OK,
            PromptType.CallFunction funOk = null,
            object argsOk = null,
            PromptType.CallFunction funCancel = null,
            object argsCancel = null,
            string sureText = "",
            string cancelText = "",
            bool bSpaceCancel = true,
            int limitTimeToClose = 0,
            System.Action limitTimeCallBack = null,
            PromptType.LimitTimeType limitType = PromptType.LimitTimeType.Sure)
    {
        // An open prompt is dismissed as if its backdrop were clicked, so its callback fires
        // before the new one replaces it.
        SystemPrompt prompt = UIManager.GetPanelScript<SystemPrompt>();
        if (prompt != null)
            prompt.OnClickSpaceClose();

        UIManager.CreatePanel<SystemPrompt>(true);


        // Pooled instances pass through Reset when disposed; every field is still set below.
        PromptType data = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
        // Sets layer 3, the SystemMessage value, in place of the 5 that Reset leaves.
        data.layer = 3;        
        // An empty or null title falls back to the "SystemPrompt_UI00031" text.
        if (!string.IsNullOrEmpty(strTitle))
            data.title = strTitle;
        else data.title = TextManager.GetString("SystemPrompt_UI00031");
        data.content = strContent;
        data.style = style;
        data.callback_ok = funOk;
        data.callback_cancel = funCancel;
        data.okParam = argsOk;
        data.cancelParam = argsCancel;
        data.sureText = sureText;
        data.cancelText = cancelText;
        data.bSpaceCancel = bSpaceCancel;
        data.limitTimeToClose = limitTimeToClose;
        data.limitTimeCallBack = limitTimeCallBack;
        data.limitTimeType = limitType;


        UIManager.CallPanelFunc<SystemPrompt>(CreateSystemPromptCallback, data);
    }

    public static void CreateSystemPromptCallback(PanelLogic pView, params object[] args)
    {
        SystemPrompt sysView = pView as SystemPrompt;
        // Ignores a panel of another type and missing or non-PromptType arguments.
        if (sysView != null && args != null && args.Length > 0)
        {
            PromptType data = args[0] as PromptType;
            if (data != null)
                sysView.UpdateContent(data);
        }
    }

    /// <summary>
    /// 等待选择结果，choose=-1表示退出或其他行为
    /// </summary>
    public static IEnumerator WaitMessageBox(int buttonCount, string content, string confirmBtnString = "", string cancelBtnString = "", Action<int> onChoose = null)
    {
        // A GuideUI, when one exists, shows the box in place of SystemPrompt.
        var guideUI = Instance.Get<GuideUI>();
        bool w = true;
        // Each callback sets choose to 0 for confirm or 1 for cancel and clears w.
        int choose = -1;
        if (guideUI != null)
        {
            guideUI.ShowMsgBox(buttonCount, content, confirmBtnString, cancelBtnString,
            () => { w = false; choose = 0; },
            () => { w = false; choose = 1; });
        }
        else
        {
            // A buttonCount of 1 gives the OK style; any other count gives CANCEL_OK.
            var ts = buttonCount == 1 ? PromptType.Style.OK : PromptType.Style.CANCEL_OK;
            // bSpaceCancel keeps its default true, so a backdrop close gives 0 for OK and 1 for
            // CANCEL_OK through the same callbacks.
            SystemPrompt.ShowMsgBox(string.Empty, content, ts,
            (PromptType s) => { w = false; choose = 0; }, null,
            (PromptType s) => { w = false; choose = 1; }, null, confirmBtnString, cancelBtnString);
        }

        // Yields one frame at a time until a callback clears w; onChoose then receives the result.
        while (w)
            yield return null;

        if (onChoose != null)
            onChoose(choose);
    }

}
