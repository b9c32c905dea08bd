/*
 * Shows the player's place in the login queue. OnOpen takes the position from its first parameter,
 * fills in the server name and calls RefreshQuene, which can be called again as new positions
 * arrive. Each call estimates the wait, either from a configured table on the first report or from
 * how fast the position fell since the last one, and starts the "LineUpTimer" countdown that
 * OnClose destroys. An info section pages through a random list of introduction templates with
 * left and right buttons. Exiting asks for confirmation, then ends the game and hides the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class LineUpPanel:PanelLogic
{
    private Button btnClosed;
    private Text lblServerName;
    private Text lblQueneNum;
    private Text lblWaitTime;

    /// <summary>
    /// Position and real time of the previous report. A zero position means no report yet, which
    /// selects the table estimate in RefreshQuene.
    /// </summary>
    private int lastLineNum=0;
    private float lastTime = 0f;


    private Text lblInfoTitle;
    private Text lblInfoName;
    private ScrollRect infoContent;
    private Button btnLeft;
    private Button btnRight;
    private GameObject infoObj;

    /// <summary>
    /// Introductions are shown one at a time. introductIndex picks the entry and is moved by the
    /// arrow buttons, which RefreshInfoPart hides at either end of the list.
    /// </summary>
    private List<IntroductionTpl> introductList;
    private int introductIndex;

    public LineUpPanel()
        : base("LineUpPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();

        btnClosed = gameObject.FindChild<Button>("ExitBtn", null);
        lblServerName = gameObject.FindChild<Text>("Server/ServerName", null);
        lblQueneNum = gameObject.FindChild<Text>("QueneNum", null);
        lblWaitTime = gameObject.FindChild<Text>("WaitTime", null);

        lblInfoTitle = gameObject.FindChild<Text>("InfoPart/Title", null);
        lblInfoName = gameObject.FindChild<Text>("InfoPart/Name", null);
        infoContent = gameObject.FindChild<ScrollRect>("InfoPart/Scroll View", null);
        btnLeft = gameObject.FindChild<Button>("InfoPart/LeftBtn", null);
        btnRight = gameObject.FindChild<Button>("InfoPart/RightBtn", null);
        infoObj = gameObject.FindChild("InfoPart", null);

        // The exit only takes effect after the player confirms the box. The loading panel is also
        // hidden if one is present.
        BindButton(btnClosed, delegate
        {
            SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("LineUpPanel_Exit"), PromptType.Style.CANCEL_OK, delegate(PromptType data)
            {
                Instance.Get<Galletro.Client.Logic.Game>().TerminateGame(false);

                if (UIManager.HasPanel<UILoadingPanel>())
                    UIManager.HideUILoadingPanel(false);

                HideSelf();
            }, null);
        }, UIBase.ButtonAniType.shake);

        BindButton(btnLeft, delegate
        {
            introductIndex -= 1;
            RefreshInfoPart();
        }, UIBase.ButtonAniType.shake);

        BindButton(btnRight, delegate
        {
            introductIndex += 1;
            RefreshInfoPart();
        }, UIBase.ButtonAniType.shake);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);

        // Without a queue position there is nothing to show, so the panel closes.
        if (showParams.Length < 1)
        {
            HideSelf();
            return;
        }
        int index=(int)showParams[0];

        lblServerName.text = PlayerInfoData.mCurServerInfo.Name;
        RefreshQuene(index);
        introductList = TemplateManager.GetTemplateData<IntroductionData>().GetRandomList();
        RefreshInfoPart();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

        TimerManager.Destroy("LineUpTimer");
    }

    public void RefreshQuene(int queneCount)
    {
        // Zero or a negative value means the player has left the queue, so the panel closes. A
        // repeated position returns early, so the running countdown is not restarted.
        if (queneCount > 0)
        {
            if (queneCount == lastLineNum)
                return;
            // Positions above 9999 are shown as the text >9999 instead of the number.
            if (queneCount <= 9999)
            {
                lblQueneNum.text = string.Format(TextManager.GetUIString("LineUpPanel_CurQueneNum"), queneCount);
            }
            else
            {
                lblQueneNum.text = string.Format(TextManager.GetUIString("LineUpPanel_CurQueneNum"), ">9999");
            }

            // LineUpTime is a comma-separated list read by index up to 3, so it needs at least
            // four second counts, one per band of queue size.
            string[] timeArr = GameConfigManager.GetStrVal("LineUpTime").Split(',');
            int waitTime = 0;

            if (lastLineNum == 0)
            {
                // The bands are up to 50, 51 to 100, 101 to 500 and over 500. For example,
                // position 120 takes the third entry.
                if (queneCount <= 50)
                    waitTime = int.Parse(timeArr[0]);
                else if (queneCount <= 100)
                    waitTime = int.Parse(timeArr[1]);
                else if (queneCount <= 500)
                    waitTime = int.Parse(timeArr[2]);
                else
                    waitTime = int.Parse(timeArr[3]);
            }
            else
            {
                int count = lastLineNum == 0 ? queneCount : (lastLineNum - queneCount);
                float time = lastTime == 0 ? 3 : (Time.realtimeSinceStartup - lastTime);
                // Seconds are estimated from the drop since the last report, e.g. 200 left after
                // 300 with 10s between: 200*10/100 gives 20. The division is done in floats. A
                // rise in position gives a negative estimate.
                waitTime = (int)(queneCount * time / count + 0.5f);
            }
           
            // The estimate is clamped to at least one second, which also covers zero and negative
            // results, so the countdown always has a count to run.
            waitTime = waitTime <= 1 ? 1 : waitTime;

            TimerManager.AddTimerCount("LineUpTimer", waitTime, delegate(int count, object[] args)
            {
                if (count >= 1)
                {
                    // Remaining seconds are split into two-digit minutes and seconds. For example,
                    // 125 becomes 02 and 05.
                    lblWaitTime.text = string.Format(TextManager.GetUIString("LineUpPanel_WaitTime"), (count / 60).ToString("D2"), (count % 60).ToString("D2"));
                }
            });

            // These are stored after the estimate so that the next report can measure the drop and
            // the elapsed time against this one.
            lastLineNum = queneCount;
            lastTime = Time.realtimeSinceStartup;
        }
        else
        {
            HideSelf();
        }
    }

    private void RefreshInfoPart()
    {
        // An empty list hides the whole info section.
        if (introductList.Count == 0)
        {
            infoObj.gameObject.SetActive(false);
            return;
        }
        btnLeft.gameObject.SetActive(introductIndex > 0);
        btnRight.gameObject.SetActive(introductIndex < introductList.Count - 1);

        lblInfoTitle.text = TextManager.GetUIString(introductList[introductIndex].Title);
        lblInfoName.text = TextManager.GetUIString(introductList[introductIndex].Name);

        infoContent.content.GetComponent<Text>().text=TextManager.GetUIString(introductList[introductIndex].Content);
        // Each new entry scrolls back to the top.
        infoContent.verticalNormalizedPosition = 1f;
    }
}
