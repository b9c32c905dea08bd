/*
 * Dispatches server custom messages to client-side game logic: RegistRoleCallBack binds each
 * message header id to a handler on the game core, and UnRegistRoleCallBack removes the same
 * pairs. Each handler reads its VarList payload slot by slot with a running index, usually taking
 * a sub-message id from slot 0 and then either updating UI panels, starting timers or forwarding
 * the list to other managers. Shared state is small: the static TowerPass table, the static day
 * value, and timers named by fixed string keys. Many listeners are methods of ObjectManager.mRole,
 * so registration needs that role to exist, and unregistration must run before it is replaced.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using static LogSystem;
using System.Collections.Generic;
using System.Text;
using Galletro.Vocation;
using Galletro.Time;
using Galletro.Flag;
using Galletro.Proto;
using Quamelio.Recharge;
using Galletro.Pay;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using Galletro.NetMsg;
using Galletro.Template;
using Galletro.FireProgress;
using Galletro.Event;
using DG.Tweening;
using Galletro.NumMap;
using Galletro.Team;
using Galletro.PackData;
using Galletro.Rank;
using Galletro.ChatPackData;
using MiteTo;
using Galletro.UI;
using Galletro.Effect;
using Galletro.UGUIExtend;
using Galletro.Location;
using Galletro.LoginLog;
using Galletro.Guild;
using Galletro.ResDefine;
using Galletro.HappyNewYear;
using Galletro.Quest;
using Galletro.Arena;
//using Galletro.Array;
using Galletro.Promote;
using Galletro.Evolve;
using Galletro.MiniGame;
using Galletro.Notice;

/// <summary>
/// 服务器回调进来客户端逻辑处理
/// </summary>
public class ServerCustom
{
    // totalpassnum val
    public static Dictionary<int, int> TowerPass = new Dictionary<int, int>();
    /// <summary>
    /// Day value from the most recent limit-gift info response. It stays 0 until one arrives, and
    /// because it is static it keeps its value across role unregistration and registration.
    /// </summary>
    public static int day = 0;

    /// <summary>
    /// Timer key that is checked and destroyed when a tower challenge ends, on both failure and
    /// success, before the result flow starts.
    /// </summary>
    private const string TOWER_TIME_KEY = "TowerPassKey";
    /// <summary>
    /// Timer key for the delayed tower result panel. TowerOverPos destroys any timer under this key
    /// before adding a new one, so a second result message restarts the delay instead of queuing a
    /// second panel.
    /// </summary>
    private const string TOWER_OVER_KEY = "TowerOverKey";
    /// <summary>
    /// Seconds between resetting the camera at tower end and opening the tower result panel.
    /// </summary>
    private const float TOWER_DELAY_TIME = 2f;
    /// <summary>
    /// Seconds between receiving a task award message and pushing its items into the item pick
    /// panel.
    /// </summary>
    private const float DELAY_REWARD_TIME = 0.5f;
    /// <summary>
    /// Seconds a death mark stays on the minimap after a player-kill message.
    /// </summary>
    private const float DeathMarkLifeTime = 2f;
    /// <summary>
    /// Sprite name given to the minimap death mark created by on_playerkill.
    /// </summary>
    private const string DeathMarkSpriteName = "deathmark";

    /// <summary>
    /// 初始化相关
    /// </summary>
    /// <param name="bClear"></param>
    public static void Initialize(bool bClear = true)
    {

    }

    /// <summary>
    /// Binds every handled header to its listener on the game core. Listeners given as
    /// ObjectManager.mRole.Method are delegates bound to the role object present at this moment, so
    /// mRole must be non-null here. If the role object is later replaced, these listeners still
    /// point at the old object until UnRegistRoleCallBack runs and this method runs again.
    /// </summary>
    public static void RegistRoleCallBack()
    {
        // Mount sub-handlers are registered before the main listeners. UnRegistRoleCallBack
        // removes them first in the same way.
        MessageHandler.RegisterMountSubHandler();
        // The core is fetched once and reused for every SetMainCustomListener call below.
        Galletro.Client.Core.IGameCore gameCore = GameFramework.Instance.Get<Game>().GetCore();
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_GUILD_LIST_TABLE, OnMsgGuildListTable);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CHAT_SYSTEM, OnMsgChatSystem);
        // The scene-chat header is routed to OnKingTransfer, which shows the camp battle transfer
        // confirmation with a countdown, not a chat view.
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CHAT_SCENE, OnKingTransfer);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CHAT_PLAYER, OnMsgChatPlayer);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CHAT_HISTORY, OnMsgChatHitroy);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_SERVER_EFFECT, on_server_effect);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_OBJECT_ATTACK, on_object_attack);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_OBJECT_BUFF, on_object_buff);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CLIENT_MARK_CONCISE, on_mark_concise);
        // First of two listeners on the invite header. on_confirm_invite_team reacts only to the
        // add-team request sub-id; the second listener, ShowTeamInfo, is attached further down and
        // handles the other team sub-ids.
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CONFIRM_INVITE_ADD_TEAM, on_confirm_invite_team);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_TEAM_ACTIVITY, on_team_scene);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_TASK_NEW_AWARD, on_task_award_recive);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_TASK_NEW, on_task_recive);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CAMP_OUT_BATTEL, on_camp_outBattle);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CAMP_IN_BATTEL, on_camp_inBattle);
        gameCore.SetMainCustomListener((int)CMsgHeader.MSG_OFFLINE_REWARD, on_offline_reward);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_COMPENSATE, on_offline_recoup);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_TIME_SERVICE, on_Server_Time);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_THING_RESULT, on_drop_pickup);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_COUNTRY_KILL_ANNO, on_dead_effect);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_RANK_INFO, on_rank);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_PLAYER_DIE_RESULT_NTF, on_deadprompt);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_PLAYER_KILL_RESULT, on_playerkill);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_SKILL_HIT_FAILED, on_skillHitFailed);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CAMP_INFO_TABLE, OnCampInfo);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_NATION_INFO_TABLE, OnNationInfo);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_GUILD_ACTIVITY_INFO, OnGuildActivity);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_GUILD_MANAGE, OnGuildInfo);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSH_GUILD_DINE, OnMsgGuildDine);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_SELF_ABILITY, on_check_ablity);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_GIVE_SOME_WINE, on_drinkCallBack);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_WORLD_BOSS_COMMON, on_world_boss_callback);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_BACKGOUND_WARING, OnClientBackgroud);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_BUY_REFRESH_COUNT, OnMsgBuyRefresh);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CLIENT_ACCOUNT_NOTICE, OnServerKickOut);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSH_QUERY_STARTER_GIFT_STATE, OnShowGift);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_FAST_USE_ITEM, OnFastUseItem);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_ANSWER_QUEST_REPLY, OnShowAnswerPandel);
        // Role-bound listeners start here. Each is a delegate to a method of the current mRole
        // instance.
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CLIENT_START_CHALLENG_ENEMY, ObjectManager.mRole.OnReceiveEnemyChallengeMsg);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_CUSTOM_MOUNT, OnMsgMount);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_WANTED, OnMsgWanted);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CLIENT_ESCORT, ObjectManager.mRole.OnEscortServerMsgReceive);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_BORDER, ObjectManager.mRole.OnBorderMSGReceive);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_TIME_LIMIT_SCENE, ObjectManager.mRole.OnTimeLimitSceneMSGReceive);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_FUNCTION_DISPLAY, ObjectManager.mRole.ShowFuncActivity);
        // Special effect messages go straight to a static culling method, with no role
        // involvement.
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_SPECIAL_EFFECT, SpecialCullingManager.AddForceVisualObj);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSC_MAIL, ObjectManager.mRole.OnMailMessageCallback);

        // The notice listener is attached only outside the two camp battle scene modes.
        // UnRegistRoleCallBack repeats the same test, so the removal pairs up only if the scene
        // mode is still on the same side of this check when it runs.
        if (GameSceneManager.GetSceneMode() != SceneMode.CampBattle && GameSceneManager.GetSceneMode() != SceneMode.SingleCampBattleScene)
        {
            GameFramework.Instance.Get<Game>().GetCore().SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_NOTICEINFO, ObjectManager.mRole.OnPromptCallBack);
        }

        ///	商店
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_SHOP_DATA, OnMsgShop);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_BUY_PROP, OnMsgShopping);
        // Writes a debug log line once the shop listeners are attached.
        UnityEngine.Debug.Log("Set Main Listener On Shop");
        ///	竞技场
        gameCore.SetMainCustomListener((int)CMsgHeader.CMSG_ARENA, MessageHandler.OnReceiveArenaMsg);
        ///	选择阵营
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_SELECT_CAMP_INFO, OnMsgSelectCamp);
        ///	消息回调
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_SECRET_HANDLE, OnMsgSecretHandle);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_LOCATION, ObjectManager.mRole.OnLocationReceive);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_GUILD_CROSS_SCENE, MessageHandler.OnMsgGuildCrossDataCallBack);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_GUILD_CROSS_SCENE_DATA, MessageHandler.OnMsgGuildCrossSceneDataCallBack);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CS, MessageHandler.OnMsgGmcc);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_UPDATE_PASSIVE_SKILL, MessageHandler.OnMsgResetPassiveSkill);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CLIENT_PRISONER_INFO, ObjectManager.mRole.OnProsonerMsgReceive);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_ENCHANT_RESULT, MessageHandler.OnMsgEnchanting);
        // Second listener on the invite header. It dispatches the team sub-messages, while the
        // earlier listener only opens the request panel.
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CONFIRM_INVITE_ADD_TEAM, ShowTeamInfo);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSH_MORAL_ACTIVITY, MessageHandler.OnReceiveMA);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CLIENT_SWORN, MessageHandler.OnReceiveSwornMsg);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_BOSS_CONDITION, OnBossCallBack);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_PARTNER, MessageHandler.OnPartnerMessageCallback);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_AUCTION_NOTIFY, ObjectManager.mRole.OnAuctionMsgReceive);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSH_QUERY_INFO, MessageHandler.ServerToCustomInfo);
        // The switch-prepare header carries team-offer sub-messages, such as result, countdown,
        // damage info and continue prompt, and these are handled by ShowChallengeReadyPanel.
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_SWITCH_PREPARE, ShowChallengeReadyPanel);

        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_SPECIAL_GIFT, OnLimitGiftCallBack);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_SWITCH_PLAYER_FACTION, SwitchGroupEffect);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_RED_ENVELOPE, MessageHandler.OnMsgRedPacket);
        // Tower sub-messages update the static TowerPass table and drive the tower result and
        // countdown UI.
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_TOWER_INFO, TowerInfoCallBack);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_INVADE_INFO, BossInavedeCallBack);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_COMPOSE_REQUEST, ComposeResult);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_EXCHANG_SUCCESS, MessageHandler.OnMsgExchangeSuccess);
        // 切换角色
        gameCore.SetMainCustomListener((int)CMsgHeader.MSG_SWITCH_ROLE, OnSwitchRole);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_ACTION_SND, MessageHandler.OnResceiveWishMsg);
        gameCore.SetMainCustomListener((int)CMsgHeader.CUSTOM_MSG_REQUEST_HELP, CallHelp);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_PRINCESS_BLESS, MessageHandler.OnPrincessBless);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CAST_MESSAGE, MessageHandler.OnCastMessageCallback);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_TO_SNATCH_TREASURE, MessageHandler.OnResceiveSnatchTreasureMsg);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_PRACTICE_SECRET, MessageHandler.OnPracticeSecret);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_BOX_OVERTURNED_BY, OnSceneBoxesReceived);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_GEM_COMPOSE_FIY, MessageHandler.OnMsgGemComposeResult);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_VIRTUAL_KEY, MessageHandler.OnSNSCallBack);
        gameCore.SetMainCustomListener((int)CMsgHeader.MSG_GIFT_BAG_NOTICE, MessageHandler.OnMsgPackageCallback);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_SQUAD_INFO, MessageHandler.OnResceivePVPMsg);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_JOY_MEET, MessageHandler.OnMsgMarryCallBack);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_CHARGE_SEV_REWAEDS, MessageHandler.OnMsgSevenChargeCallBack);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_MSG_DIVINE, MessageHandler.OnMsgDivineCallBack);
        gameCore.SetMainCustomListener((int)CMsgHeader.CLIENT_NTF_REWARD_ID, MessageHandler.OnPrizeCallBack);
    }

    /// <summary>
    /// Handles scene box broadcasts. Slot 0 picks the form: 0 carries a name and a scene id, 1
    /// carries only a scene id, and 2 carries the object id of a box that should play its death
    /// action. Other values do nothing.
    /// </summary>
    private static void OnSceneBoxesReceived(int nid, VarList args, object context)
    {
        // Reads from a clone of the list. Each post-increment moves to the next slot, so in case 0
        // the name comes from slot 1 and the scene id from slot 2.
        VarList argList = args.Clone();
        int argIndex = 0;
        switch (argList.GetInt32(argIndex++))
        {
            case 0:
                {
                    // The text key is formatted with the sender name and a combined
                    // nation-and-scene name built from the scene id. The same text goes to the
                    // on-screen tip and to the system chat channel.
                    string boxMsg = string.Format(TextManager.GetString("scenes_box_sys_info_4"), argList.GetWideStr(argIndex++), MapConfigManager.GetNationNameAndSceneNameBySceneId(argList.GetInt32(argIndex++)));
                    SystemText.ShowMsgTips(boxMsg);
                    // Only the channel, the tab label, the message and a current timestamp from
                    // UtilTools carry data; the rest of the arguments are zero or empty.
                    ChatModule.AddSpeechInfos(ChatType.System, TextManager.GetUIString("Chat_BtnSystem"), boxMsg, 0, String.Empty, 0, 0, 0,
                        String.Empty, UtilTools.GetTotleSeconds(), 0, String.Empty, String.Empty, 0);
                }
                break;
            case 1:
                {
                    // Same output as case 0, but the text key takes only the nation-and-scene
                    // name, with no player name.
                    string boxMsg = string.Format(TextManager.GetString("scenes_box_sys_info_3"), MapConfigManager.GetNationNameAndSceneNameBySceneId(argList.GetInt32(argIndex++)));
                    SystemText.ShowMsgTips(boxMsg);
                    ChatModule.AddSpeechInfos(ChatType.System, TextManager.GetUIString("Chat_BtnSystem"), boxMsg, 0, String.Empty, 0, 0, 0,
                        String.Empty, UtilTools.GetTotleSeconds(), 0, String.Empty, String.Empty, 0);
                }
                break;
            case 2:
                {
                    // The object id is turned into its string key for the lookup. If no local
                    // object matches, the message has no effect.
                    CGameObject obj = ObjectManager.FindObject(argList.GetObject(argIndex++).ToString());
                    if (obj != null)
                    {
                        obj.DoAction(ActionName.AC_DIE);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Thin wrapper that forwards the compose result unchanged to MessageHandler, so that it can be
    /// registered and removed under its own name here.
    /// </summary>
    private static void ComposeResult(int nid, VarList args, object context)
    {
        MessageHandler.OnMsgComposeResult(nid, args, context);
    }

    /// <summary>
    /// Plays the faction change effect on the local role. The first flag is true when slot 0 holds
    /// 0, and the second flag is always false from this path. The message is ignored while there is
    /// no role.
    /// </summary>
    private static void SwitchGroupEffect(int nid, VarList args, object context)
    {
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.ShowChangeGroupEff(args.GetInt32(0) == 0, false);
        }
    }

    /// <summary>
    /// Routes boss invade sub-messages. The sub-id is read from the original list at slot 0; the
    /// clone and the next index (1) are what gets handed to panels, so each panel continues parsing
    /// right after the sub-id. Most branches act only when the role's main panel exists.
    /// </summary>
    private static void BossInavedeCallBack(int nid, VarList args, object context)
    {
        int argIndex = 0;
        VarList argList = args.Clone();
        BICampaignS2CMsg subMsgId = (BICampaignS2CMsg)args.GetInt32(argIndex++);
        switch (subMsgId)
        {
            case BICampaignS2CMsg.SC_SYNC_BOSS_INVADE_INFO:
                // Rank and position sync is forwarded to the main panel, which parses the rest of
                // the clone.
                if (ObjectManager.mRole.mPlayerMainPanel != null)
                {
                    ObjectManager.mRole.mPlayerMainPanel.RefreshBossInvadeRankAndPos(argList, argIndex);
                }
                break;
            case BICampaignS2CMsg.SC_ACTIVE_SETTLE_AWARD:
                // Settlement first ends the invade display on the main panel, then opens the award
                // panel with the clone and index, even when the main panel is missing.
                if (ObjectManager.mRole.mPlayerMainPanel != null)
                {
                    ObjectManager.mRole.mPlayerMainPanel.BossInvadeEnd();
                }
                UIManager.CreatePanel<BossInvadeAwardPanel>(true, argList, argIndex);
                break;
            case BICampaignS2CMsg.SC_ACTIVE_STATE_INFO:
                if (ObjectManager.mRole.mPlayerMainPanel != null)
                {
                    ObjectManager.mRole.mPlayerMainPanel.BossInaveStateCallBack(argList, argIndex);
                }
                break;
            // This message only turns on the award button. The take-reward success branch below
            // turns it off.
            case BICampaignS2CMsg.SC_ACTIVE_HAVE_REWARD:
                if (ObjectManager.mRole.mPlayerMainPanel != null)
                {
                    ObjectManager.mRole.mPlayerMainPanel.ShowBossAwardBtn(true);
                }
                break;
            case BICampaignS2CMsg.SC_ACTIVE_RANK_INFO:
                // Opens the rank award panel, which reads its data from the clone starting after
                // the sub-id.
                UIManager.CreatePanel<InvadeAwardPanel>(true, argList, argIndex);
                break;
            case BICampaignS2CMsg.SC_ACTIVE_TAKE_REWARD_SUC:

                // After a successful claim the rank award panel is closed if open, and the award
                // button is hidden.
                if (UIManager.HasPanel<InvadeAwardPanel>())
                {
                    UIManager.HidePanel(UIManager.GetPanelScript<InvadeAwardPanel>());
                }
                if (ObjectManager.mRole.mPlayerMainPanel != null)
                {
                    ObjectManager.mRole.mPlayerMainPanel.ShowBossAwardBtn(false);
                }
                break;
            case BICampaignS2CMsg.SC_ACTIVE_BOSS_TRAIN_INFO:
                // Train info and train success are forwarded only while the train panel is open;
                // otherwise they are dropped.
                if (UIManager.HasPanel<BossTrainPanel>())
                {
                    UIManager.GetPanelScript<BossTrainPanel>().ShowBossTrainInfo(argList, argIndex);
                }
                break;
            case BICampaignS2CMsg.SC_ACTIVE_BOSS_TRAIN_SUC:
                if (UIManager.HasPanel<BossTrainPanel>())
                {
                    UIManager.GetPanelScript<BossTrainPanel>().BossTainSuccess(argList, argIndex);
                }
                break;
            case BICampaignS2CMsg.SC_ACTIVE_STAGE_NPC_INFO:
                if (UIManager.HasPanel<PlayerMainPanel>())
                {
                    UIManager.GetPanelScript<PlayerMainPanel>().ShowRobotState(argList, argIndex);
                }
                break;
            // The scene start notice needs no client action.
            case BICampaignS2CMsg.SC_ACTIVE_NOTIFY_SCENE_START:
                break;
            case BICampaignS2CMsg.SC_ACTIVE_OVER:
                // Reads the nation id and builds its UI text key by appending it to "Nation", so
                // nation 2 uses the key "Nation2". The broadcast text is then formatted with that
                // name.
                int nationId = argList.GetInt32(argIndex++);
                string overFormat = string.Format( TextManager.GetSysString("sys_info_boss_invade_end_notice"), TextManager.GetUIString("Nation" + nationId));
                SystemText.AddBroadcast(overFormat);
                // Once the event ends, the role's activity countdown for boss invade is removed,
                // when a role exists.
                if(ObjectManager.mRole!=null)
                {ObjectManager.mRole.DestroyActivityTimeDown(ATDSDefine.BossInvade);}
                break;
        }
    }

    /// <summary>
    /// Handles tower sub-messages. It works on a clone so that a clone can be passed on to
    /// TowerOverPos, whose panel reads it after a delay. The sub-id comes from slot 0, and each
    /// case reads its own fields from slot 1 onward.
    /// </summary>
    private static void TowerInfoCallBack(int nid, VarList args, object context)
    {
        VarList argList = args.Clone();
        int argIndex = 0;
        S2C_Tower_SubMsg subMsgId = (S2C_Tower_SubMsg)argList.GetInt32(argIndex++);
        switch (subMsgId)
        {
            case S2C_Tower_SubMsg.S2C_TOWER_SUBMSG_SP_DATA:
                // Full pass data replaces the table. Clearing first means ids missing from the new
                // list do not keep old counts.
                TowerPass.Clear();
                // Entry count. Each entry then takes three ints: id, pass count and scene. With a
                // count of 2, six ints follow.
                int totalnum = args.GetInt32(argIndex++);
                for (int i = 0; i < totalnum; i++)
                {
                    int id = argList.GetInt32(argIndex++);
                    int passCount = argList.GetInt32(argIndex++);
                    // The scene value is read only to move the index past the third field of the
                    // entry.
                    int scene = argList.GetInt32(argIndex++);
                    // Indexer assignment, so a repeated id keeps the last pass count sent.
                    TowerPass[id] = passCount;
                }
                break;
            case S2C_Tower_SubMsg.S2C_TOWER_SUBMSG_CHALLENGE_FAILUER:
                {
                    // A failed challenge cancels the challenge timer, then hands the clone and the
                    // current index to TowerOverPos with result 0. The success branch below is the
                    // same with result 1.
                    if (TimerManager.IsHaveTimer(TOWER_TIME_KEY))
                    {
                        TimerManager.Destroy(TOWER_TIME_KEY);
                    }
                    TowerOverPos(argList, argIndex, 0);
                }
                break;
            case S2C_Tower_SubMsg.S2C_TOWER_SUBMSG_CHALLENGE_SUCCESS:
                {
                    if (TimerManager.IsHaveTimer(TOWER_TIME_KEY))
                    {
                        TimerManager.Destroy(TOWER_TIME_KEY);
                    }
                    TowerOverPos(argList, argIndex, 1);//goaway winpanel
                }
                break;
            case S2C_Tower_SubMsg.S2C_TOWER_SUBMSG_SWEEP_AWARD_EFFECT:
                // Sweep results carry a count, the next floor index and a float exp amount. The
                // open tower panel is refreshed with the index plus one, so a next index of 4
                // shows floor 5, and the sweep panel is opened with all three values.
                int sweepCount = argList.GetInt32(argIndex++);
                int nextIndex = argList.GetInt32(argIndex++);
                float exp = argList.GetFloat(argIndex++);
                if (UIManager.HasPanel<PolishTowerPanel>())
                {
                    UIManager.GetPanelScript<PolishTowerPanel>().ShowBaseInfo(nextIndex + 1);
                }
                UIManager.CreatePanel<TowerSweepPanel>(true, sweepCount, nextIndex, exp);
                break;
            case S2C_Tower_SubMsg.S2C_TOWER_SUBMSG_CHALLENGE_COUNTDOWN:
                if (UIManager.HasPanel<PlayerMainPanel>())
                {
                    // Result and expire time are read only while the main panel exists. The time
                    // is divided by 1000 with integer division, so 90500 becomes 90 and the
                    // remainder is dropped.
                    int result = argList.GetInt32(argIndex++);
                    int expireTime = argList.GetInt32(argIndex++);
                    UIManager.GetPanelScript<PlayerMainPanel>().PassTimeCountDown(expireTime / 1000);
                    UIManager.GetPanelScript<PlayerMainPanel>().RefreshTowerIndex(result);
                }
                break;
            case S2C_Tower_SubMsg.S2C_TOWER_SUBMSG_READY_COUNTDOWN:
                // Before the ready countdown, any open tower result panel is closed. A local
                // cutscene with a fixed id is then started.
                if (UIManager.HasPanel<PolishTowerOverPanel>())
                {
                    UIManager.HidePanel(UIManager.GetPanelScript<PolishTowerOverPanel>());
                }
                //player cg
                GameFramework.Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.LocalCG, new object[] { 100117 });
                // The callback is appended to the sequence control's completion callbacks. It
                // starts the tower challenge on the main panel and sets hang-up state through
                // HangUpManager.
                GameFramework.Instance.Get<SequenceControl>().onCGCompleteCallbacks.AppendCalls(new UserDelegate.OnCallBack((object[] cgArgs) =>
                {
                    UIManager.GetPanelScript<PlayerMainPanel>().StartTowerChallenge();
                    //防止挂起清空不了
                    HangUpManager.SetHangUp();
                }));
                break;
            case S2C_Tower_SubMsg.S2C_TOWER_SUBMSG_SP_REWARD_RECEIVED:
                // The reward arrives as a template id string. It is resolved through the tower
                // award templates, turned into an item list using the role's GetReward, and shown
                // in the task award panel as an activity award.
                System.String templateId = argList.GetString(argIndex++);
                Reward template = TemplateManager.GetTemplateData<TowerAwardData>().GetTemplate(templateId);
                var itemList = AwardManager.ConvertToList(ObjectManager.mRole.GetReward(template), true);
                UIManager.CreatePanel<TaskAwardPanel>(true, itemList, TaskAwardPanel.AwardType.activity, true);
                break;
        }

    }

    //塔结算的坐标重设解决传送问题
    public static void TowerOverPos(VarList clone, int index, int result)
    {
        // The camera is set to its tower-end position at once, and the result panel follows after
        // TOWER_DELAY_TIME. Any pending result timer is destroyed first, so only the latest result
        // schedules a panel.
        if (UIManager.HasPanel<PlayerMainPanel>())
        {
            UIManager.GetPanelScript<PlayerMainPanel>().SetTowerOverCameraPosition();
        }
        if (TimerManager.IsHaveTimer(TOWER_OVER_KEY))
        {
            TimerManager.Destroy(TOWER_OVER_KEY);
        }
        // The lambda captures the clone, the index and the result. The panel reads the clone when
        // the timer fires, so callers must not reuse that clone.
        TimerManager.AddDelayTimer(TOWER_OVER_KEY, TOWER_DELAY_TIME, new TimerManager.TimerManagerHandler((object[] param) =>
        {
            // The scene is checked again when the timer fires. If the player has left the tower
            // scene within the two seconds, no result panel opens.
            if (GameSceneManager.bInTowerScene())
            {
                UIManager.CreatePanel<PolishTowerOverPanel>(true, clone, index, result);
            }
        }));
    }
    /// <summary>
    /// 组队邀约玩家相应的场景切换操作
    /// </summary>
    private static void TeamOfferSwitch()
    {
        // Closes the challenge ready panel if it is open. It is called when the team-offer
        // countdown starts.
        if (UIManager.HasPanel<ChallengReadyPanel>())
        {
            UIManager.HidePanel(UIManager.GetPanelScript<ChallengReadyPanel>());
        }
    }

    /// <summary>
    /// Dispatches team-offer sub-messages by the id in slot 0. Result, countdown and damage info
    /// update the main panel or open panels, continue-next asks whether to go on, and the none
    /// value and unknown ids do nothing.
    /// </summary>
    private static void ShowChallengeReadyPanel(int nid, VarList args, object context)
    {
        int argIndex = 0;
        S2C_TeamOffer_Sub_Msg subMsgId = (S2C_TeamOffer_Sub_Msg)args.GetInt32(argIndex++);
        switch (subMsgId)
        {
            case S2C_TeamOffer_Sub_Msg.S2C_TEAMOFFER_SUB_MSG_NONE:
                break;
            case S2C_TeamOffer_Sub_Msg.S2C_TEAMOFFER_SUB_MSG_RESULT:
                if (UIManager.HasPanel<PlayerMainPanel>())
                {
                    // The result first ends the wanted task display, then opens the result panel.
                    UIManager.GetPanelScript<PlayerMainPanel>().EndWantedTask();
                }
                // The clone covers the whole list, sub-id included, so the result panel gets the
                // full message to parse.
                VarList clone = args.Clone();
                UIManager.CreatePanel<TeamWantedResultPanel>(true, clone);
                break;
            case S2C_TeamOffer_Sub_Msg.S2C_TEAMOFFER_SUB_MSG_COUNTDOWN:
                // A countdown closes the ready panel, starts the wanted task display, and then
                // passes the remaining time from slot 1. The time is read only while the main
                // panel exists.
                TeamOfferSwitch();
                if (UIManager.HasPanel<PlayerMainPanel>())
                {
                    UIManager.GetPanelScript<PlayerMainPanel>().StartWantedTask();
                }
                if (UIManager.HasPanel<PlayerMainPanel>())
                {
                    UIManager.GetPanelScript<PlayerMainPanel>().CheckWantedTime(args.GetInt32(argIndex++));
                }

                break;
            case S2C_TeamOffer_Sub_Msg.S2C_TEAMOFFER_SUB_MSG_DAMAGE_INFO:
                if (UIManager.HasPanel<PlayerMainPanel>())
                {
                    // Damage info passes the original list, not a clone, with the index after the
                    // sub-id. The main panel parses the team damage from there.
                    UIManager.GetPanelScript<PlayerMainPanel>().RefreshTeamDps(args, argIndex);
                }
                break;
            case S2C_TeamOffer_Sub_Msg.S2C_TEAMOFFER_SUB_MSG_CONTINUE_NEXT:
                // The OK callback starts the activity from a fixed template id through the role's
                // activity click path. No second callback is passed.
                SystemPrompt.ShowMsgBox(String.Empty, TextManager.GetUIString("TeamOfferNext"), PromptType.Style.CANCEL_OK
                    , delegate (PromptType data)
                    {
                        var actData = TemplateManager.GetTemplateData<ActivityData>().GetTemplate(15);//强制转换为4人异界，写死的
                        ObjectManager.mRole.OnClickActivity(actData);
                    }, null);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Handles boss dodge prompts by the value in slot 0, which defaults to 0. Case 0 shows the
    /// dodge button and waits for the named NPC to be ready before playing its warning skill. Case
    /// 2 waits for an NPC and then shows its skill on the main panel. Case 3 asks whether to skip
    /// the battle guide. Case 1 and unknown values do nothing.
    /// </summary>
    private static void ShowMainPanelShanBi(int nid, VarList _args, object context)
    {
        // Cloned because the timer lambdas read from the list after this method has returned.
        VarList args = _args.Clone();
        int index = 0;
        switch (args.GetInt32(index++, 0))
        {
            case 0://开启boss闪避按钮
                // The main panel is created if missing, so that the dodge button call below has a
                // panel to act on.
                if (!UIManager.HasPanel<PlayerMainPanel>())
                {
                    UIManager.CreatePanel<PlayerMainPanel>(true);
                }
                UIManager.CallPanelFunc<PlayerMainPanel>(OnCallPlayerMainViewPanel);
                CGameObject j_npc = null;
                string j_id = args.GetString(index++, String.Empty);
                // Polls every 0.1 seconds under the "CheckNpc" key until the NPC is in
                // ObjectManager.mObjects with frameEvt and ap both set. The timer is destroyed
                // inside the callback, so polling stops after the first success.
                TimerManager.AddTimerRepeat("CheckNpc", 0.1f, (object[] args1) =>
                {
                    if (ObjectManager.mObjects.TryGetValue(j_id, out j_npc) && j_npc.frameEvt != null && j_npc.ap != null)
                    {
                        TimerManager.Destroy("CheckNpc");
                        // The skill name is read from the clone only when the NPC is found, not
                        // when the message arrives.
                        string idName = args.GetString(index++, String.Empty);
                        if (j_npc != null)
                        {
                            ((CNpcObject)j_npc).PlayBossWarningSkill(idName);
                        }
                        // Installs a one-shot cancel action on the role. It destroys the NPC's
                        // effects, makes its frame events ignored, resets ap's animator, and then
                        // clears itself from the role.
                        ObjectManager.mRole.CancelWarningSkillStopAction = () =>
                        {
                            GameFramework.Instance.Get<EffectControl>().DestroyObjectEffect(j_npc);
                            j_npc.frameEvt.bIgnoreEvent = true;
                            j_npc.ap.ResetAnimator();
                            ObjectManager.mRole.CancelWarningSkillStopAction = null;
                        };
                    }
                });
                break;
            case 1://闪避提示信息--整个提示流程
                break;
            case 2:
                CGameObject npc = null;
                string id = args.GetString(index++, String.Empty);
                // Same polling pattern as case 0 under the same key, but it waits only for
                // frameEvt. When the NPC is found, it shows the NPC's skill on the main panel, if
                // there is one.
                TimerManager.AddTimerRepeat("CheckNpc", 0.1f, (object[] args1) =>
                {
                    if (ObjectManager.mObjects.TryGetValue(id, out npc) && npc.frameEvt != null)
                    {
                        TimerManager.Destroy("CheckNpc");
                        PlayerMainPanel panel = UIManager.GetPanelScript<PlayerMainPanel>();
                        if (panel != null)
                        {
                            panel.ShowYingJiSkill(npc);
                        }
                    }
                });
                break;
            case 3:
                // On OK the role skips the battle guide. No cancel handler is given.
                SystemPrompt.ShowMsgBox(String.Empty, TextManager.GetString("ConfirmSkilBattleGuide"),
                    PromptType.Style.CANCEL_OK,
                    (PromptType arg) =>
                    {
                        ObjectManager.mRole.SkipBattleGuide();
                    });
                break;
        }
    }

    /// <summary>
    /// Callback for CallPanelFunc. It shows the dodge button only when the view is a
    /// PlayerMainPanel and returns quietly for a null or other view.
    /// </summary>
    private static void OnCallPlayerMainViewPanel(PanelLogic view, params object[] args)
    {
        if (view == null)
        {
            return;
        }
        PlayerMainPanel func = view as PlayerMainPanel;
        if (func == null)
        {
            return;
        }
        func.ShowShanbiBtn();
    }
    /// <summary>
    /// 城主禅让
    /// </summary>
    /// <param name="args"></param>
    private static void OnKingTransfer(int nid, VarList args, object context)
    {
        // Shows the camp battle transfer confirmation. The clone keeps slot 0 for the countdown.
        // The OK callback sends 1, the callback given after the null sends 0, and each goes out as
        // a transfer confirm message.
        VarList argList = args.Clone();
        // The text starts with 10 as its count. The countdown timer rewrites it each tick with the
        // count the timer reports.
        SystemPrompt.ShowMsgBox(TextManager.GetUIString("CampBattleTransferTitle"),
        string.Format(TextManager.GetUIString("CampBattleTransfer"), 10),
        PromptType.Style.CANCEL_OK,
       (PromptType data) =>
       {
           GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CONFIRM_TRANSLATE, 1);
       }, null,
        (PromptType data) =>
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CONFIRM_TRANSLATE, 0);
        });
        // Passes the clone to PanelCallBack together with the open SystemPrompt, which starts the
        // countdown.
        UIManager.CallPanelFunc<SystemPrompt>(PanelCallBack, argList);
    }

    /// <summary>
    /// Starts the countdown for the transfer prompt. Slot 0 is divided by 1000 with integer
    /// division, so 10000 gives 10 counts. Any existing countdown is destroyed first, so a new
    /// request restarts it. The prompt view is passed through to each tick. Nothing happens when
    /// args[0] is not a VarList.
    /// </summary>
    private static void PanelCallBack(PanelLogic pView, params object[] args)
    {
        VarList param = args[0] as VarList;
        if (param != null)
        {
            if (TimerManager.IsHaveTimer("CampBattleTransferKey"))
            {
                TimerManager.Destroy("CampBattleTransferKey");
            }
            TimerManager.AddTimerCount("CampBattleTransferKey", param.GetInt32(0) / 1000, CampBattleTransferKey, pView);
        }
    }


    /// <summary>
    /// Countdown tick. While count is above 0 the prompt label is refreshed with the number. At 0
    /// the timer is removed and the prompt hides itself. args[0] must be the SystemPrompt given by
    /// PanelCallBack.
    /// </summary>
    private static void CampBattleTransferKey(int count, params object[] args)
    {
        SystemPrompt panel = args[0] as SystemPrompt;
        if (count > 0)
        {
            panel.UpdateLabelContent(string.Format(TextManager.GetUIString("CampBattleTransfer"), count));
        }
        else
        {
            if (TimerManager.IsHaveTimer("CampBattleTransferKey"))
            {
                TimerManager.Destroy("CampBattleTransferKey");
            }
            panel.HideSelf();
        }
    }

    /// <summary>
    /// Removes the listeners added by RegistRoleCallBack. Delegate equality compares both target
    /// and method, so role-bound listeners are removed only while ObjectManager.mRole is still the
    /// object that was registered. Call this before the role is replaced.
    /// </summary>
    public static void UnRegistRoleCallBack()
    {
        // The mount sub-handlers are removed first, mirroring the order of registration.
        MessageHandler.UnRegisterMountSubHandler();
        Galletro.Client.Core.IGameCore gameCore = GameFramework.Instance.Get<Game>().GetCore();
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_TIME_LIMIT_SCENE, ObjectManager.mRole.OnTimeLimitSceneMSGReceive);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CMSG_ARENA, MessageHandler.OnReceiveArenaMsg);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_LOCATION, ObjectManager.mRole.OnLocationReceive);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_SWITCH_PREPARE, ShowChallengeReadyPanel);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_SWITCH_PLAYER_FACTION, SwitchGroupEffect);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_TOWER_INFO, TowerInfoCallBack);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_INVADE_INFO, BossInavedeCallBack);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_SPECIAL_EFFECT, SpecialCullingManager.AddForceVisualObj);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CHAT_SCENE, OnKingTransfer);
        // Both listeners on the invite header are removed, one after the other.
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CONFIRM_INVITE_ADD_TEAM, ShowTeamInfo);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CONFIRM_INVITE_ADD_TEAM, on_confirm_invite_team);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CLIENT_MARK_CONCISE, on_mark_concise);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_GUILD_LIST_TABLE, OnMsgGuildListTable);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CHAT_SYSTEM, OnMsgChatSystem);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CHAT_PLAYER, OnMsgChatPlayer);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CHAT_HISTORY, OnMsgChatHitroy);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_SERVER_EFFECT, on_server_effect);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_OBJECT_ATTACK, on_object_attack);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_OBJECT_BUFF, on_object_buff);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_TEAM_ACTIVITY, on_team_scene);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_TASK_NEW_AWARD, on_task_award_recive);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_TASK_NEW, on_task_recive);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CAMP_OUT_BATTEL, on_camp_outBattle);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CAMP_IN_BATTEL, on_camp_inBattle);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.MSG_OFFLINE_REWARD, on_offline_reward);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_COMPENSATE, on_offline_recoup);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_TIME_SERVICE, on_Server_Time);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_THING_RESULT, on_drop_pickup);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_COUNTRY_KILL_ANNO, on_dead_effect);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_RANK_INFO, on_rank);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_PLAYER_DIE_RESULT_NTF, on_deadprompt);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_PLAYER_KILL_RESULT, on_playerkill);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_SKILL_HIT_FAILED, on_skillHitFailed);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CAMP_INFO_TABLE, OnCampInfo);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_NATION_INFO_TABLE, OnNationInfo);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_GUILD_ACTIVITY_INFO, OnGuildActivity);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_GUILD_MANAGE, OnGuildInfo);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSH_GUILD_DINE, OnMsgGuildDine);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_SELF_ABILITY, on_check_ablity);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_GIVE_SOME_WINE, on_drinkCallBack);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_WORLD_BOSS_COMMON, on_world_boss_callback);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_BACKGOUND_WARING, OnClientBackgroud);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_BUY_REFRESH_COUNT, OnMsgBuyRefresh);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CLIENT_ACCOUNT_NOTICE, OnServerKickOut);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSH_QUERY_STARTER_GIFT_STATE, OnShowGift);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_FAST_USE_ITEM, OnFastUseItem);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_ANSWER_QUEST_REPLY, OnShowAnswerPandel);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CLIENT_START_CHALLENG_ENEMY, ObjectManager.mRole.OnReceiveEnemyChallengeMsg);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_CUSTOM_MOUNT, OnMsgMount);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_WANTED, OnMsgWanted);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CLIENT_ESCORT, ObjectManager.mRole.OnEscortServerMsgReceive);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_BORDER, ObjectManager.mRole.OnBorderMSGReceive);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_FUNCTION_DISPLAY, ObjectManager.mRole.ShowFuncActivity);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSC_MAIL, ObjectManager.mRole.OnMailMessageCallback);

        // Same scene-mode test as at registration, so the notice listener is removed only under
        // the condition in which it was added.
        if (GameSceneManager.GetSceneMode() != SceneMode.CampBattle && GameSceneManager.GetSceneMode() != SceneMode.SingleCampBattleScene)
        {
            GameFramework.Instance.Get<Game>().GetCore().RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_NOTICEINFO, ObjectManager.mRole.OnPromptCallBack);
        }

        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_SHOP_DATA, OnMsgShop);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_BUY_PROP, OnMsgShopping);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_SELECT_CAMP_INFO, OnMsgSelectCamp);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_SECRET_HANDLE, OnMsgSecretHandle);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_GUILD_CROSS_SCENE, MessageHandler.OnMsgGuildCrossDataCallBack);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_GUILD_CROSS_SCENE_DATA, MessageHandler.OnMsgGuildCrossSceneDataCallBack);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CS, MessageHandler.OnMsgGmcc);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_UPDATE_PASSIVE_SKILL, MessageHandler.OnMsgResetPassiveSkill);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CLIENT_PRISONER_INFO, ObjectManager.mRole.OnProsonerMsgReceive);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_ENCHANT_RESULT, MessageHandler.OnMsgEnchanting);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSH_MORAL_ACTIVITY, MessageHandler.OnReceiveMA);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_BOSS_CONDITION, OnBossCallBack);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_PARTNER, MessageHandler.OnPartnerMessageCallback);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_AUCTION_NOTIFY, ObjectManager.mRole.OnAuctionMsgReceive);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSH_QUERY_INFO, MessageHandler.ServerToCustomInfo);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_SPECIAL_GIFT, OnLimitGiftCallBack);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_RED_ENVELOPE, MessageHandler.OnMsgRedPacket);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CLIENT_SWORN, MessageHandler.OnReceiveSwornMsg);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_COMPOSE_REQUEST, ComposeResult);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_EXCHANG_SUCCESS, MessageHandler.OnMsgExchangeSuccess);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.MSG_SWITCH_ROLE, OnSwitchRole);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CAST_MESSAGE, MessageHandler.OnCastMessageCallback);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_ACTION_SND, MessageHandler.OnResceiveWishMsg);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CUSTOM_MSG_REQUEST_HELP, CallHelp);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_PRINCESS_BLESS, MessageHandler.OnPrincessBless);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_TO_SNATCH_TREASURE, MessageHandler.OnResceiveSnatchTreasureMsg);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_PRACTICE_SECRET, MessageHandler.OnPracticeSecret);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_BOX_OVERTURNED_BY, OnSceneBoxesReceived);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_GEM_COMPOSE_FIY, MessageHandler.OnMsgGemComposeResult);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_VIRTUAL_KEY, MessageHandler.OnSNSCallBack);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.MSG_GIFT_BAG_NOTICE, MessageHandler.OnMsgPackageCallback);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_SQUAD_INFO, MessageHandler.OnResceivePVPMsg);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_JOY_MEET, MessageHandler.OnMsgMarryCallBack);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_CHARGE_SEV_REWAEDS, MessageHandler.OnMsgSevenChargeCallBack);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_MSG_DIVINE, MessageHandler.OnMsgDivineCallBack);
        gameCore.RemoveMainCustomListener((int)CMsgHeader.CLIENT_NTF_REWARD_ID, MessageHandler.OnPrizeCallBack);
    }

    /// <summary>
    /// Handles team sub-messages on the invite header. Most sub-ids need no action here. Team info
    /// goes to MyTeamPanel, team lists and match info go to TeamPanel, a join result opens
    /// MyTeamPanel, convene prompts a member to follow, and team-full offers the team zone panel.
    /// </summary>
    private static void ShowTeamInfo(int nid, VarList args, object context)
    {
        int argIndex = 0;
        TeamPanel.SubMessageId subMsgId = (TeamPanel.SubMessageId)(args.GetInt32(argIndex++));

        switch (subMsgId)
        {
            case TeamPanel.SubMessageId.CreateTeam:
                break;
            case TeamPanel.SubMessageId.KickOffMember:
                break;
            case TeamPanel.SubMessageId.DestoryTeam:
                break;
            case TeamPanel.SubMessageId.LeaveTeam:
                break;
            case TeamPanel.SubMessageId.ChangeLeader:
                break;
            case TeamPanel.SubMessageId.NearbyTeam:
                break;
            case TeamPanel.SubMessageId.RefreshTeamMemberPos:
                break;
            case TeamPanel.SubMessageId.RemoveApplyList:
                break;
            case TeamPanel.SubMessageId.RequestApplyList:
                break;
            case TeamPanel.SubMessageId.SetTeamIsOpen:
                break;
            case TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_REFRESH:
                break;
            case TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_SET_AUTO_JOIN:
                break;
            case TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_GET_TEAM_INFO:
                if (UIManager.HasPanel<MyTeamPanel>())
                {
                    // The panel gets nid, the original list and the context unchanged, with the
                    // sub-id still in slot 0.
                    UIManager.GetPanelScript<MyTeamPanel>().ShowTeamInfo(nid, args, context);
                }
                break;
            case TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_SET_TEAM_OBJECT_ID:
                break;
            case TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_SET_TEAM_LIMIT_LEVEL:
                break;
            case TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_ENTRY_SECRET_SCENE:
                break;
            case TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_AUTO_MATCH:
                break;
            case TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_GET_TEAM_LIST:
            // List and match info share one branch and are forwarded only while TeamPanel is open.
            case TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_MATCH_TEAM_INFO:
                if (UIManager.HasPanel<TeamPanel>())
                {
                    UIManager.GetPanelScript<TeamPanel>().ShowTeamInfo(nid, args, context);
                }
                break;
            case TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_TRANSFER_CAPTAIN_SITE:
                break;
            case TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_JOIN_TEAM_RESULT:
                // After a join result MyTeamPanel is opened if missing, and any open chat panel is
                // closed.
                if (!UIManager.HasPanel<MyTeamPanel>())
                {
                    UIManager.CreatePanel<MyTeamPanel>(true);
                }
                // 打开了邀请分页，关闭
                if (UIManager.HasPanel<ChatPanel>())
                {
                    UIManager.HidePanel(UIManager.GetPanelScript<ChatPanel>());
                }
                break;
            case TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_CONVENE:
                // Finds the local player's own team record by name. The prompt appears only when
                // that record exists, its duty is not 1, and the scene type is multiplayer.
                // Choosing OK turns on follow state on the main panel.
                TeamMemeberRecordItem leader = ObjectManager.mRole.teamMemberRecordData.QueryMemByName(ObjectManager.mRole.Name);
                if (leader != null && leader.teamDuty != 1 && GameSceneManager.GetSceneType() == SceneType.Multiplayer)
                {
                    SystemPrompt.ShowMsgBox(TextManager.GetUIString("LeaderSummon"), TextManager.GetUIString("LeaderSummonDes"),
                        PromptType.Style.CANCEL_OK, (data) =>
                        {
                            if (ObjectManager.mRole.mPlayerMainPanel != null)
                            {
                                ObjectManager.mRole.mPlayerMainPanel.SetFollowState(true);
                            }
                        });
                }
                break;
            case TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_FULL:
                // Reads the target team type id. The prompt appears only when that template exists
                // and its IsTeamZone is 1, and OK opens the secret team panel for that id.
                int targetID = args.GetInt32(argIndex++);
                TplTeamType cTemplate = TemplateManager.GetTemplateData<TeamTypeData>().GetTemplate(targetID);
                if (cTemplate!=null && cTemplate.IsTeamZone == 1)
                {
                    SystemPrompt.ShowMsgBox(String.Empty, TextManager.GetUIString("TeamZoneFullPeople"), PromptType.Style.CANCEL_OK, (arg) =>
                    {
                        UIManager.CreatePanel<TeamSecretPanel>(true, targetID);
                    });
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sub-id 1 passes the list and the next index to the role's answer handling. Sub-id 2 closes
    /// the answer panel and resumes escort, but only when that panel is open; otherwise nothing
    /// happens.
    /// </summary>
    private static void OnShowAnswerPandel(int nid, VarList args, object context)
    {
        int argIndex = 0;
        int subMsgId = args.GetInt32(argIndex++);
        if (subMsgId == 1)
        {
            ObjectManager.mRole.OnAnswer(args, argIndex);
        }
        else if (subMsgId == 2)
        {
            if (UIManager.HasPanel<AnswerPanel>())
            {
                UIManager.HidePanel(UIManager.GetPanelScript<AnswerPanel>());
                ObjectManager.mRole.continue_to_escort();
            }
        }
    }

    /// <summary>
    /// Case 1 builds an award string from the item entries and shows it in the task award panel.
    /// Case 2 opens the fast-use panel. Other values do nothing.
    /// </summary>
    private static void OnFastUseItem(int nid, VarList args, object context)
    {
        int argIndex = 0;
        switch (args.GetInt32(argIndex++))
        {
            case 1:
                string awardStr = string.Empty;
                // Each item takes three slots: id string, a skipped slot, and count. Two items A×3
                // and B×1 build "A:3,B:1". A count of 0 leaves the string empty.
                int itemCount = args.GetInt32(argIndex++);
                for (int i = 0; i < itemCount; i++)
                {
                    string id = args.GetString(argIndex++);
                    // The slot between id and count is skipped without being read.
                    argIndex += 1;
                    int count = args.GetInt32(argIndex++);
                    if (i == 0)
                    {
                        awardStr = string.Format("{0}:{1}", id, count);
                    }
                    else
                    {
                        awardStr = string.Format("{0},{1}:{2}", awardStr, id, count);
                    }
                }
                var itemList = AwardManager.ConvertToList(awardStr, true);
                // An open award panel is refreshed with the same three values a new panel would
                // get; otherwise a new panel is created.
                if (UIManager.HasPanel<TaskAwardPanel>())
                {
                    object[] param = new object[3] { itemList, TaskAwardPanel.AwardType.getAward, true };
                    UIManager.GetPanelScript<TaskAwardPanel>().RefreshAwardItems(param);
                }
                else
                {
                    UIManager.CreatePanel<TaskAwardPanel>(true, itemList, TaskAwardPanel.AwardType.getAward, true);
                }
                break;
            case 2:
                UIManager.CreatePanel<FastUsePanel>();
                break;
        }
    }

    private static void OnMsgBuyRefresh(int nid, VarList args, object text)
    {
        // Forwards to MessageHandler without the context object.
        MessageHandler.OnMsgBuyRefreshCountCallBack(nid, args);
    }
    private static void on_world_boss_callback(int nid, VarList args, object text)
    {
        WorldBossManager.RespondWorldBossListen(nid, args, text);
    }

    private static void OnBossCallBack(int nid, VarList args, object text)
    {
        WorldBossManager.RespondBossListen(nid, args, text);
    }

    /// <summary>
    /// Sets the game state to none before showing the end tip. The reason is the string in slot 0,
    /// or empty when missing, and the title comes from a UI text key.
    /// </summary>
    private static void OnServerKickOut(int nid, VarList args, object context)
    {
        Game game = GameFramework.Instance.Get<Game>();
        game.GameState = EmGameState.EM_GAME_STATE_NONE;
        string reason = args.GetString(0, String.Empty);
        game.GameEndTip((TextManager.GetString("UI30108")), reason, true);
    }

    /// <summary>
    /// Registered listener that takes no action on this message.
    /// </summary>
    private static void OnClientBackgroud(int nid, VarList args, object text)
    {
    }

    /// <summary>
    /// Registered listener that takes no action on this message.
    /// </summary>
    private static void on_drinkCallBack(int nid, VarList args, object text)
    {

    }
    /// <summary>
    /// Forwards the task message unchanged to the role's task handling.
    /// </summary>
    private static void on_task_recive(int nid, VarList args, object text)
    {
        ObjectManager.mRole.OnTaskRecive(nid, args, text);
    }
    private static void on_Server_Time(int nid, VarList args, object text)
    {
        // Both 64-bit values are passed to the local time correction first, so the callback below
        // runs against the corrected time.
        UtilTools.CorrectLocalTime(args.GetInt64(0), args.GetInt64(1));
        // The virtual key control is told about the sync only when UtilTools' SynTimer flag is
        // set.
        if (UtilTools.SynTimer)
        {
            GameFramework.Instance.Get<VirtualKeyControl>().SynTimeCallBack();
        }
    }
    /// <summary>
    /// Wrapper that forwards to MessageHandler with the same signature.
    /// </summary>
    private static void on_mark_concise(int nid, VarList args, object context)
    {
        MessageHandler.OnMsgMarkConcise(nid, args, context);
    }

    /// <summary>
    /// Camp out-of-battle and in-battle messages are forwarded to their MessageHandler methods
    /// unchanged.
    /// </summary>
    private static void on_camp_outBattle(int nid, VarList args, object text)
    {
        MessageHandler.OnMsgOutBattle(nid, args, text);
    }
    private static void on_camp_inBattle(int nid, VarList args, object text)
    {
        MessageHandler.OnMsgInBattle(nid, args, text);
    }
    /// <summary>
    /// Camp info and nation info are forwarded unchanged to MessageHandler.
    /// </summary>
    private static void OnCampInfo(int nid, VarList args, object text)
    {
        MessageHandler.OnMsgCampInfoCallBack(nid, args, text);
    }
    private static void OnNationInfo(int nid, VarList args, object text)
    {
        MessageHandler.OnMsgNationInfo(nid, args, text);
    }
    //任务
    private static void on_task_award_recive(int nid, VarList args, object text)
    {
        int argIndex = 0;
        // Only sub-id 1 is handled. It reads the award serial and a float percent, then schedules
        // DelayShowReward after DELAY_REWARD_TIME under a fixed key, passing both values.
        int subMsgId = args.GetInt32(argIndex++);
        switch (subMsgId)
        {
            case 1://奖励
                string sAwardSn = args.GetString(argIndex++);//awardsn
                float fPercent = args.GetFloat(argIndex++);//percent
                TimerManager.AddDelayTimer("DelayShowReward", DELAY_REWARD_TIME, DelayShowReward, sAwardSn, fPercent);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Delayed award display. A null or empty serial, or one with no template, ends here. The
    /// template is expanded into items with a factor of 1f, and non-capital items are added to the
    /// role's item pick panel when that panel exists and the list is not empty.
    /// </summary>
    static void DelayShowReward(object[] args)
    {
        string sAwardSn = (string)args[0];
        float fPercent = 1f;
        if (!string.IsNullOrEmpty(sAwardSn))
        {
            Award test = TemplateManager.GetTemplateData<AwardData>().GetTemplate(sAwardSn);
            if (test != null)
            {
                List<PackDataViewBaseItem> txts = AwardManager.SetPercentToList(test, fPercent);
                ItemPickPanel item = ObjectManager.mRole.mItemPickPanel;
                if (item != null
                    && txts.Count > 0)
                {
                    foreach (var i in txts)
                    {
                        // Capital items are not added to the pick panel.
                        if (i.itemInfo.itemType == ItemInfoType.Capital)
                        {
                            continue;
                        }
                        item.AddItem(i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Skill and attack messages are forwarded unchanged to MessageHandler.
    /// </summary>
    public static void on_object_attack(int nid, VarList args, object text)
    {
        MessageHandler.HandingSkillMessage(nid, args, text);
    }

    /// <summary>
    /// Buff messages are forwarded to the effect message handler.
    /// </summary>
    private static void on_object_buff(int nid, VarList args, object text)
    {
        MessageHandEffect.HandingEffectMessage(nid, args, text);
    }

    //组队玩法
    public static void on_team_scene(int nid, VarList args, object text)
    {
        int argIndex = 0;
        // Dispatches team activity sub-messages by the id in slot 0. Several ids need no client
        // action. The others show hints, results, time, ready state or damage, or open and close
        // the ready panel.
        TeamWorkMsg subMsgID = (TeamWorkMsg)args.GetInt32(argIndex++);
        switch (subMsgID)
        {
            case TeamWorkMsg.TEAM_ACTIVITY_JOIN://队員加入玩法异界試煉
                break;
            case TeamWorkMsg.TEAM_ACTIVITY_IN://玩法准入提示
                // The team type id in slot 1 selects a template, and its Name is used as a UI text
                // key for the hint prompt.
                TplTeamType tType = TemplateManager.GetTemplateData<TeamTypeData>().GetTemplate(args.GetInt32(argIndex++));
                UIManager.CreatePanel<SystemHintPrompt>(true, TextManager.GetUIString(tType.Name));
                break;
            case TeamWorkMsg.TEAM_ACTIVITY_OUT://会议超时，组队失败
                break;
            case TeamWorkMsg.TEAM_ACTIVITY_LEAVE_TEAM://离开玩法
                break;
            case TeamWorkMsg.TEAM_ACTIVITY_SHOW_RESULT://展示组队玩法 的结算信息
                // Before showing results, any open death prompt is closed.
                DeadPromptPanel deadpPanel = UIManager.GetPanelScript<DeadPromptPanel>();
                if (deadpPanel != null)
                {
                    UIManager.HidePanel(deadpPanel);
                }
                VarList clone = new VarList();
                // The result panel gets a separate copy of the whole list, sub-id included.
                clone.Copy(args);
                UIManager.CreatePanel<TeamZoneOverPanel>(true, clone);
                break;
            case TeamWorkMsg.TEAM_ACTIVITY_CHECK_TIME://刷新时间
                PlayerMainPanel pmpanel = UIManager.GetPanelScript<PlayerMainPanel>();
                if (pmpanel != null)
                {
                    // The time value is read only while the main panel exists.
                    pmpanel.CheckTeamZoneTime(args.GetInt32(argIndex++));
                }
                break;
            case TeamWorkMsg.TEAM_ACTIVITY_INVITE_QUEST://邀请队员参加组队玩法
                TplTeamType inviteTeamType = TemplateManager.GetTemplateData<TeamTypeData>().GetTemplate(args.GetInt32(argIndex++));
                UIManager.CreatePanel<SystemHintPrompt>(true, TextManager.GetUIString(inviteTeamType.Name));
                break;
            case TeamWorkMsg.TEAM_ACTIVITY_BOSS_COMMING://boss出现
                break;
            case TeamWorkMsg.TEAM_ACTIVITY_QUERY_TIMES://查询玩法 剩余次数
                break;
            case TeamWorkMsg.TEAM_ACTIVITY_IS_READY://总接受邀请情况
                string name = args.GetWideStr(argIndex++);//玩家名（优先队长）
                int result = args.GetInt32(argIndex++);//0:拒绝 1:准备 2:离开
                if (UIManager.HasPanel<ChallengReadyPanel>())
                {
                    // Ready state is applied only while the ready panel is open.
                    UIManager.GetPanelScript<ChallengReadyPanel>().RefreshReadyState(name, result);
                }
                break;
            case TeamWorkMsg.TEAM_ACTIVITY_COUNT_DOWN://开始倒计时
                break;
            case TeamWorkMsg.TEAM_ACTIVITY_TEAM_DAMAGE://玩法内队伍的整体伤害数据
                if (UIManager.HasPanel<PlayerMainPanel>())
                {
                    // The original list and the index after the sub-id go to the main panel's team
                    // damage parser.
                    UIManager.GetPanelScript<PlayerMainPanel>().RefreshTeamDps(args, argIndex);
                }
                break;
            case TeamWorkMsg.TEAM_ACTIVITY_CUSTOM_READY:
                // Type 1 opens the ready panel with the received team id, but only when the role
                // is in a team. Any other type shows the refusal text and closes the ready panel.
                int type = args.GetInt32(argIndex++);
                int teamID = args.GetInt32(argIndex++);
                if (type == 1)
                {
                    if (ObjectManager.mRole.teamID != 0)
                    {
                        UIManager.CreatePanel<ChallengReadyPanel>(true, teamID);
                    }
                }
                else
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("TeamRefuseScene"));
                    if (UIManager.HasPanel<ChallengReadyPanel>())
                    {
                        UIManager.HidePanel(UIManager.GetPanelScript<ChallengReadyPanel>());
                    }
                }
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Opens the team request panel for the add-team request sub-id, which carries a player id and
    /// a wide-string name. All other sub-ids are left to ShowTeamInfo.
    /// </summary>
    public static void on_confirm_invite_team(int nid, VarList args, object text)
    {
        int argIndex = 0;
        TeamPanel.SubMessageId subMsgId = (TeamPanel.SubMessageId)(args.GetInt32(argIndex++));
        switch (subMsgId)
        {
            case TeamPanel.SubMessageId.CLIENT_CUSTOMMSG_TEAM_REQ_ADD_TEAM:
                int playerId = args.GetInt32(argIndex++);
                string name = args.GetWideStr(argIndex++);
                UIManager.CreatePanel<TeamRequestPanel>(true, playerId, name);
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Prompt callback expecting okParam to be a string array of player id then name. When the id
    /// parses, it sends the request answer with id, name and 1. If parsing fails, nothing is sent.
    /// </summary>
    private static void ConfirmAddTeam(PromptType data)
    {
        const int nPlayerIdIndex = 0;
        const int nPlayerNameIndex = 1;
        int parseInt = 0;
        string[] param = data.okParam as string[];
        if (Int32.TryParse(param[nPlayerIdIndex], out parseInt))
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST_ANSWER, parseInt, WideStr.Make(param[nPlayerNameIndex]), 1);
        }
    }

    /// <summary>
    /// Same as ConfirmAddTeam, also reading the okParam pair, but sends 0 as the last value.
    /// </summary>
    private static void CancelAddTeam(PromptType data)
    {
        const int nPlayerIdIndex = 0;
        const int nPlayerNameIndex = 1;
        int parseInt = 0;
        string[] param = data.okParam as string[];
        if (Int32.TryParse(param[nPlayerIdIndex], out parseInt))
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST_ANSWER, parseInt, WideStr.Make(param[nPlayerNameIndex]), 0);
        }
    }

    private static void on_rank(int nid, VarList args, object text)
    {
        // Passes the whole list to the rank manager.
        RankManager.on_rank(args);
    }

    /// <summary>
    /// Builds the offline hang-up summary from three sections: exp and money, then the reward
    /// items, then the units killed with their drops, then the kill units without items. The result
    /// opens the offline panel. An item entry is an id string followed by one int, which is the
    /// color for equipment and the count for other items.
    /// </summary>
    public static void on_offline_reward(int nid, VarList args, object text)
    {
        int argIndex = 0;
        OfflineHangUpPanel.OfflineInfo offInfo = new OfflineHangUpPanel.OfflineInfo();
        offInfo.reward.exp = args.GetInt32(argIndex++);
        offInfo.reward.money = args.GetInt32(argIndex++);

        //rewardItems
        int count = args.GetInt32(argIndex++);
        // Reward items: for a count of 2, the slots after the count are id, value, id, value.
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                OfflineHangUpPanel.offItemInfo info = new OfflineHangUpPanel.offItemInfo();
                info.id = args.GetString(argIndex++);
                ItemInfo tInfo = UtilsProp.GetItemInfo(info.id);
                if (tInfo == null)
                {
                    // An unknown item id still skips its int slot, so the following entries stay
                    // aligned. The item is logged and left out.
                    argIndex += 1;
                    LogSystem.LogError("Item ID:" + info.id + " is Null!!!");
                }
                else
                {
                    info.bEquip = tInfo.IsEquip;
                    if (info.bEquip)
                    {
                        info.color = args.GetInt32(argIndex++);
                    }
                    else
                    {
                        info.count = args.GetInt32(argIndex++);
                        // For non-equipment the color comes from the item's template instead of
                        // the message.
                        info.color = tInfo.iColorLevel;
                    }
                    offInfo.reward.rewardItems.Add(info);
                }
            }
            // Sorted with offItemInfo's own ordering once all items have been read.
            offInfo.reward.rewardItems.Sort();
        }

        // Next section: each unit has a wide name, a kill count, an item count and that many item
        // entries, encoded as above.
        count = args.GetInt32(argIndex++);
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                OfflineHangUpPanel.FightUnit unit = new OfflineHangUpPanel.FightUnit();
                unit.name = args.GetWideStr(argIndex++);
                unit.count = args.GetInt32(argIndex++);

                int itemCount = args.GetInt32(argIndex++);
                if (itemCount > 0)
                {
                    for (int j = 0; j < itemCount; j++)
                    {
                        OfflineHangUpPanel.offItemInfo info = new OfflineHangUpPanel.offItemInfo();
                        info.id = args.GetString(argIndex++);
                        ItemInfo tInfo = UtilsProp.GetItemInfo(info.id);
                        if (tInfo == null)
                        {
                            argIndex += 1;
                            LogSystem.LogError("Item ID:" + info.id + " is Null!!!");
                        }
                        else
                        {
                            info.bEquip = tInfo.IsEquip;
                            if (info.bEquip)
                            {
                                info.color = args.GetInt32(argIndex++);
                            }
                            else
                            {
                                info.count = args.GetInt32(argIndex++);
                                info.color = tInfo.iColorLevel;
                            }
                            unit.items.Add(info);
                        }
                    }
                    unit.items.Sort();
                }
                offInfo.killedInfos.Add(unit);
            }
        }

        // Last section: each unit has only a wide name and a count.
        count = args.GetInt32(argIndex++);
        if (count > 0)
        {
            for (int i = 0; i < count; i++)
            {
                OfflineHangUpPanel.FightUnit unit = new OfflineHangUpPanel.FightUnit();
                unit.name = args.GetWideStr(argIndex++);
                unit.count = args.GetInt32(argIndex++);
                offInfo.killInfos.Add(unit);
            }
        }
        UIManager.CreatePanel<OfflineHangUpPanel>(true, offInfo);
    }

    /// <summary>
    /// Handles compensation sub-messages. Tip requests details and shows the return button. Detail
    /// opens the return panel with the full clone. Result updates the pooled return items and then
    /// shows a tip text chosen from the result code.
    /// </summary>
    public static void on_offline_recoup(int nid, VarList args, object text)
    {
        VarList argList = args.Clone();
        int argIndex = 0;
        COMPENSATE_SERVER_CUSTOMMSG msgIndex = (COMPENSATE_SERVER_CUSTOMMSG)(argList.GetInt32(argIndex++));
        if (msgIndex == COMPENSATE_SERVER_CUSTOMMSG.COMPENSATE_SC_Tip)
        {
            // Details are requested only when the return panel is not already open and the scene
            // is not one of the camp battle modes. The button is switched on either way while the
            // main panel exists.
            if (!UIManager.HasPanel<ActivityReturnPanel>() && GameSceneManager.GetSceneMode() != SceneMode.CampBattle && GameSceneManager.GetSceneMode() != SceneMode.SingleCampBattleScene)
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_COMPENSATE_DETAIL);
            }
            if (UIManager.HasPanel<PlayerMainPanel>())
            {
                UIManager.CallPanelFunc<PlayerMainPanel>((PanelLogic panel, object[] tempArg) =>
                {
                    (panel as PlayerMainPanel).SetReturnBtnState(true);
                });
            }
        }
        if (msgIndex == COMPENSATE_SERVER_CUSTOMMSG.COMPENSATE_SC_Detail)
        {
            UIManager.CreatePanel<ActivityReturnPanel>(true, argList);
        }
        if (msgIndex == COMPENSATE_SERVER_CUSTOMMSG.COMPENSATE_SC_Result)
        {
            // The result code follows the sub-id. An unrecognized code leaves the tip text empty.
            CompensateGetResult BuyResult = (CompensateGetResult)argList.GetInt32(argIndex++);
            string BuyResultTint = string.Empty;//购买全部
            switch (BuyResult)
            {
                case CompensateGetResult.CompensateGetResult_Succ:
                    // One-key claim: every pooled item is returned to the pool, the panel moves
                    // its items to the pick panel before the list is cleared, then the panel is
                    // closed and the return button turned off.
                    if (ActivityReturnPanel.isOneKeyReturn)
                    {
                        for (int i = 0; i < ActivityReturnPanel.returnItemList.Count; i++)
                        {
                            UIManager.RecycleCommonUI<ActivityReturnItem>(PoolManagerUtils.PoolKey.Prefab_ActivityReturnItem, ActivityReturnPanel.returnItemList[i].gameObject);
                        }
                        if (UIManager.HasPanel<ActivityReturnPanel>())
                        {
                            UIManager.GetPanelScript<ActivityReturnPanel>().AddToItemPick();
                        }
                        ActivityReturnPanel.returnItemList.Clear();
                        if (UIManager.HasPanel<ActivityReturnPanel>())
                        {
                            UIManager.HidePanel(UIManager.GetPanelScript<ActivityReturnPanel>());
                        }
                        if (UIManager.HasPanel<PlayerMainPanel>())
                        {
                            UIManager.CallPanelFunc<PlayerMainPanel>((PanelLogic panel, object[] param) =>
                            {
                                PlayerMainPanel tPanel = panel as PlayerMainPanel;
                                tPanel.SetReturnBtnState(false);
                            });
                        }
                    }
                    else
                    {
                        // Single claim: only the selected item is recycled and removed. When that
                        // leaves the list empty, the panel closes and the button turns off.
                        if (ActivityReturnPanel.curSelectItem != null)
                        {
                            UIManager.RecycleCommonUI<ActivityReturnItem>(PoolManagerUtils.PoolKey.Prefab_ActivityReturnItem, ActivityReturnPanel.curSelectItem.gameObject);
                            ActivityReturnPanel.returnItemList.Remove(ActivityReturnPanel.curSelectItem);
                            if (ActivityReturnPanel.returnItemList.Count <= 0)
                            {
                                if (UIManager.HasPanel<ActivityReturnPanel>())
                                {
                                    UIManager.HidePanel(UIManager.GetPanelScript<ActivityReturnPanel>());
                                }

                                if (UIManager.HasPanel<PlayerMainPanel>())
                                {
                                    UIManager.CallPanelFunc<PlayerMainPanel>((PanelLogic panel, object[] param) =>
                                    {
                                        PlayerMainPanel tPanel = panel as PlayerMainPanel;
                                        tPanel.SetReturnBtnState(false);
                                    });
                                }
                            }
                        }
                    }
                    BuyResultTint = TextManager.GetUIString("Success_Award");
                    break;
                case CompensateGetResult.CompensateGetResult_NoThreeStar:
                    BuyResultTint = TextManager.GetUIString("UI280021");
                    break;
                case CompensateGetResult.CompensateGetResult_NoneReward:
                    BuyResultTint = TextManager.GetUIString("UI280022");
                    break;
                case CompensateGetResult.CompensateGetResult_CapitalLack:
                    BuyResultTint = TextManager.GetUIString("UI280023");
                    break;
                case CompensateGetResult.CompensateGetResult_BagSpace:
                    BuyResultTint = TextManager.GetUIString("Bag_Full");
                    break;
                case CompensateGetResult.CompensateGetResult_UnKnown:
                    BuyResultTint = TextManager.GetUIString("UI280025");
                    break;
            }
            // Every result path, including unknown codes with empty text, ends with BuyResultTip.
            BuyResultTip(BuyResultTint);
            return;
        }
    }
    /// <summary>
    /// Chooses how to show the tip by comparing the text with the localized text of the
    /// lack-of-capital key. On a match it shows a CANCEL_OK prompt on layer 3, closing any open
    /// SystemPrompt first. Otherwise the text goes to SystemText as an OK-style entry.
    /// </summary>
    private static void BuyResultTip(string temp)
    {
        if (temp == TextManager.GetUIString("UI280023"))
        {
            string ttac = string.Empty;
            ttac = TextManager.GetUIString("UIpay000022");
            // The prompt data object comes from the object pool, not from new.
            PromptType type = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);
            type.layer = 3;
            type.title = TextManager.GetUIString("UI50022");
            type.content = ttac;
            type.style = PromptType.Style.CANCEL_OK;
            type.callback_ok = ConfirmQuit;
            if (UIManager.HasPanel<SystemPrompt>())
            {
                UIManager.HidePanel(UIManager.GetPanelScript<SystemPrompt>());
            }
            UIManager.CreatePanel<SystemPrompt>(true, type);
            return;
        }

        PromptType prompt = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);

        prompt.top = false;
        prompt.content = temp;
        prompt.style = PromptType.Style.OK;

        // SystemText is created if missing, so that CallPanelFunc has a target.
        if (!UIManager.HasPanel<SystemText>())
        {
            UIManager.CreatePanel<SystemText>();
        }

        UIManager.CallPanelFunc<SystemText>(OnShowBuyResultTipSystemPrompt, prompt);
    }

    /// <summary>
    /// Callback that adds the pooled prompt to SystemText. It returns quietly on a null view, empty
    /// args, a view of another type, or a first argument that is not a PromptType.
    /// </summary>
    private static void OnShowBuyResultTipSystemPrompt(PanelLogic view, params object[] args)
    {
        if (view == null)
        {
            return;
        }

        if (args == null || args.Length < 1)
        {
            return;
        }

        SystemText func = view as SystemText;
        PromptType type = args[0] as PromptType;

        if (func == null || type == null)
        {
            return;
        }
        func.AddSystemText(type);
    }

    private static void ConfirmQuit(PromptType data)
    {
    }

    //进入支线副本id = 6
    static void ConfirmEnter(PromptType data)
    {
        // Sends the item-scene request with flag 0 and the instance id taken from okParam. A null
        // or non-string okParam sends nothing.
        string instanceId = data.okParam as string;
        if (instanceId == null)
            return;
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ITEM_SCENE, (int)ITEM_SCENE_TYPE.FESTIVAL_VERTICAL, 0, WideStr.Make(instanceId));
    }
    //取消进入支线副本id = 6
    static void RefuseEnter(PromptType data)
    {
        // Same request as ConfirmEnter with flag 1, reading the id from cancelParam.
        string instanceId = data.cancelParam as string;
        if (instanceId == null)
            return;
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_ITEM_SCENE, (int)ITEM_SCENE_TYPE.FESTIVAL_VERTICAL, 1, WideStr.Make(instanceId));
    }

    public static void OnShowGift(int nid, VarList args, object text)
    {
        // Acts only on a list of exactly six values. The gift function is set to 0 when slot 0 is
        // 1, and to -1 for any other value.
        if (args.GetCount() == 6)
        {
            if (args.GetInt32(0, 0) == 1)
            {
                FastFunctionManager.SetFunctionOpenOrClose(FastFunctionManager.FunctionType.GIFT, 0);
            }
            else
            {
                FastFunctionManager.SetFunctionOpenOrClose(FastFunctionManager.FunctionType.GIFT, -1);
            }
        }
    }

    public static void on_check_ablity(int nid, VarList args, object text)
    {

    }

    static void on_drop_pickup(int nid, VarList args, object text)
    {
        // Passes the whole list to the item pickup display.
        ItemPickUp.AddItemInfo(args);
    }

    static void on_dead_effect(int nid, VarList args, object text)
    {
        //暂不使用
    }

    /// <summary>
    /// Reads the death summary. Type 2 carries a killer wide name and killer type; other types
    /// carry a skill id and use -1 as killer type. Killer HP and relive count follow in both cases.
    /// </summary>
    static void on_deadprompt(int nid, VarList args, object text)
    {
        int argIndex = 0;
        string name = args.GetString(argIndex++);
        Int64 hp = args.GetInt64(argIndex++);
        int type = args.GetInt32(argIndex++);

        string skillId, killerName;
        int killerType;

        if (type == 2)
        {
            killerName = args.GetWideStr(argIndex++);
            killerType = args.GetInt32(argIndex++);
            skillId = String.Empty;
        }
        else
        {
            skillId = args.GetString(argIndex++);
            killerType = -1;
            killerName = String.Empty;
        }

        Int64 killerHp = args.GetInt64(argIndex++);
        int reliveCount = args.GetInt32(argIndex++);
        // The fourth entry is the killer name for type 2 and the skill id otherwise, so the panel
        // reads it according to the type in the third entry.
        object[] param = new object[]
        {
            name,hp,type,type == 2 ? killerName : skillId,killerHp,killerType,reliveCount
        };

        // Panels above the normal layer are hidden before the death prompt opens.
        UIManager.HideAllPanelAboveNormal();

        UIManager.CreatePanel<DeadPromptPanel>(true, param);
    }

    static void on_server_effect(int nid, VarList args, object text)
    {
        int argIndex = 0;
        // If the target object is not found locally, the effect name is never read and nothing
        // plays.
        Galletro.Client.Core.Util.ObjectID id = args.GetObject(argIndex++);

        CGameObject obj = ObjectManager.FindObject(id.ToString());
        if (obj != null)
        {
            string effectName = args.GetString(argIndex++);
            if (effectName.Equals("Self_Explosion"))//玉碎
            {
            }
            else if (effectName.Equals("Drink_wine"))//升级喝酒
            {
                // Each recognized effect name maps to a fixed effect id played on the object.
                // Unrecognized names do nothing.
                GameFramework.Instance.Get<PlayEffectContorl>().PlayEffect("1001", obj);
            }
            else if (effectName.Equals("Level_Up"))
            {
                GameFramework.Instance.Get<EffectControl>().PlayEffect("EModel_Levelup", obj);
            }
            else if (effectName.Equals("Glory_Level_Up"))//荣耀升级
            {
                GameFramework.Instance.Get<PlayEffectContorl>().PlayEffect("90001", obj);
                if (obj is CRoleObject)
                {
                    // For role objects, two glory package keys follow: current then previous. The
                    // stat gain is the difference, so HP 500 now and 300 before gives 200. Without
                    // previous data the full current values are used, and without current data the
                    // method returns.
                    string cur = args.GetString(argIndex++);
                    string last = args.GetString(argIndex++);
                    if (!string.IsNullOrEmpty(cur))
                    {
                        GloryLevelPropTpl curData = TemplateManager.GetTemplateData<GloryLevelPropData>().GetGloryPackage(cur);
                        GloryLevelPropTpl lastData = TemplateManager.GetTemplateData<GloryLevelPropData>().GetGloryPackage(last);
                        int hp = 0;
                        int att = 0;
                        int def = 0;
                        if (curData == null)
                            return;
                        if (lastData == null)
                        {
                            hp = curData.HPAdd;
                            att = curData.AttackAdd;
                            def = curData.DefendAdd;
                        }
                        else
                        {
                            hp = curData.HPAdd - lastData.HPAdd;
                            att = curData.AttackAdd - lastData.AttackAdd;
                            def = curData.DefendAdd - lastData.DefendAdd;
                        }

                        if (!UIManager.HasPanel<SystemText>())
                        {
                            UIManager.CreatePanel<SystemText>();
                        }
                        // The three gains are passed to the SystemText callback, and SystemText is
                        // created first if missing.
                        UIManager.CallPanelFunc<SystemText>(On_server_effect_SystemText, hp, att, def);
                    }
                }
            }
            else if (effectName.Equals("Destory_Turret"))//领地战破坏炮塔
            {
                GameFramework.Instance.Get<PlayEffectContorl>().PlayEffect("GVG_TowerBroken", obj);
            }
            else if (effectName.Equals("Destory_Base"))//领地战破坏大门
            {
                GameFramework.Instance.Get<PlayEffectContorl>().PlayEffect("GVG_HomeBroken", obj);
            }
            else if (effectName.Equals("yanhua"))//烟花
            {
                GameFramework.Instance.Get<EffectControl>().PlayEffect("EModel_Fireworks", obj);
            }
        }

    }

    /// <summary>
    /// CallPanelFunc target for the glory gain. It returns on a null view.
    /// </summary>
    private static void On_server_effect_SystemText(PanelLogic view, params object[] args)
    {
        if (view == null)
        {
            return;
        }
    }

    static void on_playerkill(int nid, VarList args, object text)
    {
        int argIndex = 0;
        // Slot 0 must repeat this message's own header id; otherwise the message is dropped.
        if (args.GetInt32(argIndex++) != (int)CMsgHeader.CLIENT_MSG_PLAYER_KILL_RESULT) return;

        Vector3 pos = Vector3.zero;
        pos.x = args.GetFloat(argIndex++);
        pos.y = args.GetFloat(argIndex++);
        pos.z = args.GetFloat(argIndex++);
        argIndex += 3;
        // Adds a minimap mark at the three floats read, with the fixed lifetime and sprite name.
        MinimapController.AddTimeDelayMark(new LifeTimeMapMark { lifeTime = DeathMarkLifeTime, position = pos, spriteName = DeathMarkSpriteName });
    }

    /// <summary>
    /// Logs a diagnostic line for each local target of a failed skill hit, comparing client and
    /// server positions with 2D distances. Nothing changes in game state, and it returns when there
    /// is no role.
    /// </summary>
    static void on_skillHitFailed(int nid, VarList args, object text)
    {
        if (ObjectManager.mRole == null)
            return;
        int index = 0;
        string srcName = args.GetWideStr(index++);
        string skillId = args.GetWideStr(index++);
        int srcState = args.GetInt32(index++);
        float srcX = args.GetFloat(index++);
        float srcZ = args.GetFloat(index++);
        // Each target entry is an object id, a type int and the server x and z. A target found
        // with no local object is skipped after its fields are read.
        int targetCount = args.GetInt32(index++);
        for (int i = 0; i < targetCount; ++i)
        {
            Galletro.Client.Core.Util.ObjectID id = args.GetObject(index++);
            if (id.IsNull()) continue;
            string tarKey = id.ToString();
            int tarType = args.GetInt32(index++);
            CGameObject taro = ObjectManager.FindObject(tarKey);
            float tarX = args.GetFloat(index++);
            float tarZ = args.GetFloat(index++);
            if (taro == null)
                continue;
            LogSystem.Log("SkillCaseError::", " Name:", srcName, " SKILLID:", skillId, " STATE:",
                srcState, " RolePos:", ObjectManager.mRole.Position, " RoleServerPos:", new Vector3(srcX, 0, srcZ), " RoleDest:", ObjectManager.mRole.mDestPos,
                " TarPos:", taro.Position, " TarDest:", taro.mDestPos, " PosDis:", MathUtils.Distance2D(ObjectManager.mRole.Position, taro.Position),
                " DestDis:", MathUtils.Distance2D(ObjectManager.mRole.mDestPos, taro.mDestPos), " TargetServerPos:", new Vector3(tarX, 0, tarZ),
                " TarServerDis:", MathUtils.Distance2D(ObjectManager.mRole.mDestPos, new Vector3(tarX, 0, tarZ)), " TarType:", tarType);
        }
    }
    #region GuildInfo
    private static void OnGuildInfo(int nid, VarList args, object text)
    {
        // The guild handlers in this region are wrappers that forward to their MessageHandler
        // callbacks.
        MessageHandler.OnMsgGuildInfoCallBack(nid, args, text);
    }

    private static void OnGuildActivity(int nid, VarList args, object text)
    {
        MessageHandler.OnMsgGuildActivityCallBack(nid, args, text);
    }
    private static void OnMsgGuildDine(int nid, VarList args, object text)
    {
        MessageHandler.OnMsgGuildDineCallBack(nid, args, text);
    }

    private static void OnMsgGuildListTable(int nid, VarList args, object context)
    {
        // The guild list is forwarded without the context object.
        MessageHandler.OnMsgGuildListCallBack(nid, args);
    }

    /// <summary>
    /// 系统消息向每个玩家客户端发送
    /// </summary>
    /// <param name="nid"></param>
    /// <param name="args"></param>
    /// <param name="context"></param>
    private static void OnMsgChatSystem(int nid, VarList args, object context)
    {
        // The system chat list is forwarded without the context object.
        MessageHandler.OnMsgChatSystemCallBack(nid, args);
    }


    /// <summary>
    /// 玩家历史聊天
    /// </summary>
    /// <param name="nid"></param>
    /// <param name="args"></param>
    /// <param name="context"></param>
    private static void OnMsgChatHitroy(int nid, VarList args, object context)
    {
        // The chat history list is forwarded without the context object.
        MessageHandler.OnMsgChatHistroyCallBack(nid, args);
    }

    /// <summary>
    /// 玩家之间的聊天
    /// </summary>
    /// <param name="nid"></param>
    /// <param name="args"></param>
    /// <param name="context"></param>
    private static void OnMsgChatPlayer(int nid, VarList args, object context)
    {
        // The player chat list is forwarded without the context object.
        MessageHandler.OnMsgChatPlayerCallBack(nid, args);
    }

    private static void OnMsgChatEquip(int nid, VarList args, object context)
    {
    }

    #endregion
#region 场景
    private static void OnMsgSecretHandle(int nid, VarList args, object context)
    {
        // Secret scene messages are forwarded unchanged to MessageHandler.
        MessageHandler.OnLogicSecretScene(nid, args, context);
    }
    #endregion
#region 阵营
    private static void OnMsgSelectCamp(int nid, VarList args, object context)
    {
        // Opens the camp choose panel and ignores the payload.
        UIManager.CreatePanel<CampChoosePanel>();
    }
#endregion
#region 坐骑
    /// <summary>
    /// 坐骑回调
    /// </summary>
    /// <param name="nid"></param>
    /// <param name="args"></param>
    /// <param name="text"></param>
    private static void OnMsgMount(int nid, VarList args, object text)
    {
    
        // Mount messages are forwarded unchanged to MessageHandler.
        MessageHandler.OnMsgMount(nid, args,text);
    }
    /// <summary>
    /// 悬赏
    /// </summary>
    /// <param name="nid"></param>
    /// <param name="args"></param>
    /// <param name="text"></param>
    public static void OnMsgWanted(int nid, VarList args, object text)
    {
        // Wanted task messages are forwarded unchanged to MessageHandler.
        MessageHandler.OnMsgWantedCallBack(nid, args, text);
    }
    #endregion
#region 商店
    //商店
    static void OnMsgShop(int nid, VarList args, object context)
    {
        // Shop data is forwarded without the context object.
        MessageHandler.OnMsgShopCallBack(nid, args);
    }

    //购买
    static void OnMsgShopping(int nid, VarList args, object context)
    {
        // Purchase results are forwarded without the context object.
        MessageHandler.OnMsgShoppingCallBack(nid, args);
    }
#endregion
    static void CallHelp(int nid, VarList args, object context)
    {
        // Help requests are ignored below role level 30 or when the role's ShowHelpTip is off. The
        // check runs before any slot is read.
        if (ObjectManager.mRole.mLevel < 30 || !ObjectManager.mRole.ShowHelpTip)
        {
            return;
        }
        int argIndex = 0;

        // The layout is name, sex, job, level, scene id, help type and a 64-bit uid.
        string name = args.GetString(argIndex++);
        int sex = args.GetInt32(argIndex++);
        int job = args.GetInt32(argIndex++);
        int level = args.GetInt32(argIndex++);
        int sceneId = args.GetInt32(argIndex++);
        int type = args.GetInt32(argIndex++);
        Int64 uid = args.GetInt64(argIndex++);

        // Requests carrying the local role's own name are ignored.
        if (!name.Equals(ObjectManager.mRole.Name))
        {
            // The helper record is stamped with realtime since startup when it is received.
            HelperData data = new HelperData()
            {
                name = name,
                sceneId = sceneId,
                type = type,
                uid = uid,
                time = Time.realtimeSinceStartup,
                level = level,
                job = job,
                sex = sex
            };

            ObjectManager.mRole.AddHelper(data);

            // For the three listed help types the helper tip button blinks. Old timers with the
            // prefix are cleared before a 60-second timer is added to turn it off, so each new
            // request restarts the 60 seconds.
            if (type == (int)HelpDefine.HelpType.PLAYING || type == (int)HelpDefine.HelpType.BOSS || type == (int)HelpDefine.HelpType.BATTLE)
            {
                //显示闪烁
                PlayerMainPanel pmp = UIManager.GetPanelScript<PlayerMainPanel>();
                if (pmp == null)
                {
                    return;
                }

                pmp.SetFastBtnState("HelperTip", true);
                TimerManager.ClearTimerWithPrefix("DelHelperTip");
                TimerManager.AddTimer("DelHelperTip", 60f, (object[] args1) =>
                {
                    pmp.SetFastBtnState("HelperTip", false);
                });
            }
        }
    }

    #region 切换角色
    private static void OnSwitchRole(int nid, VarList args, object context)
    {
        // Role-switch messages are read only when login logging is turned on.
        if (!Config.useLoginLog)
        {
            return;
        }
        //传入返回值
        int Index = 0;
        int returnMsgType = args.GetInt32(Index++, 0);
        Dictionary<string, string> extraKeyAndValues = new Dictionary<string, string>();

        switch ((EMsgSwitchRole)returnMsgType)
        {
            case EMsgSwitchRole.EMSG_SWITCH_ROLE_REPLY:
                // Reply 0 starts the exit-role success log. Any other value is recorded as the
                // switch error code and ends the exit-role log.
                int replyTypeVal = args.GetInt32(Index++, 0);
                if (replyTypeVal == 0)
                {
                    LoginLogicLog.GetInstance().StartLog(LoginLogicLog.LogType.Login_ExitRoleSuccess,null, true, false, false);
                }
                else
                {
                   
                    extraKeyAndValues.Add("SwitchRoleErrorCode", replyTypeVal.ToString());
                    LoginLogicLog.GetInstance().EndLog(LoginLogicLog.LogType.Login_ExitRole, 0, extraKeyAndValues);
                }
                break;
            case EMsgSwitchRole.EMSG_SWITCH_STATUS_1:
                // Each status message starts its own status log with the status name added as an
                // extra field.
                extraKeyAndValues.Add("SwitchRoleStatus", "EMSG_SWITCH_STATUS_1");
                LoginLogicLog.GetInstance().StartLog(LoginLogicLog.LogType.Login_ExitRoleStatus1, extraKeyAndValues, true, false, false);
                break;
            case EMsgSwitchRole.EMSG_SWITCH_STATUS_2:
                extraKeyAndValues.Add("SwitchRoleStatus", "EMSG_SWITCH_STATUS_2");
                LoginLogicLog.GetInstance().StartLog(LoginLogicLog.LogType.Login_ExitRoleStatus2, extraKeyAndValues, true, false, false);
                break;
            default:
                break;
        }
    }
#endregion
    /// <summary>
    /// 限时礼包回调
    /// </summary>
    /// <param name="args"></param>
    private static void OnLimitGiftCallBack(int nid, VarList args, object context)
    {
        LogSystem.Log("jdoe_log:OnLimitGiftCallBack");
        int Index = 0;

        // The buy response reads result, day and period, and finds the gift template by day and
        // period. A missing template ends the handler with no message. The info response stores
        // the day and passes the button state to the main panel.
        EmSCMsgLimitGift msgcode = (EmSCMsgLimitGift)args.GetInt32(Index++);
        switch (msgcode)
        {
            case EmSCMsgLimitGift.EM_SC_LIMIT_GIFT_BUY_RSP:
                {
                    EmLimitGiftResult result = (EmLimitGiftResult)args.GetInt32(Index++);
                    int giftDay = args.GetInt32(Index++);
                    int period = args.GetInt32(Index++);
                    TplLimitGift data = TemplateManager.GetTemplateData<LimitGiftData>().GetLimitData(giftDay, period);
                    if (data == null) return;
                    switch (result)
                    {
                        case EmLimitGiftResult.EM_LIMIT_GIFT_RESULT_SUCCEED:
                            // On success the gift's award items go to the role's pick panel, a
                            // success text is shown, and an open gift panel refreshes that day and
                            // period.
                            List<PackDataViewBaseItem> awardItems = AwardManager.ActivityToAward(data.GiftId);
                            for (int i = 0; i < awardItems.Count; i++)
                            {
                                ObjectManager.mRole.mItemPickPanel.AddItem(awardItems[i]);
                            }
                            SystemText.ShowNoneSystemText(TextManager.GetUIString("LimitGiftSuccess"));
                            if (UIManager.HasPanel<TimeLimitGiftPanel>())
                            {
                                UIManager.GetPanelScript<TimeLimitGiftPanel>().RefreshItemState(giftDay, period);
                            }
                            break;
                        // Each failure result shows its own tip text. An unlisted result shows
                        // nothing.
                        case EmLimitGiftResult.EM_LIMIT_GIFT_RESULT_LACK_GOLD:
                            SystemText.ShowNoneSystemText(TextManager.GetUIString("LimitGift_Tip02"));
                            break;
                        case EmLimitGiftResult.EM_LIMIT_GIFT_RESULT_PURCHASED:
                            SystemText.ShowNoneSystemText(TextManager.GetUIString("LimitGift_Tip03"));
                            break;
                        case EmLimitGiftResult.EM_LIMIT_GIFT_RESULT_CLOSED:
                            SystemText.ShowNoneSystemText(TextManager.GetUIString("LimitGift_Tip01"));
                            break;
                    }
                }
                break;
            case EmSCMsgLimitGift.EM_SC_LIMIT_GIFT_INFO_RSP:
                // The day is stored before the role check, so it updates even when there is no
                // role or main panel to update.
                day = args.GetInt32(Index++);
                int button = args.GetInt32(Index++);
                if (ObjectManager.mRole == null || ObjectManager.mRole.mPlayerMainPanel == null)
                    return;
                ObjectManager.mRole.mPlayerMainPanel.SetLimitGiftBtnState(button);
                break;
            default:
                break;
        }
    }
}
