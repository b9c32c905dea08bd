/*
 * Draws one row of the activity list from an ActivityRecordItem. OnInit caches the child widgets
 * and forwards row clicks to the static OnClickCallBack. OnOpen fills in the name, icon,
 * difficulty stars and tags, and for timed activities (SubType 2) starts a one-second timer that
 * shows or hides the go button as the activity opens or closes. RefreshPanel redraws the counts
 * and the completed look, and OnClose returns pooled stars and tags and stops the timer. OnInit
 * must run before OnOpen, which must run before RefreshPanel or OnClose.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ActivityItem : SubPanelLogic
{
    UGUISprite icon;
    Text lblName;
    public ActivityRecordItem activity;
    Button btn;
    Text times;
    Text value;
    Button goBtn;
    Text limitTime;
    Text limitLevel;
    /// <summary>
    /// Static, so it is shared by every row. The last handler assigned receives clicks from all
    /// rows.
    /// </summary>
    public static Action<ActivityRecordItem> OnClickCallBack;
    UGUISprite bg;

    GameObject limitBg;
    GameObject recommendBg;
    GameObject haveCompleteBg;
    GameObject teamTag;

    Transform starContainer;

    List<GameObject> starList;

    Transform tagContainer;
    List<GameObject> tagList;
    protected override void OnInit()
    {
        // Created here so the recycle calls in OnOpen and OnClose always have a list to walk.
        starList = new List<GameObject>();
        tagList = new List<GameObject>();
        base.OnInit();

        starContainer = gameObject.FindChild<Transform>("starContainer");
        teamTag = gameObject.FindChild("teamTag");
        tagContainer = gameObject.FindChild<Transform>("tagContainer");
        goBtn = gameObject.FindChild<Button>("gotBtn");
        icon = gameObject.FindChild<UGUISprite>("BtnIcon");
        lblName = gameObject.FindChild<Text>("name");
        btn = GetComponent<Button>();
        times = gameObject.FindChild<Text>("Time");
        value = gameObject.FindChild<Text>("GetActive");
        limitTime = gameObject.FindChild<Text>("limitTime");
        limitLevel = gameObject.FindChild<Text>("LimitLevel");

        bg = gameObject.GetComponent<UGUISprite>();

        limitBg = gameObject.FindChild("limitBg");
        recommendBg = gameObject.FindChild("recommend");
        haveCompleteBg = gameObject.FindChild("haveComplete");

        BindButton(btn, delegate ()
        {
            // With no handler assigned, a row click does nothing.
            if (OnClickCallBack != null)
            {
                OnClickCallBack(activity);
            }
        }, UIBase.ButtonAniType.none, true);
    }
    
    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        this.activity = (ActivityRecordItem)args[0];

        goBtn.gameObject.SetActive(true);

        // Default background. Timed activities may switch it to the closed sprite, and
        // RefreshPanel may switch it to the completed sprite.
        bg.spriteName = "neikuang_biaoti_di000";
        if(activity.tplActivity.SubType == 2)
        {
            limitLevel.gameObject.SetActive(false);
            limitTime.text = TextManager.GetUIString(activity.tplActivity.OpenTime);
            bool isOpen = UtilTools.ActivityIsOpen(activity.tplActivity.ID);
            bg.spriteName = isOpen ? "neikuang_biaoti_di000" : "neikuang_biaoti_di01";
            goBtn.gameObject.SetActive(isOpen);
            limitTime.gameObject.SetActive(!isOpen);
            // The timer is keyed by ActivityTitle, and OnClose destroys it with the same key. Each
            // tick re-checks whether the activity is open and flips the go button and the
            // opening-time text.
            TimerManager.AddTimerRepeat(activity.tplActivity.ActivityTitle, 1f, delegate (object[] objects)
            {
                bool isOpenFuture = UtilTools.ActivityIsOpen(activity.tplActivity.ID);
                goBtn.gameObject.SetActive(isOpenFuture);
                limitTime.gameObject.SetActive(!isOpenFuture);
            });
        }
        else
        {
            // The go button is shown only while attempts remain. For example, 2 of 3 shows it and
            // 3 of 3 hides it.
            goBtn.gameObject.SetActive(activity.times < activity.maxTimes);
            limitTime.gameObject.SetActive(false);
        }

        // Activity 23 takes its title from the first comma-separated entry of a config string
        // chosen by MasterAprtc (2 or 1). Any other value leaves the label as it was.
        if (activity.tplActivity.ID == 23)
        {
            if (ObjectManager.mRole.MasterAprtc == 2)
                lblName.text = TextManager.GetUIString(GameConfigManager.GetStrVal("MasterActivity").Split(',')[0]);
            else if (ObjectManager.mRole.MasterAprtc == 1)
                lblName.text = TextManager.GetUIString(GameConfigManager.GetStrVal("ApprenticeActivity").Split(',')[0]);
        }
        else
        {
            lblName.text = TextManager.GetUIString(activity.tplActivity.ActivityTitle);
        }
        icon.spriteName = activity.tplActivity.Icon;

        // Rebound on every open. The delegate reads the activity field when clicked, so it always
        // uses the current record.
        BindButton(goBtn, delegate ()
        {
            ObjectManager.mRole.OnClickActivity(activity.tplActivity);
        }, UIBase.ButtonAniType.shake, true);

        // Old stars go back to the pool first, so reopening does not pile up stars. One star is
        // added per unit of Index.
        RecycleStarList();
        for (int i = 0; i < activity.tplActivity.Index; i++)
        {
            GameObject go = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ActivityStar);
            go.SetActive(true);
            go.transform.AttachTo(starContainer);
            starList.Add(go);
        }
        RecycleTagList();
        if(!string.IsNullOrEmpty(activity.tplActivity.Tag))
        {
            // Tags are written as "sprite,textKey" entries split by ';'. For "a,b;c", one tag is
            // built with sprite a and text b, and "c" is only logged with the activity ID.
            string[] tags = activity.tplActivity.Tag.Split(';');
            for (int i = 0; i < tags.Length; i++)
            {
                if (tags[i].Split(',').Length < 2)
                {
                    Debug.LogWarning(tags[i]+" "+activity.tplActivity.ID);
                }
                else
                {
                    GameObject go = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ActivityTag);
                    go.SetActive(true);
                    go.transform.AttachTo(tagContainer);
                    tagList.Add(go);

                    Text tagName = go.FindChild<Text>("Text");
                    tagName.text = TextManager.GetUIString(tags[i].Split(',')[1]);

                    UGUISprite tagSprite = go.GetComponent<UGUISprite>();
                    tagSprite.spriteName = tags[i].Split(',')[0];
                }
            }
        }
        RefreshPanel(activity);
    }

    void RecycleStarList()
    {
        for (int i = 0; i < starList.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ActivityStar, starList[i]);
        }
        starList.Clear();
    }

    void RecycleTagList()
    {
        for (int i = 0; i < tagList.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ActivityTag,tagList[i]);
        }
        tagList.Clear();
    }

    public void RefreshPanel(ActivityRecordItem activityRecordItem)
    {
        // The activity-value text appears only for activities that give a nonzero value.
        value.gameObject.SetActive(activityRecordItem.tplActivity.ActivityValue != 0);
        SetBg(activityRecordItem.tplActivity.SubType);

        times.text = UtilTools.StringBuilder(activityRecordItem.times, "/", activityRecordItem.maxTimes);
        // The value shown is per-attempt value times count. With ActivityValue 5, times 2 and
        // maxTimes 4, this gives "10/20".
        value.text = string.Format(TextManager.GetUIString("ActivityPanel_GetActive"), UtilTools.StringBuilder(activityRecordItem.tplActivity.ActivityValue * activityRecordItem.times, "/", activityRecordItem.tplActivity.ActivityValue * activityRecordItem.maxTimes));
        // Completion replaces the SubType marker from SetBg above with the finished marker, turns
        // both texts green and sets the completed background.
        if (activityRecordItem.times >= activityRecordItem.maxTimes)
        {
			SetBg (4);
            value.text = value.text.GreenString();
            times.text = TextManager.GetUIString("DailyZonePanel_Finish").GreenString();
            bg.spriteName = "neikuang_biaoti_di02";
        }
	}

    /// <summary>
    /// Type 1 shows the recommended marker, 2 the limited one, 3 the team tag and 4 the completed
    /// one. Any other value hides all four.
    /// </summary>
    void SetBg(int type)
    {
        limitBg.SetActive(type == 2);
        recommendBg.SetActive(type == 1);
        haveCompleteBg.SetActive(type == 4);
        teamTag.SetActive(type == 3);
    }
    protected override void OnClose()
    {
        RecycleStarList();
        RecycleTagList();
        // The timer is only created for SubType 2, so it is only destroyed then.
        if(activity.tplActivity.SubType == 2)
        {
            TimerManager.Destroy(activity.tplActivity.ActivityTitle);
        }
        base.OnClose();
    }
}
