/*
 * Fills one row of a friends list, reusing a single set of child widgets for several kinds of
 * entry: friends, pending requests, recommendations, sworn partners, enemies and blacklisted
 * players. InitUI must run first to find the children by name. Each Init method then shows or
 * hides the widgets its kind needs, fills in the name, icon, job, level and power, and replaces
 * the click listeners, so a reused row does not keep handlers from its previous data. The
 * sworn-partner variant also starts or refreshes a countdown through TimerManager, keyed by the
 * partner's name, and each tick updates the label on the add button through SwornTime.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public class FriendItem : MonoBehaviour
{
    UnityEngine.UI.Text lblName;
    UGUISprite icon;
    UnityEngine.UI.Text jobs;
    UnityEngine.UI.Text level;
    UnityEngine.UI.Text power;
    UnityEngine.UI.Text intimacyLevel;
    UnityEngine.UI.Slider intimacySlider;
    UnityEngine.UI.Text intimacyExp;
    UnityEngine.UI.Text state;
    UnityEngine.UI.Button more;
    //敌人值
    UnityEngine.UI.Text hatred;
    //同意/拒绝
    UnityEngine.UI.Button apply;
    UnityEngine.UI.Button refuse;
    //添加/已添加
    UnityEngine.UI.Button add;
    //绑定的结义信息
    FriendRecordItem recordItem;
    UnityEngine.UI.Text timeTxt;

    public void InitUI()
    {
        lblName = gameObject.FindChild<Text>("Name");
        icon = gameObject.FindChild<UGUISprite>("icon");
        jobs = gameObject.FindChild<Text>("Job");
        level = gameObject.FindChild<Text>("Level");
        intimacyLevel = gameObject.FindChild<Text>("IntimacyLevel");
        intimacySlider = gameObject.FindChild<Slider>("IntimacySlider");
        intimacyExp = gameObject.FindChild<Text>("IntimacyExp");
        power = gameObject.FindChild<Text>("Power");
        state = gameObject.FindChild<Text>("State");
        // Taken from the row object itself rather than from a child, so clicking the row opens the
        // details.
        more = gameObject.GetComponent<Button>();
        hatred = gameObject.FindChild<Text>("Hatred");
        apply = gameObject.FindChild<Button>("Apply");
        refuse = gameObject.FindChild<Button>("Refuse");
        add = gameObject.FindChild<Button>("Add");
        // Each Init method that uses this button clears its listeners again before adding its own.
        add.onClick.RemoveAllListeners();
    }

    public void InitFriendItem(int _job, int _sex, string _name, int _level, int _power, int _intimacyLevel, int _intimacySlider, bool _isOnline, long _lastTime, UnityAction _more)
    {
        // A row may have shown a different kind of entry before, so each Init method sets the
        // visibility of every widget it depends on.
        add.gameObject.SetActive(false);
        ShowApplyButtons(false);
        intimacySlider.transform.gameObject.SetActive(true);
        state.transform.gameObject.SetActive(true);
        if (hatred != null)
            hatred.transform.gameObject.SetActive(false);

        // Toggles the parent object rather than the text, so the label's container shows or hides
        // with it.
        if (level != null)
            level.transform.parent.gameObject.SetActive(true);

        if (power != null)
            power.transform.parent.gameObject.SetActive(true);

        lblName.text = _name;
        string spriteName = UtilTools.GetSpriteName(_job,_sex);
        if (!string.IsNullOrEmpty(spriteName))
            icon.spriteName = spriteName;
        SetJob(_job);
        intimacyLevel.text = _intimacyLevel.ToString();

        // The template for the current intimacy level gives the experience needed for the next
        // level, and a null template is treated as the maximum level. Example: 30 experience
        // against a template Exp of 120 shows "30/120" and sets the slider to 0.25.
        IntimacyLevelUp intimacyLevelData = TemplateManager.GetTemplateData<IntimacyLevelUpData>().GetTemplate(_intimacyLevel);
        if (intimacyLevelData != null)
        {
            intimacyExp.text = UtilTools.StringBuilder(_intimacySlider, "/", intimacyLevelData.Exp);
            // Both casts are needed, because integer division would give 0 for any value below the
            // requirement.
            intimacySlider.value = (float)_intimacySlider / (float)intimacyLevelData.Exp;
        }
        else//满级
        {
            intimacyExp.text = "MAX";
            intimacySlider.value = 1;
        }

        UIHelp.ShowOtherLevel(level, _level);
        UIHelp.ShowPower(power, _power);
        if (_isOnline)
        {
            state.text = TextManager.GetString("FriendPanel_Title_Online");
        }
        else
        {
            // _lastTime is in seconds and is converted to a DateTime, so span is the time since
            // the player was last online.
            TimeSpan span = UtilTools.GetLocalDataTime() - UtilTools.ConvertSecsToDateTime(_lastTime);
            string text = string.Empty;
            // Examples: 30 hours goes to this branch and shows ceil(1.25) = 2 days; 90 minutes
            // shows 2 hours; exactly 24 hours uses the hour text; exactly 1 hour falls through to
            // the minute text and shows 60.
            if (span.TotalHours > 24)
            {
                text = string.Format(TextManager.GetString("FriendPanel_DayCount"), Math.Ceiling(span.TotalDays));
            }
            else if (span.TotalHours <= 24 && span.TotalHours > 1)
            {
                text = string.Format(TextManager.GetString("FriendPanel_HourCount"), Math.Ceiling(span.TotalHours));
            }
            else
            {
                text = string.Format(TextManager.GetString("FriendPanel_minCount"), Math.Ceiling(span.TotalMinutes));
            }
            state.text = text;
        }
        //看详细信息
        more.onClick.RemoveAllListeners();
        // Because the old listeners were removed first, only the current entry's callback fires.
        more.onClick.AddListener(_more);
    }

    //申请中的好友
    public void InitApplyFriend(int _job, int _sex, string _name, int _level, int _power, UnityAction _more, UnityAction applAction, UnityAction refuseAction)
    {
        add.gameObject.SetActive(false);
        // Apply and refuse are shown only for pending requests.
        ShowApplyButtons(true);
        if (hatred != null)
            hatred.transform.gameObject.SetActive(false);

        if (intimacySlider != null)
            intimacySlider.transform.gameObject.SetActive(false);

        if (state != null)
            state.transform.gameObject.SetActive(false);

        if (level != null)
            level.transform.parent.gameObject.SetActive(true);

        if (power != null)
            power.transform.parent.gameObject.SetActive(true);

        lblName.text = _name;
        string spriteName = UtilTools.GetSpriteName(_job, _sex);
        if (!string.IsNullOrEmpty(spriteName))
            icon.spriteName = spriteName;
        SetJob(_job);
        UIHelp.ShowOtherLevel(level, _level);
        UIHelp.ShowPower(power, _power);

        //看详细信息
        more.onClick.RemoveAllListeners();
        more.onClick.AddListener(_more);

        // Both decision buttons are rebound every time, so an accept or reject always acts on the
        // request currently shown.
        apply.onClick.RemoveAllListeners();
        apply.onClick.AddListener(applAction);
        refuse.onClick.RemoveAllListeners();
        refuse.onClick.AddListener(refuseAction);
    }

    //推荐好友
    public void InitRecommondFriend(int _job, int _sex, string _name, int _level, int _power, UnityAction _more, UnityAction _add)
    {
        // Add is the only action button here; apply and refuse are hidden directly, which has the
        // same effect as ShowApplyButtons(false).
        add.gameObject.SetActive(true);
        apply.gameObject.SetActive(false);
        refuse.gameObject.SetActive(false);

        if (hatred != null)
            hatred.transform.gameObject.SetActive(false);

        if (intimacySlider != null)
            intimacySlider.transform.gameObject.SetActive(false);

        if (state != null)
            state.transform.gameObject.SetActive(false);

        if (level != null)
            level.transform.parent.gameObject.SetActive(true);

        if (power != null)
            power.transform.parent.gameObject.SetActive(true);

        lblName.text = _name;
        SetJob(_job);
        string spriteName = UtilTools.GetSpriteName(_job, _sex);
        if (!string.IsNullOrEmpty(spriteName))
            icon.spriteName = spriteName;
        UIHelp.ShowOtherLevel(level, _level);
        UIHelp.ShowPower(power, _power);
        more.onClick.RemoveAllListeners();
        more.onClick.AddListener(_more);
        //发起好友请求
        add.onClick.RemoveAllListeners();
        // Clicking add fires the caller's friend-request action.
        add.onClick.AddListener(_add);
    }

    /// <summary>
    /// 初始化结义信息
    /// </summary>
    public void InitSwornFriend(FriendRecordItem data, UnityAction _more)
    {
        // Stored so the add-button handler reads the record when clicked rather than when the row
        // was built.
        recordItem = data;
        // On this row the add button is the help button, and its label shows the cooldown or the
        // helper text.
        add.gameObject.SetActive(true);
        ShowApplyButtons(false);
        if (hatred != null)
            hatred.transform.gameObject.SetActive(true);
        if (level != null)
            level.transform.parent.gameObject.SetActive(true);
        if (power != null)
            power.transform.parent.gameObject.SetActive(true);
        // The power label shows the partner's appellation instead of a power value.
        power.text = data.appellation;
        lblName.text = data.name;

        string spriteName = UtilTools.GetSpriteName(data.job, data.sex);
        if (!string.IsNullOrEmpty(spriteName))
            icon.spriteName = spriteName;

        SetJob(data.job);
        UIHelp.ShowOtherLevel(level, data.level);
        intimacyLevel.text = data.intimacyLevel.ToString();
        IntimacyLevelUp intimacyLevelData = TemplateManager.GetTemplateData<IntimacyLevelUpData>().GetTemplate(data.intimacyLevel);
        if (intimacyLevelData != null)
        {
            intimacyExp.text = UtilTools.StringBuilder(data.intimacyExp, "/", intimacyLevelData.Exp);
            intimacySlider.value = (float)data.intimacyExp / (float)intimacyLevelData.Exp;
        }

        // The ranges are tested in order, so level 20 takes the 15-20 text and the second range in
        // effect covers 21 to 25. A partner of the same sex as the player's role gets one text key
        // and a different sex gets the other. Levels outside 15 to 30 set no text in this method.
        if (data.intimacyLevel >= 15 && data.intimacyLevel <= 20)
        {
            if (data.sex == ObjectManager.mRole.sex)
            {
                hatred.text = TextManager.GetString("SwornPanel_15-20JieYi");
            }
            else
            {
                hatred.text = TextManager.GetString("SwornPanel_15-20JieYuan");
            }
        }
        else if (data.intimacyLevel >= 20 && data.intimacyLevel <= 25)
        {
            if (data.sex == ObjectManager.mRole.sex)
            {
                hatred.text = TextManager.GetString("SwornPanel_20-25JieYi");
            }
            else
            {
                hatred.text = TextManager.GetString("SwornPanel_20-25JieYuan");
            }
        }
        else if (data.intimacyLevel >= 26 && data.intimacyLevel <= 30)
        {
            if (data.sex == ObjectManager.mRole.sex)
            {
                hatred.text = TextManager.GetString("SwornPanel_26-30JieYi");
            }
            else
            {
                hatred.text = TextManager.GetString("SwornPanel_26-30JieYuan");
            }
        }
        // The first UIText under the add button carries either the countdown or the helper text.
        UIText txt = add.GetComponentInChildren<UIText>();

        long timev = UtilTools.tick;
        // A positive difference between the partner's cooldown end and the current tick means a
        // cooldown is still running.
        float t = data.sowrnAisTime - timev;
        if (t > 0)
        {
            // timeTxt is set only while a countdown runs; SwornTime returns early while it is
            // null.
            timeTxt = txt;
            timeTxt.text = string.Empty;
            // Keyed by the partner's name, so a row rebuilt for the same partner refreshes the
            // existing timer's callback instead of starting a second one. The refreshed callback
            // passes args[0] as the remaining count.
            if (!TimerManager.IsHaveTimer(data.name))
                TimerManager.AddTimerCount(data.name, t, SwornTime);
            else
                TimerManager.RefreshTimer(data.name, (args) => { SwornTime((int)args[0], args); });
        }
        else
        {
            // With no cooldown left, the label shows the helper text at once.
            txt.text = TextManager.GetUIString("SwornPanel_Helper");
        }

        add.onClick.RemoveAllListeners();
        add.onClick.AddListener(() =>
        {
            // An offline partner only gets a message box naming them; no request is sent.
            if (recordItem.online == 1)
            {
                // The remaining cooldown is checked again on each click, so clicks work once it ends.
                if (recordItem.sowrnAisTime - UtilTools.tick > 0)
                {
                    return;
                }
                // Sends a find-helper request that names the sworn partner.
                MessageHandler.OnClientFindHelper(recordItem.name);
            }
            else
            {
                SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetString("SwornFriendNoOnline"), recordItem.name));
            }
        });

        //看详细信息
        more.onClick.RemoveAllListeners();
        more.onClick.AddListener(_more);
    }

    /// <summary>
    /// 结义求助
    /// </summary>
    private void SwornTime(int count, params object[] args)
    {
        if (timeTxt == null)
        {
            return;
        }
        // A count of zero or less means the countdown has ended, so the label switches to the same
        // helper text used when no cooldown remains.
        if (count <= 0)
        {
            timeTxt.text = TextManager.GetUIString("SwornPanel_Helper");
        }
        else
        {
            // While the count is positive, the label shows it formatted by
            // UtilTools.TimeFormatWithoutHour.
            timeTxt.text = UtilTools.TimeFormatWithoutHour(count);
        }
    }

    //显示仇人界面(敌对玩家)
    public void InitApplyEnemy(int _job, int _sex, string _name, int _level, int _power, int _hatred, UnityAction _more)
    {
        // Enemy rows hide the intimacy slider and the online state and show the hatred label
        // instead.
        add.gameObject.SetActive(false);
        ShowApplyButtons(false);
        if (intimacySlider != null)
            intimacySlider.transform.gameObject.SetActive(false);

        if (state != null)
            state.transform.gameObject.SetActive(false);

        if (level != null)
            level.transform.parent.gameObject.SetActive(true);

        if (power != null)
            power.transform.parent.gameObject.SetActive(true);

        hatred.transform.gameObject.SetActive(true);
        lblName.text = _name;
        string spriteName = UtilTools.GetSpriteName(_job, _sex);
        if (!string.IsNullOrEmpty(spriteName))
            icon.spriteName = spriteName;
        SetJob(_job);
        UIHelp.ShowOtherLevel(level, _level);
        UIHelp.ShowPower(power, _power);
        // The hatred value is inserted into the localised format string.
        hatred.text = string.Format(TextManager.GetString("FriendPanel_Title_Hatred"), _hatred);
        

        //看详细信息
        more.onClick.RemoveAllListeners();
        more.onClick.AddListener(_more);
    }

    //显示黑名单
    public void InitBlackList(int _job, int _sex, string _name, UnityAction _more)
    {
        // Blacklisted rows show only the name, icon and job; level, power, state, hatred and the
        // slider are all hidden.
        add.gameObject.SetActive(false);
        ShowApplyButtons(false);
        if (hatred != null)
            hatred.transform.gameObject.SetActive(false);

        if (intimacySlider != null)
            intimacySlider.transform.gameObject.SetActive(false);

        if (level != null)
            level.transform.parent.gameObject.SetActive(false);
        if (state != null)
            state.transform.gameObject.SetActive(false);

        if (power != null)
            power.transform.parent.gameObject.SetActive(false);

        lblName.text = _name;

        string spriteName = UtilTools.GetSpriteName(_job, _sex);
        if (!string.IsNullOrEmpty(spriteName))
            icon.spriteName = spriteName;
        SetJob(_job);

        //看详细信息
        more.onClick.RemoveAllListeners();
        more.onClick.AddListener(_more);
    }

    void SetJob(int _job)
    {
        // The text key is built by appending the job number after "0". Example: job 3 gives
        // "CreateRole_Career_03", and job 12 would give "CreateRole_Career_012".
        jobs.text = TextManager.GetString("CreateRole_Career_0" + _job);
    }

    void ShowApplyButtons(bool isApplyFriend)
    {
        // Apply and refuse are always toggled together.
        apply.gameObject.SetActive(isApplyFriend);
        refuse.gameObject.SetActive(isApplyFriend);
    }
}
