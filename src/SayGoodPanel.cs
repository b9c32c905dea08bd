/*
 * Shows a scrolling list of pairs, each with "my" and "enemy" names, heads and levels plus a
 * count, and shows a countdown driven by the cooldown of skill 215. OnInit finds the widgets,
 * creates a prefab pool from the InfoPrefab template, binds the close and help buttons and starts
 * the countdown. OnOpen sends custom message CLIENT_CUSTOMMSG_DIG_TREASURE with 1, and the list is
 * filled only when InitScroll is handed a list from outside the panel. The scroll view takes rows
 * from the pool and returns them to it, and OnClose clears the view, destroys the pool and stops
 * the named timer.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SayGoodPanel : PanelLogic
{
    LoopVerticalScrollRect m_scrollRect;
    List<ArenaListInfo> datas;
    GameObject item;
    string cdString;
    Text cdText;
    Button closeHelp;

    public SayGoodPanel() : base("SayGoodPanel")
    {

    }

    protected override void OnInit()
    {
        m_scrollRect = gameObject.FindChild<LoopVerticalScrollRect>("ScrollView");
        item = gameObject.FindChild("InfoPrefab");
        cdText = gameObject.FindChild<Text>("CDText");
        // The template becomes the source of the pool that InitScroll pops from and pushes to, so
        // this must run before any InitScroll call.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_SayGoodPanelInfo, item, false);


        BindButton("CloseBtn", HideSelf, UIBase.ButtonAniType.shake);
        cdString = TextManager.GetString("EnemyChallengePanel_CD");
        // Shows a zero time first, so the label is never blank before ShowCD decides between a
        // running timer and a zero display.
        cdText.text = string.Format(cdString, UtilTools.TimeFormat(0));
        closeHelp = gameObject.FindChild<Button>("CloseHelp");
        BindButton("Help", () =>
        {
            closeHelp.gameObject.SetActive(true);
        }, UIBase.ButtonAniType.shake);

        BindButton(closeHelp, () =>
        {
            closeHelp.gameObject.SetActive(false);
        }, UIBase.ButtonAniType.none);

        this.ShowCD();
        // The localized text holds literal backslash-n pairs, which are turned into real line
        // breaks here.
        gameObject.FindChild<UIText>("Desc").text = TextManager.GetString("SayGoodPanel_Desc").Replace("\\n", "\n");
    }

    /// <summary>
    /// Timer callback. The remaining count is formatted by UtilTools.TimeFormat into the
    /// placeholder of cdString. For example, 65 yields cdString with TimeFormat(65). At zero or
    /// below it shows zero and destroys the timer by its name.
    /// </summary>
    private void OnCountDownHandler(int count, params object[] args)
    {
        // Guards ticks that arrive when the label is missing.
        if (this.cdText == null)
            return;

        if (count > 0)
            this.cdText.text = string.Format(this.cdString, UtilTools.TimeFormat(count));
        else
        {
            this.cdText.text = string.Format(this.cdString, UtilTools.TimeFormat(0));
            // Destroys the same named timer that ShowCD registers and OnClose removes.
            TimerManager.Destroy("COOLDOWN_REVENGE_SAYGOOD");
        }
    }

    protected override void OnOpen(params object[] showParams)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DIG_TREASURE, 1);
    }

    protected override void OnClose(bool pushSelf)
    {
        LoopScrollManager.Clear(m_scrollRect);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_SayGoodPanelInfo);
        TimerManager.Destroy("COOLDOWN_REVENGE_SAYGOOD");
    }

    /// <summary>
    /// Keeps the list for FreshItemsCallBack and starts the loop scroll with one row per entry.
    /// Rows come from the panel's own prefab pool and are pushed back when the view recycles them.
    /// </summary>
    public void InitScroll(List<ArenaListInfo> arenaListInfos)
    {
        this.datas = arenaListInfos;
        LoopScrollManager.Start(m_scrollRect, datas.Count, FreshItemsCallBack,
            (Transform item, int index) =>
            {
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_SayGoodPanelInfo, item.gameObject);
            },
            () =>
            {
                return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_SayGoodPanelInfo);
            });
    }

    /// <summary>
    /// Starts a named countdown only while the cooldown is positive. Otherwise it calls the handler
    /// directly with 0, which writes the zero time and destroys any timer left under that name.
    /// </summary>
    public void ShowCD()
    {
        float coolDown = SkillControl.GetSkillCD(215);
        if (coolDown > 0)
            TimerManager.AddTimerCount("COOLDOWN_REVENGE_SAYGOOD", SkillControl.GetSkillCD(215), OnCountDownHandler);
        else
            this.OnCountDownHandler(0);
    }

    /// <summary>
    /// Fills one pooled row. Indexes past the list or null entries leave the row as it is. Buttons
    /// are looked up inside this row, and each closure captures this row's index.
    /// </summary>
    private void FreshItemsCallBack(GameObject infoPrefab, int index, bool bRefresh)
    {
        if (index >= datas.Count || datas[index] == null)
            return;
        infoPrefab.SetActive(true);
        infoPrefab.FindChild<Text>("MyName").text = this.datas[index].mName;
        infoPrefab.FindChild<Text>("EnemyName").text = this.datas[index].eName;
        string mSpriteName = UtilTools.GetSpriteName(datas[index].mJob, datas[index].mGender);
        // When no sprite name is found, the head keeps whatever sprite the pooled row already
        // showed.
        if (!string.IsNullOrEmpty(mSpriteName))
            infoPrefab.FindChild<UGUISprite>("MyHead").spriteName = mSpriteName;
        string eSpriteName = UtilTools.GetSpriteName(datas[index].eJob, datas[index].eGender);
        if (!string.IsNullOrEmpty(eSpriteName))
            infoPrefab.FindChild<UGUISprite>("EnemyHead").spriteName = eSpriteName;
        infoPrefab.FindChild<Text>("MyLevel").text = this.datas[index].mLevel.ToString();
        infoPrefab.FindChild<Text>("EnemyLevel").text = this.datas[index].eLevel.ToString();
        infoPrefab.FindChild<Text>("SayGoodCount").text = this.datas[index].sayGoodCount.ToString();
        Button SayGoodBtn = gameObject.FindChild<Button>("SayGoodBtn", infoPrefab);
        BindButton(SayGoodBtn, () =>
        {
            this.SayGood(datas[index].ID);
        }, UIBase.ButtonAniType.none);


        Button WatchBtn = gameObject.FindChild<Button>("WatchBtn", infoPrefab);
        BindButton(WatchBtn, () =>
        {
            ObjectManager.mRole.beHeadModel = datas[index].eRoleModel;
            // BeHeadCG holds two colon-separated entries. The first is used when Nation is 1, and
            // the second for any other nation. The chosen entry is parsed to an int for StarCG.
            Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.LocalCG, UtilTools.IntParse(ObjectManager.mRole.RevengeArenaConfig.BeHeadCG.Split(':')[ObjectManager.mRole.Nation == 1 ? 0 : 1]));
        }, UIBase.ButtonAniType.shake);
    }

    /// <summary>
    /// Sends message code 2 with the row's ID only when skill 215 has no cooldown left. Otherwise
    /// it shows a system text and sends nothing.
    /// </summary>
    private void SayGood(string id)
    {
        if (SkillControl.GetSkillCD(215) <= 0)
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DIG_TREASURE, 2, id);
        else
            SystemText.ShowNoneSystemText(TextManager.GetString("sys_info_revenge_arena_failed4"));
    }

    private void ShowBeHeadCG(RoleModel roleModel)
    {
        ObjectManager.mRole.beHeadModel = roleModel;
        // Uses the same nation-based choice from BeHeadCG as the watch button, but passes the
        // entry string without parsing it.
        Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.LocalCG, ObjectManager.mRole.RevengeArenaConfig.BeHeadCG.Split(':')[ObjectManager.mRole.Nation == 1 ? 0 : 1]);
    }

    /// <summary>
    /// Turns on just the child whose index equals (job - 1) * 2. For example, job 2 turns on child
    /// 2, and job 1 turns on child 0.
    /// </summary>
    private void SetIcon(Transform icons, int job)
    {
        for (int i = 0; i < icons.childCount; i++)
        {
            icons.GetChild(i).gameObject.SetActive((job - 1) * 2 == i);
        }
    }
}
