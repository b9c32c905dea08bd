/*
 * Decodes server messages for camp battles and the nation-official system and pushes the results
 * into UI panels: PlayerMainPanel's campBattlePart, CampPanel, CampSelectionPanel and
 * CampChoosePanel. Each handler reads a VarList with a running index, so fields must be read in
 * exactly the order the server writes them. Several handlers collect paged data into shared fields
 * (enemyPosList, applyers, histories): page 1 resets the collection and the page where cur equals
 * total triggers the UI refresh, so pages must arrive in order. Battle results reach the screen
 * through a 3.5 s "CampOver" delay timer. Flag colours are changed by swapping among three child
 * flag models and rebinding the owning object's animator.
 */
using System.Collections.Generic;
using MobaProtocol;
using Galletro.Client.Core.Util;
using UnityEngine;
using System;
using DG.Tweening;
using Galletro.RedPoint;
using Galletro.Xml;
using Galletro.Profiling;

public partial class CRoleObject : CGameObject
{
    /// <summary>
    /// Runs only in CampBattle or SingleCampBattleScene. The payload is the result, exceedPartner,
    /// addCamp, killCount, killBonusCount, a reward key, and in CampBattle one more int. The order
    /// of paramters is the order CampBattleOverPanel receives.
    /// </summary>
    public void OnMsgSelfResult(VarList args, int index)
    {
        if (GameSceneManager.GetSceneMode() != SceneMode.CampBattle
            && GameSceneManager.GetSceneMode() != SceneMode.SingleCampBattleScene)
            return;

        MessageDefine.CampBattleResult result = MessageDefine.CampBattleResult.BATTLE_RESULT_NONE;

        // The result is read only in CampBattle. In single mode its slot is skipped rather than
        // read, which keeps the later fields aligned, and the result stays BATTLE_RESULT_NONE.
        if (GameSceneManager.GetSceneMode() == SceneMode.CampBattle)
            result = (MessageDefine.CampBattleResult)args.GetInt32(index++);
        else
            ++index;

        int exceedPartner = args.GetInt32(index++);
        int addCamp = args.GetInt32(index++);
        int killCount = args.GetInt32(index++);
        int killBonusCount = args.GetInt32(index++);
        string rewardStr = args.GetString(index++);

        List<PackDataViewBaseItem> items = new List<PackDataViewBaseItem>();
        // An empty or null reward key leaves items as an empty list, not null, so the panel always
        // gets a list.
        if (!string.IsNullOrEmpty(rewardStr))
        {
            Reward r = TemplateManager.GetTemplateData<BattleRewardData>().GetTemplate(rewardStr);
            items = AwardManager.ConvertToList(ObjectManager.mRole.GetReward(r));
        }

        object[] paramters;
        // The CampBattle array has 7 entries, the last being the trailing int. The single-mode
        // array has 6, so the result panel has to accept both lengths.
        if (GameSceneManager.GetSceneMode() == SceneMode.CampBattle)
            paramters = new object[] { result, exceedPartner, addCamp, killCount, killBonusCount, items, args.GetInt32(index++) };
        else
            paramters = new object[] { result, exceedPartner, addCamp, killCount, killBonusCount, items };

        // The lambda captures paramters and runs after 3.5 s. It removes the "CampOver" timer by
        // name if that timer is still registered, then opens the result panel.
        TimerManager.AddDelayTimer("CampOver", 3.5f,
                                    (objects) =>
                                    {
                                        if (TimerManager.IsHaveTimer("CampOver"))
                                            TimerManager.Destroy("CampOver");
                                        UIManager.CreatePanel<CampBattleOverPanel>(true, paramters);
                                        // The guide containers are removed only in single-camp
                                        // mode, and only when the main panel and its battle part
                                        // exist.
                                        if (GameSceneManager.GetSceneMode() == SceneMode.SingleCampBattleScene
                                            && UIManager.HasPanel<PlayerMainPanel>()
                                            && UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null)
                                            UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.guideContainers.OnRemove();

                                    });
    }

    /// <summary>
    /// Single-player variant whose payload has no result field and no reward key. The result is
    /// therefore always BATTLE_RESULT_NONE and the reward list is always empty. The 6-entry array
    /// and the delayed panel otherwise match OnMsgSelfResult.
    /// </summary>
    public void OnMsgSingleSelfResult(VarList args, int index)
    {
        if (GameSceneManager.GetSceneMode() != SceneMode.SingleCampBattleScene)
            return;
        MessageDefine.CampBattleResult result = MessageDefine.CampBattleResult.BATTLE_RESULT_NONE;

        int exceedPartner = args.GetInt32(index++);
        int addCamp = args.GetInt32(index++);
        int killCount = args.GetInt32(index++);
        int killBonusCount = args.GetInt32(index++);

        List<PackDataViewBaseItem> items = new List<PackDataViewBaseItem>();

        object[] paramters = new object[] { result, exceedPartner, addCamp, killCount, killBonusCount, items };

        TimerManager.AddDelayTimer("CampOver", 3.5f,
                                   (objects) =>
                                   {
                                       if (TimerManager.IsHaveTimer("CampOver"))
                                           TimerManager.Destroy("CampOver");
                                       UIManager.CreatePanel<CampBattleOverPanel>(true, paramters);
                                       if (UIManager.HasPanel<PlayerMainPanel>() && UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null)
                                           UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.guideContainers.OnRemove();
                                   });
    }

    /// <summary>
    /// Does nothing when the main panel or its camp battle part is absent.
    /// </summary>
    public void OnMsgBattleShowEff()
    {
        if (UIManager.HasPanel<PlayerMainPanel>() && UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null)
        {
            UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.ShowBuilingEff();
        }
    }

    /// <summary>
    /// The cast to float makes the ratio a fractional value: now 3 and total 4 give 0.75. A total
    /// of 0 gives Infinity, or NaN when now is also 0, because the division is done in floating
    /// point.
    /// </summary>
    public void OnMsgBattleShowAllBuilding(VarList args, int index)
    {
        int total = args.GetInt32(index++);
        int now = args.GetInt32(index++);

        if (UIManager.HasPanel<PlayerMainPanel>() && UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null)
        {
            UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.ShowBuilingInfo(now / (float)total);
        }
    }

    public void OnMsgBattleShowMyBuilding(VarList args, int index)
    {
        int nowHp = args.GetInt32(index++);
        if (UIManager.HasPanel<PlayerMainPanel>() && UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null)
        {
            UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.ShowMyBuildingInfo(nowHp);
        }
    }  

    /// <summary>
    /// The payload is myRank and count, then four slots per entry: rank, a wide-string name, and
    /// two ints that MathUtils.SplitShort splits into short pairs. These pairs are job/camp and
    /// kill/dead, in the order the refs are passed.
    /// </summary>
    public void OnMsgBattleRankInfo(VarList args, int index)
    {
        int myRank = args.GetInt32(index++);
        int count = args.GetInt32(index++);
        List<MessageDefine.CampBattleRank> ranks = new List<MessageDefine.CampBattleRank>();
        for (int i = 0; i < count; ++i)
        {
            MessageDefine.CampBattleRank rank = new MessageDefine.CampBattleRank();
            rank.rank = args.GetInt32(index++);
            rank.name = args.GetWideStr(index++);
            short job = 0;
            short camp = 0;
            // The int is cast to uint before splitting, so negative wire values are reinterpreted
            // bit for bit rather than rejected.
            MathUtils.SplitShort((uint)args.GetInt32(index++), ref job, ref camp);
            short killCount = 0;
            short deadCount = 0;
            MathUtils.SplitShort((uint)args.GetInt32(index++), ref killCount, ref deadCount);
            rank.job = job;
            rank.camp = camp;
            rank.killNum = killCount;
            rank.dieNum = deadCount;

            ranks.Add(rank);
        }

        if (UIManager.HasPanel<PlayerMainPanel>() && UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null)
        {
            UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.SetBattleRank(myRank, ranks);
        }
    }

    /// <summary>
    /// Each position is one int split into two shorts, divided by 10 and placed on the X/Z plane
    /// with Y at 0. For example, shorts 125 and -40 become (12.5, 0, -4).
    /// </summary>
    public void OnMsgSyncTeamUnits(VarList args, int index)
    {
        List<Vector3> pos = new List<Vector3>();
        int count = args.GetInt32(index++);
        for (int i = 0; i < count; ++i)
        {
            short x = 0;
            short y = 0;
            MathUtils.SplitShort((uint)args.GetInt32(index++), ref x, ref y);
            pos.Add(new Vector3(x / 10f, 0.0f, y / 10f));
        }
        if (UIManager.HasPanel<PlayerMainPanel>() && UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null)
        {
            UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.SetTeamUnits(pos);
        }
    }

    /// <summary>
    /// Each entry is an id followed by a packed position, decoded as in OnMsgSyncTeamUnits.
    /// Dictionary.Add throws ArgumentException if the same id appears twice in one message.
    /// </summary>
    public void OnMsgSyncOfficerUnits(VarList args, int index)
    {
        Dictionary<int, Vector3> pos = new Dictionary<int, Vector3>();
        int count = args.GetInt32(index++);
        for (int i = 0; i < count; ++i)
        {
            int id = args.GetInt32(index++);
            short x = 0;
            short y = 0;
            MathUtils.SplitShort((uint)args.GetInt32(index++), ref x, ref y);
            pos.Add(id, new Vector3(x / 10f, 0.0f, y / 10f));
        }
        if (UIManager.HasPanel<PlayerMainPanel>() && UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null)
        {
            UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.SetOfficerUnits(pos);
        }
    }


    /// <summary>
    /// The header is total, cur and count. Page 1 replaces enemyPosList with a new list, and any
    /// other page appends to whatever earlier pages left there. The battle part receives the whole
    /// list only when cur equals total.
    /// </summary>
    public void OnMsgSyncEnemyUnits(VarList args, int index)
    {
        int total = args.GetInt32(index++);
        int cur = args.GetInt32(index++);
        if (cur == 1)
            enemyPosList = new List<Vector3>();
        int count = args.GetInt32(index++);
        LogSystem.Log(count);
        for (int i = 0; i < count; ++i)
        {
            short x = 0;
            short y = 0;
            MathUtils.SplitShort((uint)args.GetInt32(index++), ref x, ref y);
            enemyPosList.Add(new Vector3(x / 10f, 0.0f, y / 10f));
        }
        if (cur == total && UIManager.HasPanel<PlayerMainPanel>() && UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null)
            UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.OnEnemyUnitsCallBack(enemyPosList);
    }

    /// <summary>
    /// The value is read without advancing the index. It is divided by 1000 using integer division,
    /// so 2500 becomes 2.
    /// </summary>
    public void OnMsgScanCD(VarList args, int index)
    {
        if (UIManager.HasPanel<PlayerMainPanel>() && UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart != null)
        {
            int time = args.GetInt32(index);
            UIManager.GetPanelScript<PlayerMainPanel>().campBattlePart.SetScanCD(time / 1000);
        }
    }

    /// <summary>
    /// The whole handler is skipped if PlayerMainPanel is absent. commandType 1 or 2 picks the tip
    /// template. Both fill it with the king title looked up by the role's Nation and the name
    /// looked up by buildingId.
    /// </summary>
    public void OnMsgBattleCommand(VarList args, int index)
    {
        if (UIManager.HasPanel<PlayerMainPanel>())
        {
            int buildingId = args.GetInt32(index++);
            int commandType = args.GetInt32(index++);
            string notify = string.Empty;
            switch (commandType)
            {
                case 1:
                    notify = string.Format(TextManager.GetUIString("CampBattle_CommandTip1"),
                                            TextManager.GetUIString(string.Format("WorshipType_King{0}", ObjectManager.mRole.Nation)),
                                            TextManager.GetUIString(string.Format("CampBattle_{0}", buildingId)));
                    break;
                case 2:
                    notify = string.Format(TextManager.GetUIString("CampBattle_CommandTip2"), 
                                            TextManager.GetUIString(string.Format("WorshipType_King{0}", ObjectManager.mRole.Nation)),
                                            TextManager.GetUIString(string.Format("CampBattle_{0}", buildingId)));
                    break;
            }
            // For any other commandType, notify stays empty but TweenBattleInfo still runs with
            // the building id.
            PlayerMainPanel pm = UIManager.GetPanelScript<PlayerMainPanel>();
            pm.TweenBattleInfo(buildingId, notify);
            if (pm.campBattlePart != null)
                pm.campBattlePart.ShowBattleCommandEff(buildingId);
        }        
    }

    /// <summary>
    /// mbInCampBattle is true in either camp battle mode and false in every other scene mode.
    /// </summary>
    void OnCampBattleChangeCallBack(params object[] args)
    {
        SceneMode mode = GameSceneManager.GetSceneMode();
        mbInCampBattle = mode == SceneMode.CampBattle || mode == SceneMode.SingleCampBattleScene;
    }

    #region  方标
    /// <summary>
    /// Nothing happens unless buildingID has an entry in both campBattleFlagInfo and
    /// campBattleFlags. The flag's parent must resolve to a CGameObject, and all three coloured
    /// children must exist.
    /// </summary>
    public void ChangeFlagColor(int buildingID, bool first)
    {
        if (!campBattleFlagInfo.ContainsKey(buildingID))
            return;
        if (campBattleFlags.ContainsKey(buildingID))
        {
            CGameObject cobj = ObjectManager.FindObject(campBattleFlags[buildingID].transform.parent);
            if (cobj == null)
                return;

            Transform white = campBattleFlags[buildingID].transform.FindChild("Zhanqi_bai");
            Transform red = campBattleFlags[buildingID].transform.FindChild("Zhanqi_hong");
            Transform blue = campBattleFlags[buildingID].transform.FindChild("Zhanqi_lan");
            if (white != null && red != null && blue != null)
            {
                Transform cur = null;
                // The current flag is the first active child, checked in the order white, red,
                // blue. It is null if none is active.
                if (white.gameObject.activeSelf)
                    cur = white;
                else if (red.gameObject.activeSelf)
                    cur = red;
                else if (blue.gameObject.activeSelf)
                    cur = blue;

                Transform needChange = null;
                // CampType None maps to white, Attack to red and Defend to blue. Any other value
                // leaves needChange null.
                switch (campBattleFlagInfo[buildingID].CampType)
                {
                    case MessageDefine.EnumCamp.None:
                        needChange = white;
                        break;
                    case MessageDefine.EnumCamp.Attack:
                        needChange = red;
                        break;
                    case MessageDefine.EnumCamp.Defend:
                        needChange = blue;
                        break;                 
                }

                // When the required flag is already the visible one, nothing changes, including
                // animator bindings.
                if (cur == needChange)
                    return;
                // The death crossfade plays only when a flag was showing, this is not the first
                // call and the object has an animator. Otherwise the colour is set at once in the
                // else branch.
                if (cur != null && !first && cobj.mAnimator != null)
                {
                    cobj.mAnimator.CrossFade(ActionName.AC_DIE, 0, 0, 0.95f);
                    // For building 1 this branch runs only BossDeadCallBack. No SetFlagColor call
                    // is scheduled here for that building.
                    if (buildingID == 1)
                        BossDeadCallBack();
                    else
                    {
                        // For other buildings the swap runs 3.4 s after the death crossfade
                        // starts, using the captured transforms and object.
                        TimerManager.AddDelayTimer("CampChangeColor", 3.4f,
                        (args) =>
                        {
                            SetFlagColor(white, red, blue, buildingID, needChange, cobj);
                        });
                    }
                    
                }
                else
                {
                    SetFlagColor(white, red, blue, buildingID, needChange, cobj);
                }
            }
        }
    }

    /// <summary>
    /// Visibility is recomputed from CampType, not from needChange. If CampType matched none of the
    /// three cases, all flags are hidden and cobj's frameEvt, mAnimator and ap animator are all set
    /// to null.
    /// </summary>
    private void SetFlagColor(Transform white, Transform red, Transform blue, int buildingID, Transform needChange, CGameObject cobj)
    {
        ModelFrameEvent mfe3 = null;
        Animator ator = null;
        white.gameObject.SetActive(campBattleFlagInfo[buildingID].CampType == MessageDefine.EnumCamp.None);
        red.gameObject.SetActive(campBattleFlagInfo[buildingID].CampType == MessageDefine.EnumCamp.Attack);
        blue.gameObject.SetActive(campBattleFlagInfo[buildingID].CampType == MessageDefine.EnumCamp.Defend);
        if (needChange != null)
        {
            ator = needChange.GetComponent<Animator>();
            mfe3 = needChange.GetComponent<ModelFrameEvent>();
            // A ModelFrameEvent is added and bound to cobj only when the new flag lacks one. An
            // existing component keeps its previous binding.
            if (mfe3 == null)
            {
                mfe3 = needChange.gameObject.AddComponent<ModelFrameEvent>();
                mfe3.SetPlayObj(cobj);
            }
        }          
        cobj.frameEvt = mfe3;
        cobj.mAnimator = ator;
        cobj.ap.SetAnimator(ator);
        // If the skill system is locked onto this object, its lock effect is destroyed after the
        // animator has been replaced.
        if (Instance.Get<SkillControl>().CurrentLock == cobj)
        {
            Instance.Get<SkillControl>().DestroyLockEffect();
        }
    }

    /// <summary>
    /// Slows global time to 0.2 and starts a camera zoom. A 1.2 s delay timer then restores
    /// timeScale to 1.
    /// </summary>
    private void BossDeadCallBack()
    {
        Time.timeScale = 0.2f;

        PlayEffectContorl.AutoZoomInAndZoomOutCamera(0.3f, 0.2f, 0.5f, -18f);
        TimerManager.AddDelayTimer("TimeScaleDelay", 1.2f,
                                (args) => 
                                {
                                    Time.timeScale = 1f;
                                });
    }
    #endregion

    #region 战场结果
    /// <summary>
    /// The eight defined outcomes map to Result1 through Result8. BATTLE_RESULT_NONE and any other
    /// value fall through to Result9.
    /// </summary>
    public string GetResultString(MessageDefine.CampBattleResult result)
    {
        switch (result)
        {
            case MessageDefine.CampBattleResult.BATTLE_RESULT_SWEEP_VICTORY:
                return TextManager.GetString("CampBattle_Result1");
            case MessageDefine.CampBattleResult.BATTLE_RESULT_MAJOR_VICTORY:
                return TextManager.GetString("CampBattle_Result2");
            case MessageDefine.CampBattleResult.BATTLE_RESULT_SMALL_VICTORY:
                return TextManager.GetString("CampBattle_Result3");
            case MessageDefine.CampBattleResult.BATTLE_RESULT_NARROW_VICTORY:
                return TextManager.GetString("CampBattle_Result4");
            case MessageDefine.CampBattleResult.BATTLE_RESULT_NARROW_FAILUER:
                return TextManager.GetString("CampBattle_Result5");
            case MessageDefine.CampBattleResult.BATTLE_RESULT_SMALL_FAILUER:
                return TextManager.GetString("CampBattle_Result6");
            case MessageDefine.CampBattleResult.BATTLE_RESULT_MAJOR_FAILUER:
                return TextManager.GetString("CampBattle_Result7");
            case MessageDefine.CampBattleResult.BATTLE_RESULT_SWEEP_FAILUER:
                return TextManager.GetString("CampBattle_Result8");
        }

        return TextManager.GetString("CampBattle_Result9"); 
    }
    #endregion

    /// <summary>
    /// Skips one slot, then reads the award state without advancing further. The direct cast throws
    /// InvalidCastException if the registered tipper is another type, while a null result passes
    /// the cast and is checked.
    /// </summary>
    public void OnMsgAwardState(VarList args, int index)
    {
        ++index;
        int awardState = args.GetInt32(index);

        RedPoint.CampAwardTipper tipper = (RedPoint.CampAwardTipper)Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.CampAwardTipper);
        if (tipper != null)
            tipper.RefreshData(awardState);
    }

    #region 报名请求返回
    /// <summary>
    /// The whole page is ignored while CampSelectionPanel is closed, including the clear on page 1.
    /// As a result, applyers can keep stale entries from an earlier round.
    /// </summary>
    public void OnMsgRefreshApplyers(VarList args, int index)
    {
        if (UIManager.HasPanel<CampSelectionPanel>())
        {
            int total = args.GetInt32(index++);
            int cur = args.GetInt32(index++);
            if (cur == 1)
                applyers.Clear();
            int count = args.GetInt32(index++);
            for (int i = 0; i < count; ++i)
            {
                // Each entry takes six slots: rank, name, count and guild name, then two slots
                // skipped by the increments below.
                MessageDefine.CampBattleApplyer applyer = new MessageDefine.CampBattleApplyer();
                applyer.rank = args.GetInt32(index++);
                applyer.name = args.GetWideStr(index++);
                applyer.count = args.GetInt32(index++);
                applyer.GuildName = args.GetWideStr(index++);
                applyers.Add(applyer);
                ++index;
				++index;
            }
            if (cur == total)
            {
                UIManager.GetPanelScript<CampSelectionPanel>().RefreshApplyers(applyers);
            }
        }
    }

    /// <summary>
    /// Only type 16 triggers the apply lookup. Every other value is ignored.
    /// </summary>
    public void OnMsgApplyCallBack(VarList args, int index)
    {
        int type = args.GetInt32(index++);
        if (type == 16)
            MessageHandler.OnLogicLookupApply();
    }
    #endregion

    #region  国家官员
    /// <summary>
    /// Clears officialDic and reads four-slot records (name, sex, job, official type) until the end
    /// of args. A later record with the same type overwrites an earlier one.
    /// </summary>
    public void OnMsgOfficialInfoCallBack(VarList args, int index)
    {
        this.officialDic.Clear();

        int count = args.GetCount();

        while (index < count)
        {
            CampPanel.OfficialInfoData official = new CampPanel.OfficialInfoData();
            official.name = args.GetWideStr(index++);
            official.sex = args.GetInt32(index++);
            official.job = args.GetInt32(index++);
            official.officail = args.GetInt32(index++);

            officialDic[(MessageDefine.ENationOfficialType)official.officail] = official;  
        }
        // Types 1 to 5 that did not arrive get an empty record whose only set field is officail,
        // so the panel always sees all five.
        for (int i = 1; i < 6; i++)
        {
            if (!officialDic.ContainsKey((MessageDefine.ENationOfficialType)i))
            {
                CampPanel.OfficialInfoData official = new CampPanel.OfficialInfoData();
                official.officail = i;

                officialDic[(MessageDefine.ENationOfficialType)official.officail] = official;
            }
        }

        CampPanel panel = UIManager.GetPanelScript<CampPanel>();
        if(panel != null)
        {
            panel.ShowOfficialInfo(officialDic);
        }
    }

    /// <summary>
    /// The header is total, cur and one skipped slot, followed by three-slot records (type,
    /// content, time) read to the end of args. Page 1 clears histories, a page with cur greater
    /// than total is dropped, and the last page shows the list.
    /// </summary>
    public void OnMsgOfficialHistory(VarList args, int index)
    {
        int total = args.GetInt32(index++);
        int cur = args.GetInt32(index++);
        ++index;

        int count = args.GetCount();
        if (cur == 1)
            histories.Clear();
        if (cur <= total)
        {
            while (index < count)
            {
                CampPanel.OfficialHistory history = new CampPanel.OfficialHistory();
                history.type = (MessageDefine.ENationOfficialOTPLogType)args.GetInt32(index++);
                history.content = AnalyHistoryContent(history.type, args.GetWideStr(index++));
                history.time = args.GetInt64(index++);
                histories.Add(history);
            }
            if (total == cur)
            {
                CampPanel panel = UIManager.GetPanelScript<CampPanel>();
                if (panel != null)
                    panel.ShowHistory(histories);
            }
        }
        
    }

    /// <summary>
    /// Turns a raw history string into display text by type. Types not listed return an empty
    /// string.
    /// </summary>
    private string AnalyHistoryContent(MessageDefine.ENationOfficialOTPLogType type, string content)
    {
        string result = string.Empty;
        switch (type)
        {
            case MessageDefine.ENationOfficialOTPLogType.NATION_OFFICIAL_OTP_LOG_king_change:
                // Only the part before the first ':' is used, together with the official name for
                // type NATION_OFFICIAL_ZhHSh.
                result = string.Format(TextManager.GetString("CampPanel_HistoryTip1"), content.Split(':')[0], ObjectManager.mRole.GetOfficialName(MessageDefine.ENationOfficialType.NATION_OFFICIAL_ZhHSh));
                break;
            case MessageDefine.ENationOfficialOTPLogType.NATION_OFFICIAL_OTP_LOG_official_set:
                {
                    // The content must have exactly one ':', as in name:type; any other shape
                    // leaves the result empty. A non-numeric type part makes int.Parse throw
                    // FormatException. A type of 0 uses the tip that takes only the name.
                    string[] split = content.Split(':'); 
                    if (split.Length == 2)
                    {
                        if (int.Parse(split[1]) == 0)
                            result = string.Format(TextManager.GetString("CampPanel_HistoryTip5"), split[0]);
                        else
                        {
                            string officialName = ObjectManager.mRole.GetOfficialName((MessageDefine.ENationOfficialType)(int.Parse(split[1])));
                            result = string.Format(TextManager.GetString("CampPanel_HistoryTip2"), split[0], officialName);
                        }
                    }
                }                
                break;
            case MessageDefine.ENationOfficialOTPLogType.NATION_OFFICIAL_OTP_LOG_king_grant:
                result = string.Format(TextManager.GetString("CampPanel_HistoryTip3"), content);
                break;
            case MessageDefine.ENationOfficialOTPLogType.NATION_OFFICIAL_OTP_LOG_country_fate:
                result = string.Format(TextManager.GetString("CampPanel_HistoryTip4"), content);
                break;
        }
        return result;
    }

    /// <summary>
    /// officialState is stored before any scene check, so it stays current even when no UI is
    /// updated. The button and panel refresh run only in Home or Border with PlayerMainPanel open.
    /// </summary>
    public void OnMsgSelectionStateCallBack(VarList args, int index)
    {
        officialState = (MessageDefine.ENationOfficialState)args.GetInt32(index++);
        SceneMode mode = GameSceneManager.GetSceneMode();
        if ((mode != SceneMode.Home && mode != SceneMode.Border) || !UIManager.HasPanel<PlayerMainPanel>()) return;
        // The Selection button is shown only during the apply or vote state and only when Nation
        // is non-zero. Every other case hides it.
        if ((officialState == MessageDefine.ENationOfficialState.NATION_OFFICIAL_apply
            || officialState == MessageDefine.ENationOfficialState.NATION_OFFICIAL_vote)
            && Nation != 0)
        {
            PlayerMainPanel panel = UIManager.GetPanelScript<PlayerMainPanel>();
            if (panel != null)
                panel.VisialActivityBtn(PlayerMainPanel.FunBtnDefine.Selection, 0, true);
        }
        else
        {
            PlayerMainPanel panel = UIManager.GetPanelScript<PlayerMainPanel>();
            if (panel != null)
                panel.VisialActivityBtn(PlayerMainPanel.FunBtnDefine.Selection, 0, false);
        }
        if (UIManager.HasPanel<CampSelectionPanel>())
            UIManager.GetPanelScript<CampSelectionPanel>().RefreshOfficalState();
    }

    /// <summary>
    /// Returns without touching CampSelectionPanel if PlayerMainPanel is absent. A value of 1 shows
    /// the apply button, and its second argument is true when state is 1.
    /// </summary>
    public void OnMsgApplySelectionCallBack(VarList args, int index)
    {
        int applyVisible = args.GetInt32(index++);
        PlayerMainPanel panel = UIManager.GetPanelScript<PlayerMainPanel>();
        if (panel == null) return;
        if (applyVisible == 1)
        {
            // The extra state field is present only when applyVisible is 1.
            int state = args.GetInt32(index++);
            if (UIManager.HasPanel<CampSelectionPanel>())
                UIManager.GetPanelScript<CampSelectionPanel>().SetApplyBtn(true, state == 1);

        }
        else
        {
            if (UIManager.HasPanel<CampSelectionPanel>())
                UIManager.GetPanelScript<CampSelectionPanel>().SetApplyBtn(false);

        }
    }

    /// <summary>
    /// The value named count is compared with 16, and only then are a name and a vote count read.
    /// The first applyer with a matching name gets the new count, and the list is refreshed once.
    /// </summary>
    public void OnMsgVoteCallBack(VarList args, int index)
    {
        int count = args.GetInt32(index++);
        if (count == 16)
        {
            string name = args.GetWideStr(index++);
            int voteCount = args.GetInt32(index++);
            if (string.IsNullOrEmpty(name)) return;
            if (applyers != null)
            {
                int len = applyers.Count;
                for (int i = 0; i < len; ++i)
                {
                    if (applyers[i] != null && name == applyers[i].name)
                    {
                        applyers[i].count = voteCount;
                        UIManager.GetPanelScript<CampSelectionPanel>().RefreshApplyers(applyers);
                        break;
                    }                
                }
            }
        }
    }

    /// <summary>
    /// The payload is loop count, interval, camp, profession id and content; the profession id is
    /// read but not used further. The interval is divided by 1000f, so 5000 becomes 5.0.
    /// </summary>
    public void OnMsgTransportBroadcastCallBack(VarList args, int index)
    {
        int loopCount = args.GetInt32(index++);
        int deltaTime = args.GetInt32(index++);
        int campType = args.GetInt32(index++);
        int professionID = args.GetInt32(index++);
        string content = args.GetWideStr(index++);

        // The display arguments are prepared and handed to the repeat timer together with the loop
        // count and interval.
        VarList infoArgs = new VarList();
        infoArgs.Clear();
        infoArgs.AddInt(0);
        infoArgs.AddInt(0);
        infoArgs.AddInt(13);
        infoArgs.AddString("ui_form_nation_official_module_204");
        infoArgs.AddString(GetCampName((CampType)campType));
        infoArgs.AddString(string.Empty);
        infoArgs.AddWideStr(content);
        infoArgs.AddString(GetCampName((CampType)campType));

        // While a "TransportBroadcast" timer already exists, a new broadcast is dropped rather
        // than queued.
        if (!TimerManager.IsHaveTimer("TransportBroadcast"))
            TimerManager.AddTimerRepeat("TransportBroadcast", 0, OnTimerPepeat, loopCount, deltaTime / 1000f, infoArgs);
    }

    /// <summary>
    /// Fewer than three arguments return at once. args[0] is used as the loop limit and args[1] as
    /// an interval in seconds, measured with realtimeSinceStartup against the shared curTime.
    /// </summary>
    private void OnTimerPepeat(params object[] args)
    {
        if (args.Length < 3)
            return;
       // Each tick that comes more than args[1] seconds after curTime counts once and moves
       // curTime forward. With a limit of 3 and an interval of 5, the timer stops on the third
       // such tick.
       if (Time.realtimeSinceStartup - curTime > (float)args[1])
       {
           curTime = Time.realtimeSinceStartup;
           curCount++;
       }
       // On reaching the limit, the timer is destroyed and curTime and curCount are reset to 0,
       // ready for the next broadcast.
       if (curCount >= (int)args[0])
       {
           TimerManager.Destroy("TransportBroadcast"); 
           curTime = 0;
           curCount = 0;
       }
    }

    /// <summary>
    /// Reads tag/value pairs to the end of args: tag 0 sets the content and tag 1 sets the name,
    /// with later pairs overriding earlier ones. Any other tag consumes only its own slot, so the
    /// next slot is read as a tag.
    /// </summary>
    public void OnMsgOfficialNotice(VarList args, int index)
    {
        string strContent = string.Empty;
        string strName = string.Empty;
        int count = args.GetCount();
        while (index < count)
        {
            int typeDefine = args.GetInt32(index++);

            if (typeDefine == 0)
            {
                strContent = args.GetWideStr(index++);
            }
            else if (typeDefine == 1)
            {
                strName = args.GetWideStr(index++);
            }
        }
        
        CampPanel panel = UIManager.GetPanelScript<CampPanel>();
        if(panel != null)
            panel.ShowNoticeInfo(strContent, strName);
    }

    public void OnMsgAuthority(VarList args, int index)
    {
        this.authorityList.Clear();
        // The pair count uses integer division, so 7 remaining slots give 3 pairs and the last
        // slot is ignored. A repeated official type makes Add throw.
        int count = (args.GetCount() - index) / 2;
        for(int i = 0; i < count; i++)
        {
            MessageDefine.ENationOfficialType pair = (MessageDefine.ENationOfficialType)args.GetInt32(index++);
            long authority = args.GetInt64(index++);
            authorityList.Add(pair, authority);
        }

        // Types 1 to 5 missing from the message are added with authority 0.
        for (int i = 1; i < 6; i++)
        {
            if (!authorityList.ContainsKey((MessageDefine.ENationOfficialType)i))
            {
                authorityList.Add((MessageDefine.ENationOfficialType)i, 0);
            }
        }

        if (UIManager.HasPanel<CampPanel>() && UIManager.GetPanelScript<CampPanel>().authorityPart != null)
            UIManager.GetPanelScript<CampPanel>().authorityPart.ShowOfficials(authorityList);
    }

    public void OnMsgCampActivity(VarList args, int index)
    {
        int id = args.GetInt32(index++);
        long time = args.GetInt64(index++);

        VisialActivity(id, time);
    }

    public void OnMsgAllCampActivity(VarList args, int index)
    {
        // Each pair is an activity id and a time, forwarded one at a time. An odd trailing slot is
        // ignored.
        int count = (args.GetCount() - index) / 2;
        for (int i = 0; i < count; i++)
        {
            int type = args.GetInt32(index++);
            long time = args.GetInt64(index++);
            VisialActivity(type, time);
        }
    }

    /// <summary>
    /// Id 1 starts the escort countdown and id 2 the spy countdown; other ids are ignored.
    /// activityNum records the last id handled. The long time is cast to int, which wraps values
    /// outside the int range.
    /// </summary>
    private void VisialActivity(int id, long time)
    {
        if (id == 1)
        {
            activityNum = 1;
            StartAvtivityTimeDown(ATDSDefine.CampActivity1, (int)time, ATDState.RestTime, null, OnClickEscortActivity);
        }
        if (id == 2)
        {
            activityNum = 2;
            StartAvtivityTimeDown(ATDSDefine.CampActivity2, (int)time, ATDState.RestTime, null, OnClickSpyActivity);
        }
    }

    /// <summary>
    /// Any open EscortPanel is hidden before a new one is created.
    /// </summary>
    private void OnClickEscortActivity()
    {
        EscortPanel ePanel = UIManager.GetPanelScript<EscortPanel>();
        if (ePanel != null)
            ePanel.HideSelf();
        UIManager.CreatePanel<EscortPanel>();
    }

    /// <summary>
    /// Any open SpyPanel is hidden before a new one is created.
    /// </summary>
    private void OnClickSpyActivity()
    {
        SpyPanel ePanel = UIManager.GetPanelScript<SpyPanel>();
        if (ePanel != null)
            ePanel.HideSelf();
        UIManager.CreatePanel<SpyPanel>();
    }

    /// <summary>
    /// Pairs of id and open state. A repeated id makes Dictionary.Add throw ArgumentException.
    /// </summary>
    public void OnMsgCampActivityList(VarList args, int index)
    {
        Dictionary<int, MessageDefine.EmOfficialActivityOpenResult> activities = new Dictionary<int, MessageDefine.EmOfficialActivityOpenResult>();
        int count = (args.GetCount() - index) / 2;
        for (int i=0; i < count; ++i)
        {
            int id = args.GetInt32(index++);
            int state = args.GetInt32(index++);
            activities.Add(id, (MessageDefine.EmOfficialActivityOpenResult)state);
        }

        if (UIManager.HasPanel<CampPanel>())
            UIManager.GetPanelScript<CampPanel>().ShowActivity(activities);
    }

    /// <summary>
    /// The payload is a count followed by (type, cd) pairs. Each pair is sent to CampPanel
    /// separately, and only while that panel is open.
    /// </summary>
    public void OnMsgOfferCD(VarList args, int index)
    {
        int count = args.GetInt32(index++);
        for (int i = 0; i < count; ++i)
        {
            int type = args.GetInt32(index++);
            int cd = args.GetInt32(index++);

            if (UIManager.HasPanel<CampPanel>())
                UIManager.GetPanelScript<CampPanel>().ShowOfficialCd((MessageDefine.ENationOfficialType)type, cd);
        }
    }


    /// <summary>
    /// The payload is count-prefixed (camp, float ratio) pairs. The indexer lets a repeated camp
    /// overwrite an earlier value instead of throwing.
    /// </summary>
    public void OnMsgCampValue(VarList args, int index)
    {
        int count = args.GetInt32(index++);
        Dictionary<int, float> values = new Dictionary<int, float>();
        for (int i = 0; i < count; ++i)
        {
            int camp = args.GetInt32(index++);
            float ratio = args.GetFloat(index++);
            values[camp] = ratio;
        }

        if (UIManager.HasPanel<CampPanel>())
            UIManager.GetPanelScript<CampPanel>().RefreshCampRatio(values);
    }

    /// <summary>
    /// Three slots per camp. bChoose is true only when the wire value is exactly 1, and a repeated
    /// camp overwrites the earlier entry.
    /// </summary>
    public void OnMsgCampChoose(VarList args, int index)
    {
        int count = args.GetInt32(index++);
        Dictionary<int, MessageDefine.CampChoose> campInfos = new Dictionary<int, MessageDefine.CampChoose>();
        for (int i = 0; i < count; ++i)
        {
            int camp = args.GetInt32(index++);
            int bChoose = args.GetInt32(index++);
            float ratio = args.GetFloat(index++);
            campInfos[camp] = new MessageDefine.CampChoose { campType = (CampType)camp, bChoose = bChoose == 1, ratio = ratio };
        }
        if (UIManager.HasPanel<CampChoosePanel>())
            UIManager.GetPanelScript<CampChoosePanel>().RefreshCampInfo(campInfos);
    }
    #endregion

    /// <summary>
    /// The text key is built from the integer value of the camp type.
    /// </summary>
    public string GetCampName(CampType campType)
    {
        return TextManager.GetString(string.Format("CharacterPanel_Nation_{0}", (int)campType));
    }
}
