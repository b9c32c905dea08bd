/*
 * Lets the user pick a time from a drop-down list and hands the choice to a callback supplied by
 * the caller. OnOpen takes a single OpenParams, shows orgTime as the current value and builds the
 * list: first a cancel entry that reports -1, then one entry per Step starting at startTime.
 * Tapping the time label, an entry or one of the two side areas toggles the list. The list grows
 * from zero height to its designed size over a 0.2 s tween and collapses instantly. Confirm passes
 * curSelectTime to actionSure and then closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using DG.Tweening;

public class ActivityDestinePanel : PanelLogic
{
    /// <summary>
    /// Every time field is formatted with UtilTools.ConvertSecsToMinute. Step is used as a divisor
    /// when the list is built, so it must be non-zero.
    /// </summary>
    public class OpenParams
    {
        public int orgTime;
        public int startTime;
        public int endTime;
        public int Step;
        public Action<int> actionSure;

        public string tipContent = string.Empty;
    }
    Text textTips;
    GameObject timeItem;
    RectTransform scrollView;
    GameObject scrollbar;
    Transform timeItemParent;
    Text textTime;

    OpenParams openParams;
    int curSelectTime;

    Vector2 orgSize = Vector2.zero;
    Vector2 zeroSize = Vector2.zero;

    public ActivityDestinePanel() : base("ActivityDestinePanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        textTips = gameObject.FindChild<Text>("Root/BG/TextTip");
        timeItem = gameObject.FindChild("TimeItem");
        textTime = gameObject.FindChild<Text>("Root/BG/Time/Text");
        scrollView = gameObject.FindChild<RectTransform>("Root/BG/Scroll View");
        scrollbar = scrollView.gameObject.FindChild("Scrollbar");
        timeItemParent = scrollView.gameObject.FindChild<Transform>("Viewport/Content");

        BindButton(gameObject.FindChild<Button>("Root/BG/BtnComfirm"), OnClickSureBtn, UIBase.ButtonAniType.shake);
        BindButton(gameObject.FindChild<Button>("Root/BG/BtnCancel"), HideSelf, UIBase.ButtonAniType.shake);

        BindButton(gameObject.FindChild<Button>("Root"), HideSelf, UIBase.ButtonAniType.none);
        BindButton(gameObject.FindChild<Button>("Root/BGItem4/btnClose"), HideSelf, UIBase.ButtonAniType.shake);
        BindButton(gameObject.FindChild<Button>("Root/BGItem4/BGL"), OnClickSpace, UIBase.ButtonAniType.none);
        BindButton(gameObject.FindChild<Button>("Root/BGItem4/BGR"), OnClickSpace, UIBase.ButtonAniType.none);

        BindButton(textTime.transform.parent.GetComponent<Button>(), OnClickTimeText, UIBase.ButtonAniType.none);

        // The designed size is stored before the list is collapsed to zero height and hidden.
        // OnClickTimeText relies on the list starting inactive, so the first tap expands it.
        orgSize = scrollView.sizeDelta;
        zeroSize = new Vector2(orgSize.x, 0);
        scrollView.sizeDelta = zeroSize;
        scrollView.gameObject.SetActive(false);
		scrollbar.gameObject.SetActive(false);
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        // Any argument count other than exactly one logs an error and hides the panel before
        // openParams is read.
        if (showParams.Length != 1)
        {
            LogSystem.Log("ActivityDestinePanel OpenParams Error");
            HideSelf();
            return;
        }

        openParams = showParams[0] as OpenParams;
        RefreshTime(openParams.orgTime);
        curSelectTime = openParams.orgTime;
        textTips.text = openParams.tipContent;
        GenerateTimeItem();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
    }

    void GenerateTimeItem()
    {
        if (openParams == null)
            return;
        GameObject tempObj = null;
        tempObj = GameObject.Instantiate(timeItem) as GameObject;
        // The first entry is always the cancel choice. It reports -1, which RefreshTime displays
        // as the cancel text.
        tempObj.FindChild<Text>("Text").text = TextManager.GetUIString("ActivityDestineCancel");
        tempObj.transform.AttachTo(timeItemParent);
        tempObj.gameObject.SetActive(true);
        BindButton(tempObj.GetComponent<Button>(), () => { OnClickTimeItem(-1); },UIBase.ButtonAniType.shake);

        int tempTime = openParams.startTime;
        // Integer division drops any partial step. Example: startTime 600, endTime 1800, Step 300
        // gives 4 entries (600, 900, 1200, 1500), so endTime itself is not listed. If endTime is
        // not greater than startTime, only the cancel entry exists.
        int itemcount = (openParams.endTime - openParams.startTime) / openParams.Step;

        for (int index = 0; index < itemcount; index++)
        {
            tempObj = GameObject.Instantiate(timeItem) as GameObject;
            tempObj.FindChild<Text>("Text").text = UtilTools.ConvertSecsToMinute(tempTime);
            tempObj.transform.AttachTo(timeItemParent);
            tempObj.gameObject.SetActive(true);
            // A per-iteration copy is needed because tempTime keeps changing. Without it, every
            // closure would report the value tempTime has after the loop.
            int stepTime = tempTime;
            BindButton(tempObj.GetComponent<Button>(), () => { OnClickTimeItem(stepTime); },UIBase.ButtonAniType.shake);
            tempTime += openParams.Step;
        }
    }

    void RefreshTime(long time)
    {
        // A zero or negative time, including the -1 from the cancel entry, shows the cancel text
        // instead of a formatted time.
        if (time > 0)
        {
            textTime.text = UtilTools.ConvertSecsToMinute(time);
        }
        else
        {
            textTime.text = TextManager.GetUIString("ActivityDestineCancel");
        }
    }

    void OnClickTimeItem(int time)
    {
        RefreshTime(time);
        // curSelectTime starts at orgTime, so confirming without picking reports orgTime.
        curSelectTime = time;
        // The list is open whenever an entry can be tapped, so this call collapses it after a
        // pick.
        OnClickTimeText();
    }

    void OnClickSureBtn()
    {
        if (openParams != null && openParams.actionSure != null)
        {
            openParams.actionSure(curSelectTime);
        }
        HideSelf();
    }

    void OnClickTimeText()
    {
        // Collapsing is immediate: the scrollbar is hidden and the height set to zero. Expanding
        // tweens the height, and the scrollbar appears only when the tween completes.
        if(scrollView.gameObject.activeSelf)
        {            
            scrollbar.gameObject.SetActive(false);
            scrollView.sizeDelta = zeroSize;
        }
        else
        {
            scrollView.DOSizeDelta(orgSize, 0.2f).OnComplete(() => {
                scrollbar.SetActive(true);
            });

        }
        // The active flag flips after the size branch. An expanding list therefore becomes visible
        // at once while its height grows.
        scrollView.gameObject.SetActive(!scrollView.gameObject.activeSelf);                
    }

    void OnClickSpace()
    {
        // The side areas can only close the list, never open it.
        if(scrollView.gameObject.activeSelf)
        {
            OnClickTimeText();
        }
    }
}
