/*
 * Drives the main panel's widgets for several special scenes: altar buttons, a timed prisoner
 * rescue, a time-limited scene countdown, the boss-floor info list and the boss-invasion robot
 * list. Most flows start from a public entry method that subscribes handlers to
 * GameSceneManager.mSceneChanged, WorldBossManager callbacks or a role property binding. The
 * matching exit handler acts only when args[0] reports a real scene change, and it removes the
 * subscriptions made on entry. Boss and robot rows are popped from PoolManagerUtils prefab pools,
 * tracked in bossInfos, personalBossList or robotItemList, and pushed back when recycled.
 * Countdowns run as named TimerManager timers, some named from a fixed prefix plus an NPC id, so
 * stopping one needs the same name.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Protocol;

public partial class PlayerMainPanel : PanelLogic
{
    #region 废弃

    /// <summary>
    /// Fills the player's own rank and honor labels from a rank-query reply. The panel check drops
    /// replies that arrive after the panel has closed.
    /// </summary>
    protected void OnRankSelfServerCallback(VarList args, int row, int col, int index, int start)
    {
        if (!UIManager.HasPanel<PlayerMainPanel>())
        {
            return;
        }
        if (row > 0)
        {
            // Reading alternates skip and value. Starting at index 4, the rank is read from 5 and
            // the honor from 7.
            index++;
            myRankText.text = args.GetInt32(index++).ToString();
            index++;
            lblMyHoner.text = args.GetInt32(index++).ToString();
        }
        else
        {
            // With no row the player has no rank, so the localized no-rank text and an honor of 0
            // are shown.
            myRankText.text = TextManager.GetUIString("RankPanel_NoRank");
            lblMyHoner.text = "0";
        }
    }

    #endregion

    #region 祭坛

    /// <summary>
    /// Shows and binds the button named btnName only if strId resolves to an NPC object whose
    /// Nation property equals the role's nation and npcBtns has that name. In every other case the
    /// button is left as it was, not hidden.
    /// </summary>
    public void CheckAltarBtn(string btnName, string strId)
    {
        CGameObject altarObj;
        if (ObjectManager.mObjects.TryGetValue(strId, out altarObj))
        {
            if (altarObj is CNpcObject)
            {
                var altarNPC = (CNpcObject)altarObj;
                // Starts at 0 and is passed by ref for the property query to fill.
                int altarNation = 0;
                altarNPC.mDataObject.QueryPropInt("Nation", ref altarNation);
                GameObject go;
                if (altarNation == ObjectManager.mRole.Nation && npcBtns.TryGetValue(btnName, out go))
                {
                    go.SetActive(true);
                    // The click handler captures altarNPC and sends its mstrIdent through
                    // UseAltar.
                    BindButton(go.GetComponentInChildren<Button>(), delegate() { UseAltar(altarNPC.mstrIdent); }, ButtonAniType.shake);
                }
            }
        }
    }

    /// <summary>
    /// Sends the banquet-state custom message with sub-code 0 and the object id parsed from strId.
    /// The log line only records that id.
    /// </summary>
    private void UseAltar(string strId)
    {
        LogSystem.Log("monsterId:" + strId);
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_STATE_BANQUET, 0, ObjectID.FromString(strId));
    }

    #endregion

    #region 救人

    private void ShowMyReaward()
    {
        // Queries one row of the rank named by template "1008", starting at its Index + 1 and
        // filtered by player_name equal to the role's name as a wide string. The reply is handled
        // by ShowMyReawardCallBack.
        var rankInfo = TemplateManager.GetTemplateData<RankInfoData>().GetTemplate("1008");
        RankManager.QueryRankProp(2, rankInfo.RankName, rankInfo.Index + 1, 1, ShowMyReawardCallBack, 1,
            new object[] {"player_name", WideStr.Make(ObjectManager.mRole.Name)});
    }

    /// <summary>
    /// Opens BorderAwardPanel with the int found at index when a row came back, otherwise shows the
    /// no-rank message. Replies that arrive after the panel has closed are ignored.
    /// </summary>
    private void ShowMyReawardCallBack(VarList args, int row, int col, int index, int start)
    {
        if (!UIManager.HasPanel<PlayerMainPanel>())
        {
            return;
        }
        if (row > 0)
        {
            int chaoXian = args.GetInt32(index);
            UIManager.CreatePanel<BorderAwardPanel>(true, chaoXian);
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetString("PlayerMainPanel_Border_NoRank"));
        }
    }

    /// <summary>
    /// 显示解救进度条
    /// </summary>
    public void ShowSavePrisonerSlider(CGameObject go)
    {
        if (go != null)
        {
            // Kept in curSaveNpc, the field for the NPC being rescued.
            curSaveNpc = go as CNpcObject;
            int isRescuing = 0;
            curSaveNpc.mDataObject.QueryPropInt("IsRescueing", ref isRescuing);
            // Only a prisoner whose IsRescueing property is 0 triggers the request (sub-code 2
            // with its name). This method only sends the request and never shows the progress bar;
            // StartSavePrisoner does that.
            if (isRescuing == 0)
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_STATE_BANQUET, 2, WideStr.Make(curSaveNpc.Name));
            }
            else
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("PlayerMainPanel_IsRescueing"));
            }
        }
    }

    /// <summary>
    /// 解救成功
    /// </summary>
    private void SavePrisonerSuccess()
    {
        // Runs from the rescue tween's OnComplete. It hides the prisoner button and the bar,
        // breaks the role's collection action, and clears needCheckState so BorderUpdate stops
        // watching.
        npcBtns["Prisoner"].SetActive(false);
        borderCollectSlider.gameObject.SetActive(false);
        if (t != null)
        {
            t.Kill();
        }
        ObjectManager.mRole.DoAction(ActionName.BreakCollection);
        needCheckState = false;
    }

    /// <summary>
    /// Does nothing unless a rescue is running. If the role moves, casts a skill or is jump-flying,
    /// the rescue is abandoned: the tween is killed, the bar is hidden and the server is sent
    /// sub-code 3. The flag is then cleared so this happens only once per rescue.
    /// </summary>
    private void BorderUpdate()
    {
        if (!needCheckState || ObjectManager.mRole == null)
        {
            return;
        }
        if (ObjectManager.mRole.mMoveState || ObjectManager.mRole.IsPlaySkill || ObjectManager.mRole.bJumpFly)
        {
            if (t != null)
            {
                t.Kill();
            }
            borderCollectSlider.gameObject.SetActive(false);
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_STATE_BANQUET, 3); // 解除交互状态
            needCheckState = false;
        }
    }


    /// <summary>
    /// The bar is reset to 0 before it is shown, so it starts empty. It is then tweened to 1 over 5
    /// seconds, and reaching the end calls SavePrisonerSuccess. Setting needCheckState afterwards
    /// arms BorderUpdate's interrupt check.
    /// </summary>
    public void StartSavePrisoner()
    {
        borderCollectSlider.value = 0.0f;
        borderCollectSlider.gameObject.SetActive(true);
        t = borderCollectSlider.DOValue(1.0f, 5.0f).OnComplete(delegate { SavePrisonerSuccess(); });
        needCheckState = true;
    }

    /// <summary>
    /// Does the same cleanup as the success path but leaves the prisoner button as it is.
    /// </summary>
    public void BreakSavePrisoner()
    {
        needCheckState = false;
        borderCollectSlider.gameObject.SetActive(false);
        if (t != null)
        {
            t.Kill();
        }
        ObjectManager.mRole.DoAction(ActionName.BreakCollection);
    }

    #endregion

    #region 限时场景

    /// <summary>
    /// time is an absolute end time in the units of UtilTools.GetUTCTime, and the timer counts down
    /// the difference. For example, an end of 1000 with now at 940 counts down 60.
    /// </summary>
    public void SetWelfareCountDown(long time)
    {
        fightTimeRoot.SetActive(true);
        TimerManager.AddTimerCount("WelfareCountDown", time - UtilTools.GetUTCTime(),
            WelfareCountDown);
    }

    /// <summary>
    /// Timer tick; writes the remaining time as formatted text, with the null check guarding the
    /// label.
    /// </summary>
    private void WelfareCountDown(int time, params object[] args)
    {
        if (fightTimeText != null)
        {
            fightTimeText.text = UtilTools.TimeFormat(time);
        }
    }

    /// <summary>
    /// The top-right buttons and the hide button follow visible, while the welfare countdown gets
    /// the opposite. So true restores the buttons and hides the countdown.
    /// </summary>
    public void SetWelfarePMPState(bool visible)
    {
        if (rightTopBtnContainer != null)
            rightTopBtnContainer.SetActive(visible);
        if (hideTopBtn != null)
            hideTopBtn.gameObject.SetActive(visible);
        if (welfareTimeDown != null)
            welfareTimeDown.SetActive(!visible);
    }

    /// <summary>
    /// Shows the countdown and exit button, locks the map button, and subscribes
    /// OnTimeLimitSceneExit to scene changes. That handler unsubscribes itself.
    /// </summary>
    public void OnEnterTimeLimitScene()
    {
        ShowExitTimeLimitScene();
        mapBtn.interactable = false;
        GameSceneManager.mSceneChanged.AppendCalls(OnTimeLimitSceneExit);
    }

    public void OnTimeLimitSceneExit(params object[] args)
    {
        // args[0] tells whether the scene really changed. A false call leaves the UI and the
        // subscription untouched.
        bool isChange = (bool) args[0];
        if (!isChange)
        {
            return;
        }
        // Stops both named timers, hides the countdown and restores the buttons. It then
        // unsubscribes so later scene changes don't run this again.
        TimerManager.Destroy("SCENE_NEXT_REFRESH_TIM");
        TimerManager.Destroy("WelfareCountDown");
        fightTimeRoot.SetActive(false);
        fightTimeText.gameObject.SetActive(false);
        SetWelfarePMPState(true);
        mapBtn.interactable = true;
        GameSceneManager.mSceneChanged.RemoveCalls(OnTimeLimitSceneExit);
    }

    #endregion

    #region scene exit

    /// <summary>
    /// Shows the countdown root and text and binds exitActive to send the limit-time-scene message
    /// with sub-code 1.
    /// </summary>
    public void ShowExitTimeLimitScene()
    {
        fightTimeRoot.SetActive(true);
        fightTimeText.gameObject.SetActive(true);

        BindButton(exitActive, delegate()
        {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_LIMIT_TIME_SCENE, 1);//通知gs关闭
        }, ButtonAniType.shake);
    }

    #endregion

    #region rightTopBtn

    /// <summary>
    /// Builds three tabs on the rank panel's popup menu, each with its button, highlight object and
    /// a SelectRank call. Index 0 is CampType.None, 1 is CHAO and 2 is JIANG. It returns what
    /// BindTab produces for the array.
    /// </summary>
    private List<Action> InitTabDic()
    {
        var tabs = new ToggleTab[3];
        var tab = new ToggleTab();
        var parent = Extensions.FindChild(borderRankPanel, "Right/PopupMenu");
        tab.m_TabBtn = Extensions.FindChild<Button>(parent, "RankAll");
        tab.m_ActiveObj = Extensions.FindChild(parent, "RankAll/HonorS");
        tab.m_ToggleAction = () => { SelectRank(CampType.None); };
        tabs[0] = tab;

        tab = new ToggleTab();
        tab.m_TabBtn = Extensions.FindChild<Button>(parent, "RankChaoTing");
        tab.m_ActiveObj = Extensions.FindChild(parent, "RankChaoTing/CampBattleS");
        tab.m_ToggleAction = () => { SelectRank(CampType.CHAO); };
        tabs[1] = tab;

        tab = new ToggleTab();
        tab.m_TabBtn = Extensions.FindChild<Button>(parent, "RankJiangHu");
        tab.m_ActiveObj = Extensions.FindChild(parent, "RankJiangHu/OfficerS");
        tab.m_ToggleAction = () => { SelectRank(CampType.JIANG); };
        tabs[2] = tab;

        return BindTab(tabs);
    }

    #endregion

    #region zuheBoss

    public void InitBossTab()
    {
        // Creates personalBossList, bossInfos and the boss-info prefab pool, which
        // OnEnterBossScene, OnGroupIDChange and OnInfoReceived all use, so this must run before
        // them.
        personalBossList = new List<GameObject>();
        bossInfos =
            new DictionaryEx<string, GameObject>();
        killMonsterNum = Extensions.FindChild<Text>(gameObject, "KillMonsterNum/Desc");

        bossInfoPrefab = Extensions.FindChild(gameObject, "BossInfoPrefab");
        prefabContainer = Extensions.FindChild<Transform>(gameObject, "BossInfoGroup");
        personalBoss = Extensions.FindChild(gameObject, "PersonalBossState");
        killMosterObj = Extensions.FindChild(gameObject, "KillMonsterNum");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_BossInfoPrefab, bossInfoPrefab);

        // The kill count is clamped to KillMonsterMaxNum. With 37 kills and a max of 30, "30/30"
        // goes into the KillMonsterNum format.
        killMonsterNum.text =
            string.Format(TextManager.GetUIString("KillMonsterNum"),
                UtilTools.StringBuilder((ObjectManager.mRole.killMonsterNumRecordData.GetKillMonsterNum() >
                                         GameConfigManager.GetIntVal("KillMonsterMaxNum")
                    ? GameConfigManager.GetIntVal("KillMonsterMaxNum")
                    : ObjectManager.mRole.killMonsterNumRecordData.GetKillMonsterNum()), "/",
                    GameConfigManager.GetIntVal("KillMonsterMaxNum")));
    }

    /// <summary>
    /// Handles kill-count change events, where args[0] is the new count, using the same clamp. With
    /// 12 kills and a max of 30 the text gets "12/30".
    /// </summary>
    private void KillMonsterNumCallBack(params object[] args)
    {
        int killCount = (int) args[0];
        killMonsterNum.text =
            string.Format(TextManager.GetUIString("KillMonsterNum"),
                UtilTools.StringBuilder((killCount > GameConfigManager.GetIntVal("KillMonsterMaxNum")
                    ? GameConfigManager.GetIntVal("KillMonsterMaxNum")
                    : killCount),
                    "/", GameConfigManager.GetIntVal("KillMonsterMaxNum")));
    }

    /// <summary>
    /// Entry order matters. Stale personal rows are recycled first, then the floor is computed and
    /// its personal-boss entry shown, and the left tab at index 5 is selected and revealed. Both
    /// WorldBossManager callbacks are subscribed before the boss-info query is sent, so the reply
    /// is handled. Qinggong is disabled until OnExitBossScene re-enables it, and GroupID changes
    /// are routed to OnGroupIDChange.
    /// </summary>
    public void OnEnterBossScene()
    {
        RecyclePeronalBoss();
        // floorCount is a 0-based position in BossHangUpScene, while floors in the template data
        // are 1-based, hence the + 1.
        floorCount = GetFloorCount();
        SerPersonalBossState(floorCount + 1);
        ObjectManager.mRole.killMonsterNumRecordData.killMonsterNumChanged.AppendCalls(KillMonsterNumCallBack);
        OnHideTopBtnClick();
        leftTabFunc[5]();
        WorldBossManager.SceneBossInfoCallBack.AppendCalls(QuerySceneBossCallBack);
        WorldBossManager.SceneSingleBossInfoCallBack.AppendCalls(SingleBossStateChangeCallBack);
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_QUERY_BOSS_INFO);
        leftTabs[5].m_TabBtn.gameObject.SetActive(true);
        GameSceneManager.mSceneChanged.AppendCalls(OnExitBossScene);
        ObjectManager.mRole.CanUseQinggong(false);
        RefreshRideBtn();
        BindPropManager.BindProp(ObjectManager.mRole, "GroupID", OnGroupIDChange, true);
    }

    /// <summary>
    /// Uses only the first personal boss of the floor, so the floor needs at least one entry. The
    /// entry is hidden once that boss's task is complete. Clicking it path-finds to the NPC and
    /// opens BossSoloPanel for that boss on arrival.
    /// </summary>
    private void SerPersonalBossState(int floor)
    {
        List<BossClient> infos =
            TemplateManager.GetTemplateData<BossClientData>().GetFloorBossList((int) BossClientData.BossType.Personal, floor);
        personalBoss.SetActive(!ObjectManager.mRole.questRepeatRecordData.TaskIsComplete(infos[0].TaskID));
        Text descText = personalBoss.FindChild<Text>("Desc");
        descText.text = string.Format(TextManager.GetUIString("PersonalBossKill"), UtilTools.ConvertNumToChar(floor));
        BindButton(personalBoss.GetComponent<Button>(),
            delegate
            {
                FindRoadTool.FindPath(infos[0].SceneID.ToString(), UtilTools.ParseVector3(infos[0].NPCPos), 2, () =>
                {
                    UIManager.CreatePanel<BossSoloPanel>(true,infos[0]);
                });
            }, ButtonAniType.shake);
    }

    /// <summary>
    /// Stores GroupID in the field groupID, which OnInfoReceived reads to decide whether new rows
    /// start visible.
    /// </summary>
    private void OnGroupIDChange(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt("GroupID", ref groupID);
        // -1 restores the public boss rows, the kill counter and the personal entry, and recycles
        // any group rows. Any other value swaps to the group view, whose exit button sends the
        // exit-group-boss message.
        if (groupID == -1)
        {
            foreach (KeyValuePair<string, GameObject> kv in bossInfos)
            {
                kv.Value.SetActive(true);
            }
            fightTimeRoot.SetActive(false);
            SerPersonalBossState(floorCount + 1);
            killMosterObj.SetActive(true);
            RecyclePeronalBoss();
        }
        else
        {
            personalBoss.SetActive(false);
            killMosterObj.SetActive(false);
            fightTimeRoot.SetActive(true);
            BindButton(exitActive, delegate { GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_EXIT_GROUP_BOSS); },
                ButtonAniType.shake);
            foreach (KeyValuePair<string, GameObject> kv in bossInfos)
            {
                kv.Value.SetActive(false);
            }
            List<BossClient> infos =
                TemplateManager.GetTemplateData<BossClientData>().GetFloorBossList((int) BossClientData.BossType.Personal,
                    floorCount + 1);
            // Pops one row per personal boss of the current floor and tracks each in
            // personalBossList so RecyclePeronalBoss can return it.
            for (int i = 0; i < infos.Count; i++)
            {
                GameObject groupInfo = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_BossInfoPrefab);
                groupInfo.SetActive(true);
                groupInfo.FindChild<UGUISprite>("monsterIcon").spriteName = infos[i].IconPath;
                groupInfo.transform.AttachTo(prefabContainer);
                Button btn = groupInfo.GetComponent<Button>();
                groupInfo.GetComponentInChildren<Text>().text = string.Format(TextManager.GetUIString("PersonalBossNotKill"),
                    TextManager.GetNameString(infos[i].Name));
                // The local copy gives each click closure its own boss. Capturing the shared loop
                // variable i would read infos[infos.Count] after the loop ends.
                BossClient boss = infos[i];
                BindButton(btn, delegate 
                    {
                        // Hang-up is turned off for the trip and turned back on in the arrival
                        // callback.
                        HangUpManager.CloseHangup();
                        FindRoadTool.FindPath(boss.SceneID.ToString(), boss.bossPos, 2,
                        () =>
                        {
                            HangUpManager.SetHangUp();
                        });
                    }, ButtonAniType.shake);
                personalBossList.Add(groupInfo);
            }
        }
    }

    /// <summary>
    /// Pushes every tracked personal row back to the shared boss-info pool, then clears the list so
    /// a second call can't push the same rows again.
    /// </summary>
    private void RecyclePeronalBoss()
    {
        for (int i = 0; i < personalBossList.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_BossInfoPrefab, personalBossList[i]);
        }
        personalBossList.Clear();
    }

    private int GetFloorCount()
    {
        // Returns the current scene's position in the comma-separated BossHangUpScene list. With
        // "101,102,103" and scene 102 the result is 1. A scene not in the list also yields 0, the
        // same as the first entry.
        string[] bossSceneList = GameConfigManager.GetStrVal("BossHangUpScene").Split(',');
        for (int i = 0; i < bossSceneList.Length; i++)
        {
            if (bossSceneList[i].Equals(GameSceneManager.sceneID.ToString()))
            {
                return i;
            }
        }
        return 0;
    }

    private string GetSoloBossID()
    {
        // Returns the Name field of the current floor's first personal boss.
        List<BossClient> infos =
                TemplateManager.GetTemplateData<BossClientData>().GetFloorBossList((int)BossClientData.BossType.Personal,
                    floorCount + 1);
        return infos[0].Name;
    }

    private void SingleBossStateChangeCallBack(params object[] param)
    {
        // The reply is read from slot 1 on, since the pre-increment skips slot 0: the NPC id is at
        // 1 and the state at 2.
        var varList = (VarList) param[0];
        int idx = 0;
        var npcId = varList.GetString(++idx, string.Empty);
        int state = varList.GetInt32(++idx, 0);
        // Pass is forwarded as 0, which shows the boss as refreshed. States above Fail are
        // forwarded with the state value itself used as the countdown. Fail and any other lower
        // state change nothing.
        if (state == (int) GroupBossState.Pass)
        {
            OnInfoReceived(npcId, 0);
        }
        else if (state > (int) GroupBossState.Fail)
        {
            OnInfoReceived(npcId, state);
        }
    }

    /// <summary>
    /// The reply is read as a count at slot 1, then one (wide-string id, state, scene id) triple
    /// per boss. With a count of 2, the bosses sit at slots 2-4 and 5-7. Bosses in other scenes are
    /// skipped only after all three fields are read, which keeps the cursor aligned.
    /// </summary>
    private void QuerySceneBossCallBack(params object[] param)
    {
        var varList = (VarList) param[0];
        int idx = 0;
        int count = varList.GetInt32(++idx, 0);
        for (int i = 0; i < count; i++)
        {
            string npcId = varList.GetWideStr(++idx, string.Empty);
            int state = varList.GetInt32(++idx, 0);
            int sceneId = varList.GetInt32(++idx, 0);
            if (sceneId != GameSceneManager.sceneID)
            {
                continue;
            }
            OnInfoReceived(npcId, state);
        }
    }

    /// <summary>
    /// On a real scene change this undoes OnEnterBossScene. It unbinds GroupID, hides tab 5,
    /// returns every public row to the pool, stops their countdowns, drops the WorldBossManager and
    /// scene-change subscriptions, and re-enables qinggong. Rows in personalBossList are not
    /// recycled here; the next OnEnterBossScene does that.
    /// </summary>
    public void OnExitBossScene(params object[] args)
    {
        bool isChange = (bool) args[0];
        if (!isChange)
        {
            return;
        }
        BindPropManager.UnBindProp(ObjectManager.mRole, "GroupID", OnGroupIDChange);
        leftTabs[5].m_TabBtn.gameObject.SetActive(false);
        foreach (KeyValuePair<string, GameObject> kv in bossInfos)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_BossInfoPrefab, kv.Value);
        }
        // Must run before bossInfos.Clear, because each timer name is built from a key.
        foreach (KeyValuePair<string, GameObject> kv in bossInfos)
        {
            if (TimerManager.IsHaveTimer("BossJHCountDown" + kv.Key))
            {
                TimerManager.Destroy("BossJHCountDown" + kv.Key);
            }
        }
        bossInfos.Clear();
        WorldBossManager.SceneBossInfoCallBack.RemoveCalls(QuerySceneBossCallBack);
        WorldBossManager.SceneSingleBossInfoCallBack.RemoveCalls(SingleBossStateChangeCallBack);
        ObjectManager.mRole.CanUseQinggong(true);
        GameSceneManager.mSceneChanged.RemoveCalls(OnExitBossScene);
    }

    /// <summary>
    /// Personal-type bosses are ignored here, since the group view shows them instead. Each other
    /// NPC id gets one row, created on first sight. A nonzero time is used as a countdown; zero
    /// shows the boss as refreshed and stops any running countdown for it.
    /// </summary>
    public void OnInfoReceived(string npcId, int time)
    {
        GameObject bossInfo = null;
        BossClient template = TemplateManager.GetTemplateData<BossClientData>().GetTemplate(npcId);
        if (template != null && template.Type == (int) BossClientData.BossType.Personal)
        {
            return;
        }
        // An existing row is reused; only a new row is popped, given its icon, attached and
        // registered. It starts visible only while groupID is -1.
        if (bossInfos.TryGetValue(npcId, out bossInfo))
        {
        }
        else
        {
            bossInfo = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_BossInfoPrefab);
            bossInfo.SetActive(groupID == -1);
            bossInfo.FindChild<UGUISprite>("monsterIcon").spriteName =
                TemplateManager.GetTemplateData<BossClientData>().GetTemplate(npcId).IconPath;
            bossInfo.transform.AttachTo(prefabContainer);
            bossInfos.Add(npcId, bossInfo);
        }
        Button btn = bossInfo.GetComponent<Button>();
        BindButton(btn,
            delegate
            {
                // The template is looked up when the row is clicked, and hang-up is paused during
                // the path-finding.
                string sceneId = TemplateManager.GetTemplateData<BossClientData>().GetTemplate(npcId).SceneID.ToString();
                Vector3 pos = TemplateManager.GetTemplateData<BossClientData>().GetTemplate(npcId).bossPos;
                HangUpManager.CloseHangup();
                FindRoadTool.FindPath(sceneId, pos, 2,
                    () => { HangUpManager.SetHangUp(); });
            }, ButtonAniType.shake);
        if (time != 0)
        {
            // npcId and bossInfo arrive as args[0] and args[1] in OnBossCountDown.
            TimerManager.AddTimerCount("BossJHCountDown" + npcId, time, OnBossCountDown, npcId, bossInfo);
        }
        else
        {
            bossInfo.GetComponentInChildren<Text>().text =
                string.Format(TextManager.GetString("PlayerMainPanel_Border_BossHasRefresh"),
                    TextManager.GetNameString(npcId));
            TimerManager.Destroy("BossJHCountDown" + npcId);
        }
    }

    private void OnBossCountDown(int time, params object[] args)
    {
        // While the role's GroupID isn't -1 the public rows are hidden, so a tick only returns
        // early; the timer is not stopped here.
        int groupId = 0;
        ObjectManager.mRole.mDataObject.QueryPropInt("GroupID", ref groupId);
        if (groupId != -1)
        {
            return;
        }
        // A positive time shows the boss name with minutes and seconds. Zero or less shows the
        // refreshed text, and the timer destroys itself by its npc-based name.
        if (time > 0)
        {
            ((GameObject) args[1]).GetComponentInChildren<Text>().text =
                string.Format(TextManager.GetUIString("PlayerMainPanel_Border_BossCountDown"),
                    TextManager.GetNameString((string) args[0]), UtilTools.TimeFormatWithoutHour(time));
        }
        else
        {
            ((GameObject) args[1]).GetComponentInChildren<Text>().text =
                string.Format(TextManager.GetString("PlayerMainPanel_Border_BossHasRefresh"),
                    TextManager.GetNameString((string) args[0]));
            TimerManager.Destroy("BossJHCountDown" + (string) args[0]);
        }
    }

    #endregion

    #region 怪物来袭

    /// <summary>
    /// 初始化怪物来袭
    /// </summary>
    private void InitBossInvadePanel()
    {
        // Creates the lists and dictionary, finds the widgets and creates two pools. The rank pool
        // is built from the BossInfoPrefab object, the same one InitBossTab pools, but under its
        // own key. It binds the award button (sub-code 2) and the follow button, then asks for the
        // invasion state with sub-code 0.
        robotItemList = new List<GameObject>();
        robotStateDic = new Dictionary<string, RobotInfo>();
        bossInvadePrefabList = new List<GameObject>();
        bossInvadeInfoList = new List<BossInvadeInfo>();

        bossAwardBtn = Extensions.FindChild<Button>(gameObject, "bossInvadeAward");
        bossInvadeRankPrefab = Extensions.FindChild(gameObject, "BossInfoPrefab");
        bossInavdeRankContainer = Extensions.FindChild<Transform>(gameObject, "BossInvadeGroup");

        followBossBtn = Extensions.FindChild<Button>(gameObject, "FollowBossBtn");

        robotItem = Extensions.FindChild(gameObject, "robotItem");
        robotItemContainer = Extensions.FindChild<Transform>(gameObject, "RobotContainer");
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_BossInvade_RankInfo, bossInvadeRankPrefab);
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_BossInvade_RobotItem, robotItem);

        BindButton(bossAwardBtn, delegate { GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_BOSS_INVADE, 2); },
            ButtonAniType.shake);
        BindButton(followBossBtn, delegate
        {
            // bossPosX and bossPosZ are read when clicked, not when bound, with y fixed at 0.
            FindRoadTool.FindPath(GameSceneManager.sceneID.ToString(), new Vector3(bossPosX, 0, bossPosZ), 2);
        }, ButtonAniType.shake);

        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_BOSS_INVADE, 0);
    }

    public void ShowBossAwardBtn(bool visible)
    {
        bossAwardBtn.gameObject.SetActive(visible);
    }

    public void EnterBossInvadeScene()
    {
        // Subscribes the exit handler, then after a delay timer of 1 requests sub-codes 0 and 5
        // through BossInvadeSceneCallBack.
        GameSceneManager.mSceneChanged.AppendCalls(ExitBossInavedeScene);
        TimerManager.AddDelayTimer("EnterBossInvadeScene", 1, delegate { BossInvadeSceneCallBack(); });
    }

    private void BossInvadeSceneCallBack(params object[] args)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_BOSS_INVADE, 0);
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_BOSS_INVADE, 5);
    }

    public void ExitBossInavedeScene(params object[] args)
    {
        // Only a real scene change ends the invasion view.
        bool isChange = (bool) args[0];
        if (!isChange)
        {
            return;
        }
        BossInvadeEnd();
    }

    private void BossInvadeStart(int leftTime, int nation, int sceneID)
    {
        // A role with Nation 0 ignores the invasion start.
        if(ObjectManager.mRole.Nation == 0)
        {
            return;
        }

        // startNation is kept for ShowStartRobotState's stage filter.
        startNation = nation;
        // The invasion scene for today comes from the local day of week. Being in it switches the
        // panel to invasion mode: tab 6, the countdown and the follow button are shown, and the
        // exit, preview and activity widgets are hidden.
        if (GameSceneManager.sceneID == GameConfigManager.GetBossInvadeScene((int)UtilTools.GetLocalDataTime().DayOfWeek))
        {
            leftTabs[6].m_TabBtn.gameObject.SetActive(true);
            leftTabFunc[6]();
            fightTimeRoot.SetActive(true);
            exitActive.gameObject.SetActive(false);
            BossInvadeCountDown(leftTime);
            btnFuncPre.gameObject.SetActive(false);
            ShowFuncActivityPreBtn(false);
            followBossBtn.gameObject.SetActive(true);
            activityPart.gameObject.SetActive(false);
        }
        else
        {
            // Outside that scene a confirm box names the invading nation and the scene. OK
            // path-finds only when today's scene id is one of the two listed values; any other id
            // only logs a warning with the day.
            SystemPrompt.ShowMsgBox(string.Empty,
                                        string.Format(TextManager.GetUIString("BossInvadeStart"), TextManager.GetUIString("CharacterPanel_Nation_" + nation),
                                        MapConfigManager.GetNationNameAndSceneNameBySceneId(sceneID)),
                                        PromptType.Style.CANCEL_OK, delegate(PromptType data)
                                        {
                                            int invadeSceneID = GameConfigManager.GetBossInvadeScene((int)UtilTools.GetLocalDataTime().DayOfWeek);

                                            if (invadeSceneID == 8 || invadeSceneID == 58)
                                            {
                                                FindRoadTool.FindPath(invadeSceneID.ToString(), new Vector3(bossPosX, 0, bossPosZ), 2);
                                            }
                                            else
                                            {
                                                LogSystem.LogWarning(invadeSceneID + " " + UtilTools.GetLocalDataTime().DayOfWeek);

                                            }
                                        });
        }
    }

    public void ShowRobotState(VarList args, int index)
    {
        // Reads a count at index, then one (stageID, state, camp) triple per robot. With a count
        // of 1 at index 3, the values come from 4, 5 and 6. Entries are keyed by the resolved NPC
        // id, so a repeated report overwrites instead of duplicating. index is a value parameter,
        // so the caller's position doesn't move.
        int count = args.GetInt32(index++);
        for (int i = 0; i < count; i++)
        {
            int stageID = args.GetInt32(index++);
            int state = args.GetInt32(index++);
            int camp = args.GetInt32(index++);
            string npcId = TemplateManager.GetTemplateData<BossInvadeStageData>().GetNpcID(GenerateSceneNpcID(stageID));
            robotStateDic[npcId] = new RobotInfo(npcId, state, camp);
        }
        ShowRobotItem();
    }

    /// <summary>
    /// 开始前显示机器人状态
    /// </summary>
    private void ShowStartRobotState()
    {
        // Selects stages whose ID / 10 equals startNation and whose ID % 10 isn't the boss refresh
        // state. ID 23 gives nation 2 and slot 3. Each selected stage is seeded as NONE with its
        // stage camp, without removing existing entries.
        List<TplBossInvadeStage> stageDatas = new List<TplBossInvadeStage>();
        var tmpStageDatas = TemplateManager.GetTemplateData<BossInvadeStageData>();
        for (int i = 0; i < tmpStageDatas.GetAll().Length; i++)
        {
            var stage = tmpStageDatas.GetAll()[i];
            if(stage.ID/10 == startNation && stage.ID % 10 != (int)MonsterRefreshState.boss)
            {
                stageDatas.Add(stage);
            }
        }

        for (int i = 0; i < stageDatas.Count; i++)
        {
            robotStateDic[stageDatas[i].StageNpc] = new RobotInfo(stageDatas[i].StageNpc, (int)RobotState.NONE, stageDatas[i].Camp);
        }
        ShowRobotItem();
    }

    /// <summary>
    /// 显示机器人状态
    /// </summary>
    private void ShowRobotItem()
    {
        // Rebuilds the list from scratch: every old row is recycled, then one pooled row is popped
        // per dictionary entry.
        RecycleRobotItem();
        foreach (KeyValuePair<string, RobotInfo> kv in robotStateDic)
        {
            GameObject robotItemClone = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_BossInvade_RobotItem);
            Button btn = robotItemClone.GetComponent<Button>();
            Text content = robotItemClone.FindChild<Text>("Text");
            Text desc = robotItemClone.FindChild<Text>("Desc");
            robotItemClone.SetActive(true);
            robotItemClone.transform.AttachTo(robotItemContainer);
            robotItemList.Add(robotItemClone);
            RobotInfo info = kv.Value;
            // soundsLike is 2 when the scene's nation is the role's nation and 1 otherwise. It
            // picks the description key suffix and is compared with the robot's camp in the alive
            // branch.
            int soundsLike = GameSceneManager.miNation == ObjectManager.mRole.Nation? 2 : 1;
            // The template key is the NPC id followed by the scene's nation, so key "N" in nation
            // 3 reads "N3".
            var data = TemplateManager.GetTemplateData<BossInvadeStageData>().GetTemplate(UtilTools.StringBuilder(kv.Key, GameSceneManager.miNation));

            // info is declared inside the loop, so each closure checks its own robot. Dead robots
            // don't start path-finding.
            BindButton(btn, delegate
            {
                if(info.state != (int)RobotState.DEAD)
                {
                    FindRoadTool.FindPath(GameSceneManager.sceneID.ToString(), data.NpcPos, 2);
                }
                
            }, ButtonAniType.shake);

            desc.text = TextManager.GetUIString(string.Format("{0}_Desc{1}", data.StageNpc, soundsLike));

            if(info.state == (int)RobotState.NONE)
            {
                content.text = UtilTools.StringBuilder(TextManager.GetNameString(kv.Key), "(", TextManager.GetUIString("RobotNotActive"), ")");
            }
            else if(info.state == (int)RobotState.ALIVE)
            {
                if(soundsLike == info.camp) //保卫
                {
                    content.text = LabelTool.BattleGreen(UtilTools.StringBuilder(TextManager.GetNameString(kv.Key), "(", TextManager.GetUIString("RobotDefense"), ")"));
                }
                else  //入侵
                {
                    content.text = LabelTool.BattleRed(UtilTools.StringBuilder(TextManager.GetNameString(kv.Key), "(", TextManager.GetUIString("RobotInvade"), ")"));
                }
            }
            else if(info.state == (int)RobotState.DEAD)
            {
                // Compares the robot's camp with the template's camp, not with soundsLike as the
                // alive branch does.
                if(info.camp == data.Camp) //保卫失败
                {
                    content.text = UtilTools.StringBuilder(TextManager.GetNameString(kv.Key), "(", TextManager.GetUIString("RobotFailed"), ")");
                }
                else  //入侵成功
                {
                    content.text = UtilTools.StringBuilder(TextManager.GetNameString(kv.Key), "(", TextManager.GetUIString("RobotSuccess"), ")");
                }
            }
        }
    }

    private void RecycleRobotItem()
    {
        // Returns every row to the robot pool and clears the list so no row is pushed twice.
        for (int i = 0; i < robotItemList.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_BossInvade_RobotItem, robotItemList[i]);
        }
        robotItemList.Clear();
    }

    public void BossInvadeCountDown(int leftTime)
    {
        // Any running invasion timer is destroyed first, so a repeated call restarts the countdown
        // instead of running two. Ticks go to BossInvadePassCountDown.
        if (TimerManager.IsHaveTimer("BossInvadeCountDown"))
        {
            TimerManager.Destroy("BossInvadeCountDown");
        }
        TimerManager.AddTimerCount("BossInvadeCountDown", leftTime, BossInvadePassCountDown);
    }

    #endregion
}
