/*
 * Handles world boss and scene boss messages from the server, and shows a results panel when the
 * activity settles. Init registers a one-time handler that sends a base-info query after the time
 * correction. Server replies enter through RespondWorldBossListen or RespondBossListen. Each reads
 * a sub-message type and hands the rest of the argument list to static callbacks or local
 * handlers. Those handlers update shared static state: curBossInfo, bossStart and monsterState.
 * Settlement data is parsed into a WorldBossSettleData and passed to WorldBossSettlementPanel,
 * which fills its labels and reward items when it opens.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Galletro.Client.Core.Util;
using UnityEngine.Events;

/// <summary>
/// Every member of this class is static, so the callbacks and boss state are shared by all screens
/// that use it.
/// </summary>
public class WorldBossManager
{
    #region Net

    /// <summary>
    /// 世界BOSS服务端枚举
    /// </summary>
    public enum SC_WORLD_BOSS_MSG
    {
        SC_WORLD_BOSS_ACTIVE_OPEN = 0,                      //开启世界BOSS活动
        SC_WORLD_BOSS_ACTIVE_ACTOR_AWARD = 1,				//世界BOSS活动奖励
        SC_WORLD_BOSS_ACTIVE_CLOSE = 2,					    //世界BOSS活动关闭
        SC_WORLD_BOSS_ACTIVE_BASE_INFO = 3,					//世界为BOSS活动信息,判断当前时间是否BOSS准备阶段或出生阶段
        SC_WORLD_BOSS_START_PLAY_CG = 4,					//boss准备阶段，开始播放世界BOSSCG动画
        SC_WORLD_BOSS_ACTIVE_HURT_RANK = 5,				    //开始世界BOSS总伤害排行
        SC_WORLD_BOSS_SELF_HURT_INFO = 6,					//获得自己的排名信息
        SC_WORLD_BOSS_LIVE_ELITE_NPC = 7,			        //获得世界boss存活的小怪信息
        SC_WORLD_BOSS_ELITE_NPC_DEAD = 8,			        //获得击杀小怪的杀死的小怪信息
        SC_WORLD_BOSS_ACTIVE_LEVEL_LIMIT = 9,               //世界BOSS打不到对应级别0，300，500，800，1000，1200，1500，2000
        SC_WORLD_BOSS_ACTIVE_CURR_TYPE = 10,                //当前世界BOSS按等级划分的类型
        SC_YEAR_BOSS_ADD_BUFF_SUCCESS = 11,                 //年兽增加buff成功
        SC_YEAR_BOSS_ADD_BUFF_FAIL = 12,                    //年兽增加buff失败
        SC_YEAR_BOSS_QUERY_COOLTIME = 13,                   //年兽查询再次买buff的冷却时间	
    }

    /// <summary>
    /// 世界BOSS客户端给服务端命令
    /// </summary>
    public enum CS_WORLD_BOSS_MSG
    {
        CS_WORLD_BOSS_ACTIVE_TRANSMIT = 0,					//世界BOSS传送（压入场景栈）
        CS_WORLD_BOSS_ACTIVE_BACK_TO_LAST_SCENE = 1,		//世界BOSS退出活动返回上次场景（弹出场景栈）
        CS_WORLD_BOSS_ACTIVE_QUERY_ACTIVE_STATUS = 2,		//查询世界BOSS活动是否开启
        CS_WORLD_BOSS_ACTIVE_QUERY_BASE_INFO = 3,			//查询世界BOSS基础信息
        CS_WORLD_BOSS_ACTIVE_QUERY_CURR_DAY_TYPE = 4,       //世界BOSS查询当前活动类型（等级段）
        CS_YEAR_BOSS_BUY_BUFF = 5,					        //年兽购买buff
        CS_YEAR_BOSS_QUERY_COOLDOWN_TIME = 6,				//年兽查询再次买buff倒数时间
    }


    /// <summary>
    /// 客户端发送BOSS的通信
    /// </summary>
    public enum SC_BOSS_MSG
    {
        SC_SUBMSG_QUERY_BOSS_IN_SCENE = 1,				    //查询场景中的Boss信息（配置表id） 后面参数可能为多个scene id
        SC_SUBMSG_QUERY_GROW_BOSS = 2,					    //查询成长Boss信息（配置表id 存活时间 （秒））
        SC_SUBMSG_BOSS_STATE_CHANGE = 3,				    //任意场景内的一个Boss状态变更 （2档Boss只需要scene_id 3挡则需要配置表id）
    }

    /// <summary>
    /// boss标志位
    /// </summary>
    enum FlagWorldBossVisit
    {
        /// <summary>
        /// 没有活动
        /// </summary>
        FLAG_WORLD_BOSS_VISIT_CLOSED = 0,

        /// <summary>
        /// 仅显示活动
        /// </summary>
        FLAG_WORLD_BOSS_VISIT_NOTICED = 1,

        /// <summary>
        /// 允许传送
        /// </summary>
        FLAG_WORLD_BOSS_VISIT_ACTIVED = 2,

        /// <summary>
        /// 已经可以出生了
        /// </summary>
        FLAG_WORLD_BOSS_VISIT_BORNED = 3
    }


    #endregion

    /// <summary>
    /// 查询boss的基础信息回调
    /// </summary>
    public static UnityAction<BossInfo> QueryBossBaseInfo;

    /// <summary>
    /// 查询老板小怪存活状态回调
    /// </summary>
    public static UnityAction<int> QueryEliteStateInfo;

    /// <summary>
    /// 查询单个小怪状态返回
    /// </summary>
    public static UnityAction<VarList, int> QuerySingleEliteInfo;

    /// <summary>
    /// 查询排行回调
    /// </summary>
    public static UnityAction<VarList, int> QueryBossRankInfo;

    /// <summary>
    /// 查询我的排名回调
    /// </summary>
    public static UnityAction<VarList, int> QueryBossSelfRankInfo;

    /// <summary>
    /// 服务器发送开始的回调
    /// </summary>
    public static UnityAction<VarList, int> StartWorldBossCallBack;

    /// <summary>
    /// 当前boss信息
    /// </summary>
    public static BossInfo curBossInfo;

    /// <summary>
    /// 场景中出现的boss
    /// </summary>
    public static bool bossStart = false;

    /// <summary>
    /// 场景id
    /// </summary>
    public static int sceneId = 801;

    /// <summary>
    /// 小怪状态
    /// </summary>
    public static bool[] monsterState = new bool[4]{ true, true, true, true };

    /// <summary>
    /// 查询场景boss的回调
    /// </summary>
    public static UserDelegate SceneBossInfoCallBack = new UserDelegate();

    /// <summary>
    /// 场景单个boss状态变更返回回调
    /// </summary>
    public static UserDelegate SceneSingleBossInfoCallBack = new UserDelegate();

    /// <summary>
    /// 挡位成长返回回调
    /// </summary>
    public static UserDelegate GrowBossInfoCallBack = new UserDelegate();

    /// <summary>
    /// 活动面板
    /// </summary>
    public static UserDelegate ActivityPanelBossCallBack = new UserDelegate();

    /// <summary>
    /// Init has to run before the time-correction event fires, or the initial query is never sent.
    /// </summary>
    public static void Init()
    {
        UtilTools.CorrectionTime.AppendCalls(OnTimeCorrect);
    }

    //发送世界BOSS查询 
    static void OnTimeCorrect(params object[] args)
    {
        // The handler removes itself first, so the query goes out once even if the time correction
        // fires again.
        UtilTools.CorrectionTime.RemoveCalls(OnTimeCorrect);
        // The literal 3 has the same value as CS_WORLD_BOSS_ACTIVE_QUERY_BASE_INFO.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_BOSS_ACTIVE, 3);
    }

    public static bool BInWorldBossScene()
    {
        SceneMode mode = GameSceneManager.GetSceneMode();
        return mode == SceneMode.WorldBoss;
    }

    #region Config And Mark

    /// <summary>
    /// 回调系统按钮事件
    /// </summary>
    /// <param name="view"></param>
    /// <param name="args"></param>
    static void OnCallSystemPromptBossButtonEventEnter(PanelLogic view, params object[] args)
    {
        // If the view is not a SystemPrompt, nothing happens. Otherwise an OK/Cancel prompt is
        // built, and only OK sends the transmit request. Cancel sends nothing.
        SystemPrompt panel = view as SystemPrompt;
        if (panel == null)
            return;

        // The prompt object comes from a pool, so every field it uses is set here before
        // UpdateContent reads it.
        PromptType pt = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
        pt.layer = 3;
        pt.title = TextManager.GetString("UI30108");
        pt.content = TextManager.GetString("UI200010");
        pt.style = PromptType.Style.CANCEL_OK;
        pt.callback_ok = (type) =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_BOSS_ACTIVE, (int)CS_WORLD_BOSS_MSG.CS_WORLD_BOSS_ACTIVE_TRANSMIT);
        };
        panel.UpdateContent(pt);
    }

    static void OnCallSystemPrompt(PanelLogic view, params object[] args)
    {
        // This is the exit prompt opened by BossButtonEventExit. Confirming it calls ComfirmOut.
        SystemPrompt panel = view as SystemPrompt;
        if (panel == null)
            return;
        PromptType pt = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
        pt.layer = 3;
        pt.title = TextManager.GetUIString("Transfer");
        pt.content = TextManager.GetString("Exit_WorldBossScene");
        pt.style = PromptType.Style.CANCEL_OK;
        pt.callback_ok = ComfirmOut;
        panel.UpdateContent(pt);
    }

    static void ComfirmOut(PromptType type)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_WORLD_BOSS_ACTIVE, (int)CS_WORLD_BOSS_MSG.CS_WORLD_BOSS_ACTIVE_BACK_TO_LAST_SCENE);
    }


    /// <summary>
    /// The SystemPrompt panel is created first, then CallPanelFunc runs OnCallSystemPrompt against
    /// it to fill in the exit text and the OK action.
    /// </summary>
    public static void BossButtonEventExit()
    {
        //弹出窗口
        UIManager.CreatePanel<SystemPrompt>(true);
        UIManager.CallPanelFunc<SystemPrompt>(OnCallSystemPrompt);
    }
    #endregion

    #region Message

    static PromptType.CallFunction dll;
    static TimerManager.TimerManagerHandler dlm;

    #region START AND END SETTLEMENT

    /// <summary>
    /// 开始世界BOSS活动
    /// </summary>
    /// <param name="args"></param>
    static void StartWorldBoss(VarList args, int index)
    {
        // The listener gets the argument list with index already past the sub-message type, so it
        // reads the payload from position 1.
        if (StartWorldBossCallBack != null)
        {
            StartWorldBossCallBack(args, index);
        }

        // The countdown starts after a one-second named delay. mRole is checked when the timer
        // fires, so if no role exists at that moment, no countdown is started.
        TimerManager.AddDelayTimer("WorldBossStartTimeDelay", 1f, (argss) =>
        {
            if (ObjectManager.mRole != null)
            {
                ObjectManager.mRole.StartAvtivityTimeDown(ATDSDefine.WorldBoss, (long)1, ATDState.Opening, null, CRoleObject.WorldBossClickCallBack);
            }
        });
    }

    /// <summary>
    /// 世界BOSS活动结算
    /// </summary>
    /// <param name="args"></param>
    static void WorldBossSettlement(VarList args, int index)
    {
        if (args == null)
            return;
        WorldBossSettleData settle = new WorldBossSettleData();
        // Fields are read in a fixed order: rank, total damage, then the reward string. index is
        // advanced after each read.
        settle.rank = args.GetInt32(index++);       //排名
        settle.hitNum = args.GetInt32(index++);     //总伤害
        string rewardText = args.GetWideStr(index++);       //奖励
        // The reward text is comma-separated "id:count" pairs, and empty entries are dropped. For
        // example, "a:2,b:5" gives two item params with counts 2 and 5. An entry with no colon, or
        // a count that is not an integer, throws here.
        string[] sArray = rewardText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < sArray.Length; i++)
        {
            string id = sArray[i].Split(':')[0];
            int count = int.Parse(sArray[i].Split(':')[1]);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
            ItemInfo tplItem = UtilsProp.GetItemInfo(id, 0);
            param.num = count;
            param.itemInfo = tplItem;
            param.showTip = true;
            settle.itemList.Add(param);
        }
        // settle is passed as the first show parameter. WorldBossSettlementPanel.OnOpen reads it
        // back as showParams[0].
        UIManager.CreatePanel<WorldBossSettlementPanel>(true, settle);
    }

    #endregion

    //世界BOSS对消息的处理
    public static void RespondWorldBossListen(int nid, VarList args, object text)
    {
        // The first integer is the sub-message type. Every case that reads further starts at index
        // 1.
        int index = 0;
        SC_WORLD_BOSS_MSG type = (SC_WORLD_BOSS_MSG)args.GetInt32(index++);   // 消息类型
        switch (type)
        {
            case SC_WORLD_BOSS_MSG.SC_WORLD_BOSS_ACTIVE_OPEN:
                // All four elite flags are reset to true before the start listener runs, so flags
                // left over from a previous activity do not carry into this one.
                monsterState = new bool[4] { true, true, true, true };
                StartWorldBoss(args, index);
                bossStart = true;
                break;
            case SC_WORLD_BOSS_MSG.SC_WORLD_BOSS_ACTIVE_ACTOR_AWARD:
                WorldBossSettlement(args, index);
                break;

            case SC_WORLD_BOSS_MSG.SC_WORLD_BOSS_ACTIVE_CLOSE:
                // This clears bossStart and destroys the WorldBoss countdown that StartWorldBoss
                // created.
                bossStart = false;
                if (ObjectManager.mRole != null)
                {
                    ObjectManager.mRole.DestroyActivityTimeDown(ATDSDefine.WorldBoss);
                }
                break;

            case SC_WORLD_BOSS_MSG.SC_WORLD_BOSS_ACTIVE_BASE_INFO:
                WorldBossBaseInfoCallBack(args, index);
                break;

            case SC_WORLD_BOSS_MSG.SC_WORLD_BOSS_START_PLAY_CG:
                //播放boss出生cg
                OnRoleReadyToPlayCG();
                break;

            case SC_WORLD_BOSS_MSG.SC_WORLD_BOSS_ACTIVE_HURT_RANK:
                if (QueryBossRankInfo != null)
                {
                    QueryBossRankInfo(args, index);
                }
                break;

            case SC_WORLD_BOSS_MSG.SC_WORLD_BOSS_SELF_HURT_INFO:
                if (QueryBossSelfRankInfo != null)
                {
                    QueryBossSelfRankInfo(args, index);
                }
                break;
            case SC_WORLD_BOSS_MSG.SC_WORLD_BOSS_LIVE_ELITE_NPC:
                // All flags are reset to true, then each listed id sets its slot to false. Ids are
                // 1-based: with count 2 and ids 1 and 3, the result is [false, true, false, true].
                // An id outside 1 to 4 throws.
                monsterState = new bool[4] { true, true, true, true };
                int count = args.GetInt32(index++);
                for (int i = 0; i < count; ++i)
                {
                    int npcId = args.GetInt32(index++);
                    monsterState[npcId - 1] = false;
                }
                if (QueryEliteStateInfo != null)
                {
                    // Only the count goes to the listener. Listeners read the per-elite result
                    // from monsterState.
                    QueryEliteStateInfo(count);
                }
                break;

            case SC_WORLD_BOSS_MSG.SC_WORLD_BOSS_ELITE_NPC_DEAD:
                if (QuerySingleEliteInfo != null)
                {
                    QuerySingleEliteInfo(args, index);
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Only the four UserDelegate lists are cleared. The UnityAction fields such as
    /// QueryBossBaseInfo keep whatever is assigned to them.
    /// </summary>
    public static void ClearCallBack()
    {
        SceneBossInfoCallBack.ClearCalls();
        SceneSingleBossInfoCallBack.ClearCalls();
        GrowBossInfoCallBack.ClearCalls();
        ActivityPanelBossCallBack.ClearCalls();
    }

    /// <summary>
    /// boss消息处理
    /// </summary>
    /// <param name="nid"></param>
    /// <param name="args"></param>
    /// <param name="text"></param>
    public static void RespondBossListen(int nid, VarList args, object text)
    {
        int index = 0;
        // The header layout is the same as in RespondWorldBossListen: one integer sub-type at
        // position 0.
        SC_BOSS_MSG type = (SC_BOSS_MSG)args.GetInt32(index++);   // 消息类型
        switch (type)
        {
            case SC_BOSS_MSG.SC_SUBMSG_QUERY_BOSS_IN_SCENE:
                if (SceneBossInfoCallBack != null)
                {
                    // Both the scene listeners and the activity panel listeners get the whole
                    // list, with the sub-type still at position 0. They have to skip it
                    // themselves.
                    SceneBossInfoCallBack.ExecuteCalls(args);
                }
                if (ActivityPanelBossCallBack != null)
                {
                    ActivityPanelBossCallBack.ExecuteCalls(args);
                }
                break;

            case SC_BOSS_MSG.SC_SUBMSG_QUERY_GROW_BOSS:
                {
                    // Unlike the scene cases, this one reads a name and then an integer time
                    // before invoking. Listeners get the two parsed values, not the list. The name
                    // is read with GetString here, while the other handlers read names with
                    // GetWideStr.
                    string killerName = args.GetString(index++);
                    int time = args.GetInt32(index++);
                    if (GrowBossInfoCallBack != null)
                    {
                        GrowBossInfoCallBack.ExecuteCalls(killerName, time);
                    }
                }
                break;

            case SC_BOSS_MSG.SC_SUBMSG_BOSS_STATE_CHANGE:
                if (SceneSingleBossInfoCallBack != null)
                {
                    SceneSingleBossInfoCallBack.ExecuteCalls(args);
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// 角色准备播放CG
    /// </summary>
    public static void OnRoleReadyToPlayCG()
    {
        // The CG plays only when base info has already been stored and its state is 1. In any
        // other case this message does nothing.
        if (curBossInfo != null && curBossInfo.state == 1)
        {
            Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.LocalCG, curBossInfo.tplBoss.CGName);
        }
    }

    /// <summary>
    /// 摸个boss状态回调
    /// </summary>
    /// <param name="args"></param>
    static void WorldBossBaseInfoCallBack(VarList args, int index)
    {
        // Layout: a count, then one group per boss of scene id, killer name and state. A group for
        // another scene is skipped with index += 2, stepping over its name and state. For example,
        // with count 2 and a first scene id that does not match, the reader goes straight to the
        // second group's scene id.
        int count = args.GetInt32(index++);                        //boss数量
        for (int i = 0; i < count; ++i)
        {
            int nSceneId = args.GetInt32(index++);
            if (nSceneId != sceneId)
            {
                index += 2;
                continue;
            }

            string killerName = args.GetWideStr(index++);          //击杀者名字
            int state = args.GetInt32(index++);                    //boss状态
            // The template record is chosen from state together with the current local time,
            // inside GetBossClientData.
            BossClient clientData = GetBossClientData(state);

            if (clientData == null)
            {
                LogSystem.LogWarning(new object[]{
                    "boss客户端数据不存在" + sceneId + " " + killerName
                });
                continue;
            }

            // Only records of Type 2 update curBossInfo. If several groups match the scene, the
            // last qualifying one wins.
            if (clientData.Type != 2)
            {
                continue;
            }

            // curBossInfo is created once and reused afterwards. A reply with no qualifying group
            // therefore leaves the previous boss data in place.
            if (curBossInfo == null)
            {
                curBossInfo = new BossInfo();
            }
            curBossInfo.tplBoss = clientData;
            curBossInfo.killerName = killerName;
            curBossInfo.state = state;
        }

        // When curBossInfo is set, the listener gets that same shared instance, not a copy. Any
        // change a listener makes is visible to OnRoleReadyToPlayCG. When it is not set, the
        // listener gets a state-0 placeholder that is not stored.
        BossInfo bossInfo = new BossInfo();

        if (curBossInfo != null)
        {
            bossInfo = curBossInfo;
        }
        else
        {
            bossInfo.state = 0;
            bossInfo.tplBoss = GetBossClientData(0);
            bossInfo.killerName = string.Empty;
            bossInfo.remainTime = 0;
        }

        if (QueryBossBaseInfo != null)
        {
            QueryBossBaseInfo(bossInfo);
        }
    }

    /// <summary>
    /// 获取boss静态数据
    /// </summary>
    /// <param name="state"></param>
    /// <returns></returns>
    public static BossClient GetBossClientData(int state)
    {
        // Picks a template record for the static sceneId by comparing each record's Level with the
        // local seconds count. Returns null when the template table or the scene's list is missing
        // or empty.
        BossClientData tplClient = TemplateManager.GetTemplateData<BossClientData>();
        if (tplClient == null)
        {
            return null;
        }

        int nTime = UtilTools.GetLocalTotleSecond();

        List<BossClient> vecClient = tplClient.GetClientDataBySceneId(sceneId);
        if (vecClient != null && vecClient.Count > 0)
        {
            //档位状态区分
            if (state == 0)
            {
                //没开始
                if (nTime <= vecClient[0].Level
                    || nTime >= vecClient[vecClient.Count - 1].Level)
                {
                    return vecClient[0];
                }
                //遍历根据时间判断
                foreach (BossClient boss in vecClient)
                {
                    if (nTime < boss.Level)
                    {
                        return boss;
                    }
                }
            }
            else
            {
                //时间取最大值
                for (int i = vecClient.Count - 1; i > 0; --i)
                {
                    if (nTime > vecClient[i].Level)
                    {
                        return vecClient[i];
                    }
                }
                //出生期 返回BOSS出生
                return vecClient[0];
            }
        }
        return null;
    }
    #endregion

}

#region Setllment

/// <summary>
/// boss结算panel
/// </summary>
public class WorldBossSettlementPanel : PanelLogic
{
    UnityEngine.UI.Text rank;
    UnityEngine.UI.Text hitNum;
    /// <summary>
    /// 奖励
    /// </summary>
    Transform awardParent;

    WorldBossSettleData data;

    UnityEngine.UI.Button backBtn;

    /// <summary>
    /// 构造函数
    /// </summary>
    public WorldBossSettlementPanel(string name)
        : base("WorldBossSettlementPanel")
    {
    }

    /// <summary>
    /// The child lookups rely on the prefab's names MyRank, MyHit, Content and BtnClose. The close
    /// button only hides the panel.
    /// </summary>
    protected override void OnInit()
    {
        rank = gameObject.FindChild<UnityEngine.UI.Text>("MyRank");
        hitNum = gameObject.FindChild<UnityEngine.UI.Text>("MyHit");
        awardParent = gameObject.FindChild<Transform>("Content");
        backBtn = gameObject.FindChild<UnityEngine.UI.Button>("BtnClose");
        BindButton(backBtn, () =>
        {
            UIManager.HidePanel(this, true);
        }, ButtonAniType.shake, true, 0f, 118);
    }

    protected override void OnOpen(object[] showParams)
    {
        // With no show parameters the labels keep their previous text. showParams[0] is assumed to
        // be a WorldBossSettleData, since the as-cast result is used without a null check.
        if (showParams == null)
            return;
        data = showParams[0] as WorldBossSettleData;
        rank.text = data.rank.ToString();
        hitNum.text = UtilTools.ConvertNumber(data.hitNum);
        // Each opening loads one pooled NormalItem per reward and attaches it under awardParent.
        // OnClose is empty and removes none of them.
        for (int i = 0; i < data.itemList.Count; i++)
        {
            NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            item.gameObject.SetActive(true);
            item.transform.AttachTo(awardParent, true);
            item.Open(data.itemList[i]);
        }
    }

    protected override void OnClose(bool pushSelf)
    {
    }
}

/// <summary>
/// boss结算数据
/// </summary>
public class WorldBossSettleData
{
    public int rank;
    /// <summary>
    /// hitNum is a long, but WorldBossSettlement fills it from a 32-bit read.
    /// </summary>
    public long hitNum;
    /// <summary>
    /// The list is created with the object, so WorldBossSettlement can add to it right away and
    /// OnOpen can loop over it even when there are no rewards.
    /// </summary>
    public List<NormalItem.NormalItemParam> itemList = new List<NormalItem.NormalItemParam>();
}

#endregion
