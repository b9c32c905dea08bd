/*
 * Shows a confirmation box whose cancel action can fire by itself after a countdown. ShowMsgBox
 * opens the panel, fills a pooled PromptType and passes it, with the enemy name, through
 * CallPanelFunc to CreateSystemPromptCallback. That callback reaches UpdateContent, which calls
 * CalculateChildPos to fill the texts and lay out the buttons. For the CANCEL_OK style,
 * CalculateChildPos also starts a timer keyed by the panel name. Each tick rewrites the cancel
 * label, and a tick at zero acts like a cancel click. OnClose disposes the prompt data and
 * destroys the timer under the same key.
 */
using UnityEngine;
using UnityEngine.UI;
using Management;
using ObjectExtern;
using DG.Tweening;

public class CountDownPrompt : PanelLogic
{
    /// <summary>
    /// Set by OnOpen or UpdateContent; both click handlers read it without a null check, so it must
    /// be set before a button is pressed.
    /// </summary>
    PromptType m_promptData;

    Text labTitle;
    Text labContent;
    Button btnSure;
    Button btnCancel;
    GameObject ani;

    Text countDownText;
    public CountDownPrompt()
        : base("SystemCountDownPrompt")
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
        btnSure = GetButton("sure");
        btnCancel = GetButton("cancel");
        BindButton(btnSure, OnSureClick, UIBase.ButtonAniType.shake, true);
        BindButton(btnCancel, OnCancelClick, UIBase.ButtonAniType.shake, true);
        ani = gameObject.FindChild("TweenRoot");
        countDownText = gameObject.FindChild<Text>("CancelText");
    }

    protected override void OnOpen(object[] arge)
    {
        if (arge.Length > 0)
        {
            // Only the first argument is used. A non-PromptType leaves this null, and
            // CalculateChildPos then returns without changing anything.
            m_promptData = arge[0] as PromptType;
        }

        // The close button runs the cancel path, so closing also invokes callback_cancel.
        BindButton("CloseBtn", () => { OnCancelClick(); }, ButtonAniType.shake, false, false);

        CalculateChildPos();
        PlayDotween(ani);
    }

    protected void PlayDotween(GameObject go)
    {
        // Pulse sequence: 0.9, 0.95, 0.9, then 1.0, taking 0.05 s per step and 0.1 s for the last
        // step, 0.25 s in total.
        go.transform.DOScale(0.9f, 0.05f).OnComplete(() =>
        {
            go.transform.DOScale(0.95f, 0.05f).OnComplete(() =>
            {
                go.transform.DOScale(0.9f, 0.05f).OnComplete(() =>
                {
                    go.transform.DOScale(1.0f, 0.1f);
                });
            });
        });
    }

    public void UpdateContent(object arge,string challengeName)
    {
        // Replaces the data and lays the panel out again.
        m_promptData = arge as PromptType;
        CalculateChildPos();
    }

    void CalculateChildPos()
    {
        if (m_promptData == null)
        {
            return;
        }


        // CANCEL_OK places the two buttons at x -120 and x 120, with y -120 for both. OK centres
        // the single sure button. Any other style changes nothing.
        if (m_promptData.style == PromptType.Style.CANCEL_OK)
        {
            if (labTitle != null)
            {
                labTitle.text = m_promptData.title;
            }
            if (labContent != null)
            {
                labContent.text = m_promptData.content;
            }

            if (btnCancel != null)
            {
                btnCancel.gameObject.SetActive(true);
            }

            // The timer key is the panel name; OnClose destroys the timer under the same key.
            TimerManager.AddTimerCount(this.name, m_promptData.countDownTime, OnCountDownHandler);

            Vector3 pos = Vector3.zero;
            pos.x = -120f;
            pos.y = -120f;
            pos.z = 0f;
            if (btnSure != null)
            {
                btnSure.transform.localPosition = pos;
            }

            pos.x = 120f;
            pos.y = -120f;
            pos.z = 0f;
            if (btnCancel != null)
            {
                btnCancel.transform.localPosition = pos;
            }
        }
        else if (m_promptData.style == PromptType.Style.OK)
        {
            if (labTitle != null)
            {
                labTitle.text = m_promptData.title;
            }

            if (labContent != null)
            {
                labContent.text = m_promptData.content;
            }
            // The OK style hides cancel and starts no timer, so the countdown label is not
            // updated.
            if (btnCancel != null)
            {
                btnCancel.gameObject.SetActive(false);
            }
            Vector3 pos = Vector3.zero;
            pos.x = 0f;
            pos.y = -120f;
            pos.z = 0f;
            if (btnSure != null)
            {
                btnSure.transform.localPosition = pos;
            }
        }
    }

    void OnCountDownHandler(int count,params object [] args)
    {
        if (countDownText != null)
        {
            // Example: a count of 5 shows the localized cancel word followed by "(5)". At zero or
            // below, the cancel action runs. If the label is missing, neither happens.
            if (count > 0)
            {
                countDownText.text = string.Format("{0}({1})", TextManager.GetString("UI_Common_Cancel"), count);
            }
            else
            {
                OnCancelClick();
            }
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        // Returns the prompt data's resources when the panel closes.
        if (m_promptData != null)
            m_promptData.Dispose();

        TimerManager.Destroy(this.name);
    }

    void OnSureClick()
    {
        if (m_promptData.callback_ok != null)
        {
            // The callback receives the whole prompt object, so okParam and cancelParam reach it
            // through that object.
            m_promptData.callback_ok(m_promptData);
        }
        HideSelf();
    }

    void OnCancelClick()
    {
        if (m_promptData.callback_cancel != null)
        {
            m_promptData.callback_cancel(m_promptData);
        }
        HideSelf();
    }

    public static void ShowMsgBox(string strTitle, string strContent, int countDownTime, string enemyname, PromptType.Style style = PromptType.Style.OK,
        PromptType.CallFunction funOk = null, object argsOk = null,
        PromptType.CallFunction funCancel = null, object argsCancel = null)
    {
        UIManager.CreatePanel<CountDownPrompt>(true);

        // The prompt object comes from a pool; every field this box uses is set below.
        PromptType promptData = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
        promptData.layer = 3;
        // An empty title keeps the empty title that Reset left on the pooled object.
        if (!string.IsNullOrEmpty(strTitle))
        {
            promptData.title = strTitle;
        }
        promptData.content = strContent;
        promptData.style = style;
        promptData.callback_ok = funOk;
        promptData.callback_cancel = funCancel;
        promptData.okParam = argsOk;
        promptData.cancelParam = argsCancel;
        promptData.countDownTime = countDownTime;
        // The prompt data and the enemy name arrive at the callback in that order.
        UIManager.CallPanelFunc<CountDownPrompt>(CreateSystemPromptCallback, promptData, enemyname);
    }


    public static void CreateSystemPromptCallback(PanelLogic pView, params object[] args)
    {
        CountDownPrompt tmpScript = pView as CountDownPrompt;
        if (tmpScript != null)
        {
            if (args != null && args.Length > 0)
            {
                PromptType promptData = args[0] as PromptType;
                // Reads the second argument as the target name; a non-string gives null.
                string target = args[1] as string;
                if (promptData != null)
                    tmpScript.UpdateContent(promptData,target);
            }
        }
    }
}
