/*
 * Drives several parts of the main HUD: the boss-invade rank list and its timer, the world boss
 * damage ranking with its boss effect and collision unit, the camp battle flag list and
 * countdowns, and the setup of the character header. Server data arrives as a VarList plus a start
 * index; each reader takes values in a fixed order and moves the index forward as it goes.
 * InitBossRank must run before the rank callbacks it registers, because they rely on the scroll
 * rect and list it creates. InitCampBattle must create the flag pool before InitLeftFlag pops from
 * it. Work that needs the camp battle part before it has loaded is queued in campBattleCallBack.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using System.Collections.Generic;
using System.Linq;
using System;

using Galletro.Client.Core.Util;

using DG.Tweening;

using static MessageDefine;

public partial class PlayerMainPanel : PanelLogic
{
    /// <summary>
    /// Tick handler for the boss-invade countdown: while count is positive it shows the remaining
    /// seconds, and once count reaches zero or below it stops the named timer instead of showing a
    /// value.
    /// </summary>
    private void BossInvadePassCountDown(int count, params object[] args)
    {
        if (count > 0)
        {
            fightTimeText.text = UtilTools.ConvertSecsToMinute(count);
        }
        else
        {
            // The timer is checked before it is destroyed, so a tick that arrives after
            // BossInvadeEnd has already removed the timer does nothing.
            if (TimerManager.IsHaveTimer("BossInvadeCountDown"))
                TimerManager.Destroy("BossInvadeCountDown");
        }
    }

    /// <summary>
    /// Ends the boss-invade event in the HUD by hiding its left tab and panel and falling back to
    /// the Task tab. It also hides the fight timer, shows the activity preview button again, and
    /// stops the countdown timer.
    /// </summary>
    public void BossInvadeEnd()
    {
        leftTabs[(int)(EnumLeftFunc.BossInvade)].m_TabBtn.gameObject.SetActive(false);
        leftTabs[(int)(EnumLeftFunc.BossInvade)].m_TabPanel.gameObject.SetActive(false);
        // The Task tab handler runs only when Task is not already selected, so the tab is not
        // reopened when it is already showing.
        if (selected != EnumLeftFunc.Task)
        {
            leftTabFunc[(int)EnumLeftFunc.Task]();
        }
        fightTimeRoot.SetActive(false);
        ShowFuncActivityPreBtn(true);
        if (TimerManager.IsHaveTimer("BossInvadeCountDown"))
            TimerManager.Destroy("BossInvadeCountDown");
    }

    /// <summary>
    /// Rebuilds the boss-invade ranking from a message with this layout: two ints that are skipped,
    /// the boss X and Z position, a count, then count pairs of name and dps. The entry order from
    /// the server becomes the displayed rank.
    /// </summary>
    public void RefreshBossInvadeRankAndPos(VarList args, int index)
    {
        bossInvadeInfoList.Clear();
        
        // These two values are read only to move index past them; the boss position starts at the
        // third value.
        args.GetInt32(index++, 0);
        args.GetInt32(index++, 0);
        bossPosX = args.GetFloat(index++, 0);
        bossPosZ = args.GetFloat(index++, 0);

        int count = args.GetInt32(index++, 0);
        for (int i = 0; i < count; i++)
        {
            BossInvadeInfo info = new BossInvadeInfo();
            info.name = args.GetWideStr(index++, string.Empty);
            info.dps = args.GetInt32(index++, 0);
            bossInvadeInfoList.Add(info);
        }
        ShowBossInvadeRank();
    }

    /// <summary>
    /// Handles a boss-invade state message. READY does nothing. START reads a round and a scene id,
    /// and any other state reads nothing after the state value.
    /// </summary>
    public void BossInaveStateCallBack(VarList args, int index)
    {
        BossInvadeState state = (BossInvadeState)args.GetInt32(index++, 0);
        switch (state)
        {
            case BossInvadeState.BOSS_INVADE_READY:
                break;
            case BossInvadeState.BOSS_INVADE_START:
                int round = args.GetInt32(index++, 0);
                int sceneId = args.GetInt32(index++, 0);
                int npcid = GameConfigManager.GetBossInvadeScene(sceneId);
                // Integer division, so for example an npcid of 120 gives 120 / 50 + 1 = 3, and an
                // npcid of 49 gives 1.
                int currId = npcid / 50 + 1;
                BossInvadeStart(round, currId, npcid);
                ShowStartRobotState();
                // The activity timer is started only when the local role exists; the rest of the
                // START handling runs either way.
                if (ObjectManager.mRole != null)
                {
                    ObjectManager.mRole.StartAvtivityTimeDown(ATDSDefine.BossInvade, 1L, ATDState.Opening);
                }
                break;
        }
    }

    //魔王城活动排行榜
    private void ShowBossInvadeRank()
    {
        // Rows from the previous refresh go back to the pool first, so repeated refreshes reuse
        // objects instead of stacking extra rows.
        RecycleBossInvadePrefab();
        for (int i = 0; i < bossInvadeInfoList.Count; i++)
        {
            GameObject obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_BossInvade_RankInfo);
            Text name = obj.FindChild<Text>("name");
            Text rank = obj.FindChild<Text>("rank");
            Text hit = obj.FindChild<Text>("hit");
            name.text = bossInvadeInfoList[i].name;
            // Rank comes from the row's position in the list and not from the message, so the
            // first entry shows as 1.
            rank.text = (i + 1).ToString();
            hit.text = bossInvadeInfoList[i].dps.ToString();
            obj.SetActive(true);
            obj.transform.AttachTo(bossInavdeRankContainer);
            // Keeping each row here is what lets RecycleBossInvadePrefab return it to the pool on
            // the next refresh.
            bossInvadePrefabList.Add(obj);      
        }
    }
    private void RecycleBossInvadePrefab()
    {
        for (int i = 0; i < bossInvadePrefabList.Count; i++)
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_BossInvade_RankInfo, bossInvadePrefabList[i]);
        }
        bossInvadePrefabList.Clear();
    }
    /// <summary>
    /// Builds an id by putting a digit in front of id as text: in scene 8, id 23 gives "123", which
    /// parses to 123; in any other scene it gives "223".
    /// </summary>
    private int GenerateSceneNpcID(int id)
    {
        return UtilTools.IntParse(GameSceneManager.sceneID == 8 ? "1" + id : "2" + id);
    }

    /// <summary>
    /// Sets up the world boss rank panel. It caches its UI parts, registers this panel's handlers
    /// on WorldBossManager, and creates the row pool from the rankPrefab template. The handlers are
    /// assigned rather than added, so each one replaces any handler registered earlier.
    /// </summary>
    private void InitBossRank()
    {
        // Begins in the open state, so the first click on the close button slides the panel out to
        // -378 (see OnClickDemageRankToggle).
        isOpenRnakPanel = true;
        bossSceneMonsterData = TemplateManager.GetTemplateData<BossSceneMonsterData>();
        m_scrollRect = this.gameObject.FindChild<LoopVerticalScrollRect>("BossRankScroll");
        rankBossList = new List<WorldBossRankInfo>();
        myBossRank = this.gameObject.FindChild<Text>("MyRank");
        myBossHurt = this.gameObject.FindChild<Text>("MyHit");
        rankContainer = this.gameObject.FindChild("rankContainer");
        rankPrefab = this.gameObject.FindChild("rankPrefab");
        rankCloseBtn = this.gameObject.FindChild<Button>("rankCloseBtn");
        WorldBossManager.QueryBossRankInfo = OpenRankPanelCallBack;
        WorldBossManager.QueryBossSelfRankInfo = ShowSelfBossRank;
        WorldBossManager.QueryEliteStateInfo = ShowMiniMapEliteInfo;
        WorldBossManager.QuerySingleEliteInfo = ShowSingleEliteinfo;

        BindButton(rankCloseBtn, OnClickDemageRankToggle, UIBase.ButtonAniType.shake, true, 0f);
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_WorldBoss_RankInfo, rankPrefab, false);
    }

    /// <summary>
    /// Reads the scene's boss state property into bossState. That field is checked again later by
    /// the effect-loading callback in SetMapCollison.
    /// </summary>
    void WorldBossStateChanged(string strPropName)
    {
        GameSceneManager.mScene.QueryPropInt(strPropName, ref bossState);
        //死亡回调
        if (bossState == 3)
        {
            // The dynamic unit and the effect are torn down separately, so a missing effect does
            // not leave the collision unit in place.
            if (mDynamic != null)
            {
                mDynamic.SetCustomCollision(false);
                GameSceneManager.scene.RemoveDynamicUnit(mDynamic, true, false);
                mDynamic = null;
            }
            if (effectObj != null)
            {
                DestroyUtils.GameDestory(effectObj);
                effectObj = null;
            }
        }
        //开始回调
        else if (bossState == 2)
        {
            // This rebuilds both the effect and the collision unit; an earlier collision unit is
            // removed inside SetMapCollison.
            SetMapCollison();
        }
    }

    //更新本地侨头怪状态
    private void ShowSingleEliteinfo(VarList arg0, int arg1)
    {
        // Every single-elite message adds one to the count, so the same index sent twice is
        // counted twice.
        deadMonsterNum++;
        int index = arg0.GetInt32(arg1++, 0);
        // The message index is used as it stands, on the same monsterState array that
        // ShowMiniMapEliteInfo fills starting at position 1.
        monsterState[index] = false;
        if (BossSceneMonsterCallBack != null)
        {
            BossSceneMonsterCallBack(index);
        }
    }
    //查看侨头怪状态
    private void ShowMiniMapEliteInfo(int count)
    {
        deadMonsterNum = count;
        // The lists are offset by one: WorldBossManager.monsterState[0] goes to monsterState[1],
        // and each slot's display is refreshed with the negated state.
        for (int i = 0; i < WorldBossManager.monsterState.Length; i++)
        {
            monsterState[i + 1] = WorldBossManager.monsterState[i];
            FreshSingleMonsterState(i + 1, !WorldBossManager.monsterState[i]);
        }

    }
    //显示玩家自己排名
    private void ShowSelfBossRank(VarList args, int index)
    {
        // Rank is read as an int and damage as a 64-bit value. The damage is shown through
        // ConvertNumber, and the rank is also kept in mBossRank.
        int rank = args.GetInt32(index++, 0);
        long hurt = args.GetInt64(index++, 0);

        mBossRank = rank;
        myBossRank.text = rank.ToString();
        myBossHurt.text = UtilTools.ConvertNumber(hurt);
    }
    //打开排行榜界面和信息
    private void InitBossRankInfo()
    {
        // Resets the panel to placeholders and empties the scroll list before new rank data
        // arrives; mBossRank goes back to 0 until ShowSelfBossRank sets it.
        myBossHurt.text = TextManager.GetUIString("NoData");
        myBossRank.text = TextManager.GetUIString("NoData");
        bossRankPanel.SetActive(true);
        LoopScrollManager.Clear(m_scrollRect);
        mBossRank = 0;
    }
    //设置世界BOSS碰撞属性
    void SetMapCollison()
    {
        // Without a boss template there is no effect path or collision data, so neither the effect
        // nor the collision unit is created.
        if (WorldBossManager.curBossInfo.tplBoss == null)
        {
            return;
        }

        BossClient bossData = WorldBossManager.curBossInfo.tplBoss;

        // The effect loads asynchronously, while the collision unit below is created right away.
        // The effect can therefore appear after the collision is active, or not at all if the boss
        // state changes to 3 before loading finishes.
        ResourceManagerEx.LoadRes(bossData.EffectPath, (args) =>
            {
                GameObject effectTempObj = args[0] as GameObject;
                if (effectTempObj != null)
                {
                    // The effect is only created when effectObj is null and the boss is not dead,
                    // so a repeated start callback does not stack a second effect.
                    if (effectObj == null && bossState != 3)
                    {
                        GameObject effectObjInstance = CacheObjects.Instantiate(effectTempObj, Vector3.zero, Quaternion.identity) as GameObject;
                        Vector3 pos = Vector3.zero;
                        // Only X scale comes from the template, chosen by the role's camp, JIANG
                        // or any other camp; Y and Z stay at 1.
                        pos.x = ObjectManager.mRole.Nation == (int)CampType.JIANG ? bossData.jianghuEffectScale : bossData.chaotingEffectScale;
                        pos.y = 1f;
                        pos.z = 1f;
                        effectObjInstance.transform.localScale = pos;
                        effectObjInstance.transform.rotation = Quaternion.Euler(0, ObjectManager.mRole.Nation == (int)CampType.JIANG ? bossData.jinghuEffectRot : bossData.chaotingEffectRot, 0);
                        Vector3 position = ObjectManager.mRole.Nation == (int)CampType.JIANG ? bossData.jianghuEffectPos : bossData.chaotingEffectPos;
                        // The template position gives X and Z, and Y is replaced by the scene's
                        // sampled height so the effect sits on the ground.
                        position.y = GameScene.mainScene.SampleHeight(position, true);
                        effectObjInstance.transform.position = position;
                        effectObj = effectObjInstance;
                    }
                }
            }, LoadedWeight.Low, TYPERES.ETE_PREFAB);

        // Any earlier unit has its collision turned off and is removed before a new one is made,
        // so repeated start callbacks do not leave two units behind.
        if (mDynamic != null)
        {
            mDynamic.SetCustomCollision(false);
            GameSceneManager.scene.RemoveDynamicUnit(mDynamic, true, false);
        }
        mDynamic = GameSceneManager.scene.CreateDynamicUnit(ObjectManager.mRole.Nation == (int)CampType.JIANG ? bossData.jianghuEffectPos : bossData.chaotingEffectPos,
                                   ResourceDefine.OtherPath + "RoleRoot", 0.2f, 0, -1);

        var script = MapCollisionManager.GetMapCollisionInfo(bossData.mapCollision);
        // Grid data is applied only when a collision entry exists for the boss; otherwise the new
        // unit keeps its default grids when collision is enabled.
        if (script != null)
        {
            mDynamic.grids = TemplateUtilTools.ParseInts(script.mapCollision);
        }

        // Collision is enabled last, after grids have been assigned, so the unit becomes active
        // with its final grid data.
        mDynamic.SetCustomCollision(true);
    }
    //打开排行榜界面
    private void OpenRankPanelCallBack(VarList args, int index)
    {
        // Each entry in the message has four values in this order: rank, name, damage as a 64-bit
        // value, and nation. The scroll list is then restarted with the new count.
        rankBossList.Clear();
        int count = args.GetInt32(index++, 0);
        {
            for (int i = 0; i < count; i++)
            {
                WorldBossRankInfo info = new WorldBossRankInfo();
                info.rank = args.GetInt32(index++, 0);
                info.name = args.GetWideStr(index++, string.Empty);
                info.hitNum = args.GetInt64(index++, 0);
                info.nation = args.GetInt32(index++, 0);
                rankBossList.Add(info);
            }
            InitBossRankScroll(rankBossList.Count);
        }
    }
    //添加滚动
    private void InitBossRankScroll(int maxcount)
    {
        // The loop scroll fills rows through FreshRankBossItemsCallBack, and both creating and
        // recycling rows go through the world boss rank pool that InitBossRank created.
        LoopScrollManager.Start(m_scrollRect, maxcount, FreshRankBossItemsCallBack, (item, index) =>
        {
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_WorldBoss_RankInfo, item.gameObject);
        },
        () =>
        {
            GameObject item = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_WorldBoss_RankInfo);
            return item;
        }
        );
    }

    private void FreshRankBossItemsCallBack(GameObject rankItem, int index, bool bRefresh)
    {
        // The loop scroll may ask for an index beyond the current data, for example after a
        // shorter list has arrived; such rows are skipped and not filled.
        if (index >= rankBossList.Count || rankBossList[index] == null)
        {
            return;
        }
        rankItem.SetActive(true);
        rankItem.transform.AttachTo(rankContainer.transform);
        rankItem.FindRecursively("worldBossRank").GetComponent<Text>().text = rankBossList[index].rank.ToString();
        string name = rankBossList[index].name;
        rankItem.FindRecursively("name").GetComponent<Text>().text = name;
        // A nation of -1 is replaced with the local role's nation and saved back into the list, so
        // later refreshes of the same row skip this step.
        if (rankBossList[index].nation == -1)
        {
            if (ObjectManager.mRole != null)
            {
                rankBossList[index].nation = ObjectManager.mRole.Nation;
            }
        }
        rankItem.FindRecursively("camp").GetComponent<Text>().text = ObjectManager.mRole.GetCampName((CampType)rankBossList[index].nation);
        rankItem.FindRecursively("hit").GetComponent<Text>().text = UtilTools.ConvertNumber(rankBossList[index].hitNum);
    }

    /// <summary>
    /// Slides the rank panel with a 0.5 second tween: when it is open it moves to x -378, otherwise
    /// to x -18, and then the flag flips. Clicking twice quickly starts the second tween over the
    /// first.
    /// </summary>
    void OnClickDemageRankToggle()
    {
        if (isOpenRnakPanel)
        {
            bossRankPanel.GetComponent<RectTransform>().DOAnchorPosX(-378f, 0.5f).SetEase(Ease.OutQuad);
        }
        else
        {
            bossRankPanel.GetComponent<RectTransform>().DOAnchorPosX(-18f, 0.5f).SetEase(Ease.OutQuad);
        }
        isOpenRnakPanel = !isOpenRnakPanel;
    }

    /// <summary>
    /// Switches the HUD to camp battle right away, then loads the camp battle panel asynchronously.
    /// Once it has loaded, it attaches and opens the panel, builds the flag list, and runs each
    /// queued callback with the new part.
    /// </summary>
    public void LoadCampBattlePart()
    {
        InitCampBattle();
        ResourceManagerEx.LoadRes(ResourceDefine.UIPath + "CampBattlePanel", args =>
        {
            if (args[0] != null)
            {
                GameObject objTemp = GameObject.Instantiate(args[0] as GameObject);
                objTemp.name = "CampBattlePanel";
                objTemp.transform.AttachTo(root.transform);
                // A zero anchored position and zero size delta make the panel's rect match its
                // anchors inside root.
                objTemp.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                objTemp.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                campBattlePart = objTemp.AddComponent<CampBattlePanel>();
                campBattlePart.parentRoot = this;
                campBattlePart.Init();
                campBattlePart.Open();
                InitLeftFlag();
                // Callbacks queued by HandleEnterCampBattle while the part did not exist yet run
                // here, in the order they were queued.
                for (int i = 0; i < campBattleCallBack.Count; i++)
                {
                    campBattleCallBack[i](campBattlePart);
                }
            }
        }, LoadedWeight.Low, TYPERES.ETE_PREFAB);
    }
    //战场状态
    public void InitCampBattle()
    {
        // The flag row pool must exist before InitLeftFlag pops from it; that happens in the load
        // callback, after this method has run.
        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_CampBattleLeft, battleBaseItem, true);
        leftTabs[(int)EnumLeftFunc.Task].m_TabBtn.gameObject.SetActive(false);
        leftTabs[(int)EnumLeftFunc.CampBattle].m_TabBtn.gameObject.SetActive(true);
        leftTabFunc[(int)EnumLeftFunc.CampBattle]();
        RightTopElem.gameObject.SetActive(false);
        btnFollowRole.gameObject.SetActive(false);
        ObjectManager.mRole.campBattleFlags.Clear();
        // Along with hiding the Task tab, the top-right element, the follow button and the camp
        // battle function button, this turns off Qinggong and clears the role's flag list for the
        // battle.
        ObjectManager.mRole.CanUseQinggong(false);
        mDicFunBtnData[FunBtnDefine.CampBattle].btn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reacts to the role's current camp battle state. time is passed to the countdown panel and,
    /// in START, to the part. The END state does nothing here.
    /// </summary>
    public void HandleEnterCampBattle(int time)
    {
        switch (ObjectManager.mRole.campBattleState)
        {
            case BattleState.BATTLE_STATE_START:
                // When the battle starts, the pending guide timer and the prepare countdown are
                // cancelled. If the part has not loaded yet, the start is queued so
                // LoadCampBattlePart can run it later.
                TimerManager.Destroy("CampBattleGuide");
                CampBattlePrepareEnd();
                if (campBattlePart != null)
                {
                    campBattlePart.CampBattleStart(time);
                    campBattlePart.StartGuides();
                }
                else
                {
                    campBattleCallBack.Add(part =>
                    {
                        part.CampBattleStart(time);
                        part.StartGuides();
                    });
                }
                break;
            case BattleState.BATTLE_STATE_PREPARE:
                UIManager.CreatePanel<CountDownPanel>(true, time, CountDownPanel.CountDownType.campBattleStart);
                // The countdown panel is created first and then hidden while the help view is
                // showing, so it exists but does not cover the help.
                if (null != campBattlePart && campBattlePart.help.gameObject.activeSelf)
                {
                    UIManager.CallPanelFunc<CountDownPanel>((panel, param) =>
                    {
                        panel.gameObject.SetActive(false);
                    });
                }
                // Guides are timed to begin 5 before the end of preparation. For example, time 30
                // schedules them after 25. With time 5 or less, no guide timer runs and any
                // existing one is removed.
                if (time > 5)
                {
                    TimerManager.AddDelayTimer("CampBattleGuide", time - 5, args =>
                    {
                        if (campBattlePart != null)
                        {
                            campBattlePart.StartGuides();
                        }
                        else
                        {
                            campBattleCallBack.Add(part =>
                            {
                                part.StartGuides();
                            });
                        }
                    });
                }
                else
                {
                    TimerManager.Destroy("CampBattleGuide");
                }
                break;
            case BattleState.BATTLE_STATE_COUNTDOWN:
                UIManager.CreatePanel<CountDownPanel>(true, time, CountDownPanel.CountDownType.campBattleEnd);
                if (campBattlePart != null && campBattlePart.help.gameObject.activeSelf)
                {
                    UIManager.CallPanelFunc<CountDownPanel>((panel, param) =>
                    {
                        panel.gameObject.SetActive(false);
                    });
                }
                break;
            case BattleState.BATTLE_STATE_END:
                break;
        }
    }

    public void CampBattlePrepareEnd()
    {
        if (UIManager.HasPanel<CountDownPanel>())
        {
            UIManager.GetPanelScript<CountDownPanel>().HideSelf();
        }
    }

    /// <summary>
    /// Creates one flag row for each key in the order 5, 2, 3, 4, 1, 6, 7. The dictionary is
    /// created fresh each time, so each key is added only once per call.
    /// </summary>
    void InitLeftFlag()
    {
        leftCampFlagDic = new Dictionary<string, GameObject>();
        InstanceBaseItem("5");
        InstanceBaseItem("2");
        InstanceBaseItem("3");
        InstanceBaseItem("4");
        InstanceBaseItem("1");
        InstanceBaseItem("6");
        InstanceBaseItem("7");
    }

    void InstanceBaseItem(string index)
    {
        GameObject obj = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_CampBattleLeft);
        obj.transform.AttachTo(battleScrollRect.content);
        obj.SetActive(true);
        // The key is the flag index as text; ChangeLeftFlag and TweenBattleInfo look rows up with
        // FlagIndex.ToString() or buildingId.ToString().
        leftCampFlagDic.Add(index, obj);
    }

    public void ChangeLeftFlag(MessageDefine.CampBattleMapInfo mapInfo)
    {
        // Updates for flag indexes that have no row are ignored.
        if (!leftCampFlagDic.ContainsKey(mapInfo.FlagIndex.ToString()))
            return;

        Transform flagItem = leftCampFlagDic[mapInfo.FlagIndex.ToString()].transform;
        Transform icon_n = flagItem.FindChild("Icon/Icon");
        Transform icon_jh = flagItem.FindChild("Icon/Icon01");
        Transform icon_cd = flagItem.FindChild("Icon/Icon02");
        Text name = flagItem.FindChild<Text>("Name");
        Text hp = flagItem.FindChild<Text>("Hp");
        Text state = flagItem.FindChild<Text>("State");
        Button btn = flagItem.GetComponent<Button>();

        // At most one owner icon is active: neutral for None, Icon01 for JIANG, Icon02 for CHAO.
        icon_n.gameObject.SetActive(mapInfo.OwnCampType == CampType.None);
        icon_jh.gameObject.SetActive(mapInfo.OwnCampType == CampType.JIANG);
        icon_cd.gameObject.SetActive(mapInfo.OwnCampType == CampType.CHAO);

        ChangeName(name, mapInfo);
        // The colour depends on HP: exactly 100 is green, 10 or below is red, and anything else is
        // grey, so 55 shows as grey "55%".
        if (mapInfo.Hp == 100)
        {
            hp.text = LabelTool.BattleGreen(string.Format("{0}%", mapInfo.Hp));
        }
        else if (mapInfo.Hp <= 10)
        {
            hp.text = LabelTool.BattleRed(string.Format("{0}%", mapInfo.Hp));
        }
        else
        {
            hp.text = LabelTool.WhiteGrey(string.Format("{0}%", mapInfo.Hp));
        }

        // The template is searched for the building whose ID matches the flag index. If none
        // matches, the state text and click handler are left unchanged.
        BattleBuilding flagBuilding = TemplateManager.GetTemplateData<BattleBuildingData>().Query(
            building =>
            {
                if (building.ID == mapInfo.FlagIndex)
                    return true;
                return false;
            });

        if (flagBuilding != null)
        {
            // Building type 1 uses the flag state strings. Other types use the blacksmith strings,
            // where the first case is Neutral instead of Cannot. A state with no case here leaves
            // the previous text in place.
            if (flagBuilding.BuildingType == 1)
            {
                switch (mapInfo.State)
                {
                    case EnumBattleFlagState.Cannot:
                        state.text = LabelTool.BattleRed(TextManager.GetUIString("CampBattle_FlagState0"));
                        break;
                    case EnumBattleFlagState.Can:
                        state.text = LabelTool.BattleYellow(TextManager.GetUIString("CampBattle_FlagState1"));
                        break;
                    case EnumBattleFlagState.Already:
                        state.text = LabelTool.BattleGreen(TextManager.GetUIString("CampBattle_FlagState2"));
                        break;
                }
            }
            else
            {
                switch (mapInfo.State)
                {
                    case EnumBattleFlagState.Neutral:
                        state.text = LabelTool.WhiteGrey(TextManager.GetUIString("CampBattle_BlacksmithState0"));
                        break;
                    case EnumBattleFlagState.Can:
                        state.text = LabelTool.BattleYellow(TextManager.GetUIString("CampBattle_BlacksmithState1"));
                        break;
                    case EnumBattleFlagState.Already:
                        state.text = LabelTool.BattleGreen(TextManager.GetUIString("CampBattle_BlacksmithState2"));
                        break;
                }
            }
            // Earlier click handlers are cleared first, so each call leaves exactly one click
            // handler.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                RePathfing(flagBuilding);
            });
        }
    }

    void RePathfing(BattleBuilding flagBuilding)
    {
        // Path-finding target keys have the form "NpcID_sceneID", for example NpcID 3001 in scene
        // 12 gives "3001_12".
        PathFinding(string.Format("{0}_{1}", flagBuilding.NpcID, GameSceneManager.sceneID));
    }

    public void ChangeName(Text name, MessageDefine.CampBattleMapInfo mapInfo)
    {
        // The label text comes from the key "CampBattle_" plus the flag index, and only its colour
        // depends on the camp: grey for None, blue for Defend, red for any other value.
        if (mapInfo.CampType == MessageDefine.EnumCamp.None)
        {
            name.text = LabelTool.WhiteGrey(TextManager.GetUIString(string.Format("CampBattle_{0}", mapInfo.FlagIndex)));
        }
        else if (mapInfo.CampType == MessageDefine.EnumCamp.Defend)
        {
            name.text = LabelTool.BattleBlue(TextManager.GetUIString(string.Format("CampBattle_{0}", mapInfo.FlagIndex)));
        }
        else
        {
            name.text = LabelTool.BattleRed(TextManager.GetUIString(string.Format("CampBattle_{0}", mapInfo.FlagIndex)));
        }
    }

    public void BindSelfInfo(int kill, int combo)
    {
        lblBattleKill.text = kill.ToString();
        lblMaxBattleKill.text = combo.ToString();
    }

    public void TweenBattleInfo(int buildingId, string content)
    {
        // buildingId must be one of the keys InitLeftFlag created, because the dictionary indexer
        // throws for a missing key.
        battleEff.transform.AttachTo(leftCampFlagDic[buildingId.ToString()].transform);
        battleEff.SetActive(true);
        boardBg.gameObject.SetActive(true);
        lblBoard.text = content;
        // The board label starts at boardPoint1 and moves to local x 0 over one second. The label
        // and effect are hidden after the configured BattleCommandEffTime delay.
        lblBoard.transform.localPosition = boardPoint1.transform.localPosition;
        lblBoard.GetComponent<RectTransform>().DOLocalMoveX(0, 1f);
        TimerManager.AddDelayTimer("CampBattle", GameConfigManager.GetIntVal("BattleCommandEffTime"), args =>
        {
            boardBg.gameObject.SetActive(false);
            battleEff.SetActive(false);
        });
    }

    //初始化人物上半部分头像还有血条等信息
    #region 角色信息部分
    public void InitCharacter()
    {
        // The arrays have fixed sizes for the three wifi images and two nation images that are
        // looked up below.
        wifi = new Image[3];
        nation = new Image[2];
        eventBuffPrefabItemDic = new Dictionary<string, BuffPrefabInfo>();
        eventBuffItemDic = new Dictionary<string, BuffItemInfo>();
        buffEffectList = new List<BufferDataViewObjectItem>();
        buffObjList = new Dictionary<BufferDataViewObjectItem, GameObject>();
        curBuffDic = new Dictionary<BufferDataViewObjectItem, GameObject>();
        curDeBuffDic = new Dictionary<BufferDataViewObjectItem, GameObject>();
        bgHeight = this.gameObject.FindChild<RectTransform>("BuffList");
        promotePowerBtn = this.gameObject.FindChild<Button>("Strengthen");
        vipBtn = this.gameObject.FindChild<Button>("VIPTitle");
        curVipLevel = this.gameObject.FindChild<Text>("CurrentVipLevel");
        headPic = this.gameObject.FindChild<UGUISprite>("hero01");
        hpImage = this.gameObject.FindChild<Image>("HpSlider");
        level = this.gameObject.FindChild<Text>("roleLevel");
        power = this.gameObject.FindChild<Text>("powerText");
        expSlider = this.gameObject.FindChild<Slider>("ExpSlider");
        roleName = this.gameObject.FindChild<Text>("roleName");
        buffListContainer = this.gameObject.FindChild("BuffList");
        buffListContent = this.gameObject.FindChild("BuffListContent");
        buffContainer = this.gameObject.FindChild<Transform>("BufferContainer");
        deBuffContainer = this.gameObject.FindChild<Transform>("DeBufferContainer");
        buffEffectBg = this.gameObject.FindChild<UGUISprite>("DebuffEffect");
        buffEffect = this.gameObject.FindChild<UGUISprite>("DeBuff");
        debuffObj = this.gameObject.FindChild("BuffEffect");

        wifi[0] = gameObject.FindChild<Image>("wifi01");
        wifi[1] = gameObject.FindChild<Image>("wifi02");
        wifi[2] = gameObject.FindChild<Image>("wifi03");
        wifiBg = gameObject.FindChild("wifi");
        time = gameObject.FindChild<Text>("time");
        nation[0] = gameObject.FindChild<Image>("nation01");
        nation[1] = gameObject.FindChild<Image>("nation02");
        expNum = gameObject.FindChild<Text>("ExpNum");
        ping = gameObject.FindChild<Text>("Ping");
        battery = gameObject.FindChild<Image>("battry");
        buffItem = gameObject.FindChild("BuffItemInfo");
        buffPrefab = gameObject.FindChild("BuffPrefabInfo");
        gainImage = gameObject.FindChild<Image>("gainSlider");
        gainBg = gainImage.gameObject.FindChild("Bg");
        // ShowDevice is registered for later ping updates and also called once right away with the
        // current setting, so the header is filled before the first update arrives.
        SystemSetting.showPingCallback = ShowDevice;
        ShowDevice(SystemSetting.BPing_battery_time);
        begin_refreshTime_Battery_Ping();
        // The buff row pools are created from the BuffItemInfo and BuffPrefabInfo templates found
        // just above, so those lookups have to happen first.
        UIManager.CreateUIPrefabPool<BuffItemInfo>(PoolManagerUtils.PoolKey.Prefab_BuffItem, buffItem);
        UIManager.CreateUIPrefabPool<BuffPrefabInfo>(PoolManagerUtils.PoolKey.Prefab_BuffPrefab, buffPrefab);
        UtilTools.CorrectionTime.AppendCalls(AddTimerListener);
        BindButton(promotePowerBtn, () =>
            {
                UIManager.CreatePanel<PromotePowerPanel>();
            }, UIBase.ButtonAniType.shake, true, 0.5f);
        BuffItemInfo.ClickBuffCallBack = ShowBuffContainer;
        InitVipInfo();
        ShowHeadDIYPic();
    }

    /// <summary>
    /// After event buffs are recycled, the counter goes to zero and the background is resized to
    /// the buffs left in buffObjList.
    /// </summary>
    public void EventBuffRemoveCallBack(params object[] args)
    {
        RecycleEventBuff();
        buffCount = 0;
        SetBgSize(buffObjList.Count);
    }
    //点击其他地方隐藏    
    void CloseBuffContainer(PointerEventData eventData)
    {
        // The container hides unless the click hit exactly buffListContainer; a click on one of
        // its children counts as a click elsewhere and hides it.
        if (eventData.pointerCurrentRaycast.gameObject != buffListContainer)
        {
            ShowBuffContainer(false);
        }
    }

    public void EventBuffChangedCallBack(params object[] args)
    {
        // Both views are found by the role's current event buff key rather than by anything in the
        // message, and each one is refreshed only if it exists.
        EventBuffRecordItem info = (EventBuffRecordItem)args[0];
        BuffItemInfo infoScript = null;
        if (eventBuffItemDic.TryGetValue(ObjectManager.mRole.eventBuffData.buffKey, out infoScript))
        {
            infoScript.Refresh(info);
        }
        BuffPrefabInfo info1 = null;
        if (eventBuffPrefabItemDic.TryGetValue(ObjectManager.mRole.eventBuffData.buffKey, out info1))
        {
            info1.Refresh(info);
        }
    }

    #endregion

}
