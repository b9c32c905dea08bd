/*
 * Turns player actions in the gem, forging, fashion and guild features into custom client
 * messages. It also unpacks the server's guild, guild defence, banquet and GMCC broadcast messages
 * into state on ObjectManager.mRole, panel updates and registered callbacks. Each outgoing method
 * passes an object array to GameCommand.SendCustom whose first element is a sub-command code, so
 * several actions share one header and differ only in that code. Each incoming handler reads a
 * VarList with a running index: the first int picks the case, and the index, then 1, is handed on
 * so callbacks can parse the rest of the payload. Case codes a switch does not list are ignored.
 */
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public partial class MessageHandler
{
    #region 宝石
    /// <summary>
    /// Sends sub-command 2 on the jewel inlay header, the header OnLogicGemMount uses with code 1.
    /// Nothing is sent for a null item or when the role's copper is below iExtirpateCost. For
    /// example, with 500 copper and a cost of 800 the method returns silently and shows the player
    /// nothing.
    /// </summary>
    public static void OnLogicExtireGem(JewelItemInfo jiInfo, int selectIndex, int gemIndex)
    {
        if (jiInfo == null)
        {
            return;
        }

        if (ObjectManager.mRole.moneyData.MCopper < jiInfo.iExtirpateCost)
        {
            return;
        }

        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_JEWELINLAY,
        new object[]{
                2,
                selectIndex,
                gemIndex
        });
    }

    /// <summary>
    /// Sends the container request with the item's pack index and the target equip slot. If the
    /// item's strID appears in the FirstEquipID config value, a one-shot mesh-combine callback is
    /// installed before the send. Contains is a substring test on that whole config string, so an
    /// ID that is part of a longer listed ID also matches.
    /// </summary>
    public static void OnLogicDressEquip(PackDataViewBaseItem item, int equipIndex)
    {
        if (GameConfigManager.GetStrVal("FirstEquipID").Contains(item.itemInfo.strID))
        {
            ObjectManager.mRole.meshCombineCallBack = () =>
            {
                // The callback clears itself first, so later mesh combines do not replay the
                // cutscene; this happens even when the checks below skip the CG.
                ObjectManager.mRole.meshCombineCallBack = null;
                // The job-specific equip CG is skipped while a task dialogue panel is open or auto
                // pathing is moving the role. Because the callback is already cleared, a skipped
                // CG is not retried.
                if (UIManager.HasPanel<TaskDialoguePanel>() || FindRoadTool.isAutoMoving)
                    return;
                Instance.Get<SequenceControl>().StarCG(SequenceControl.CGMode.LocalCG, GameConfigManager.GetEquipCG(ObjectManager.mRole.job));
            };
        } 
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CONTAINER,new object[]{5, 17, item.index, 1, equipIndex});
    }

    // itemIndex 宝石序列号
    // equipIndex 装备序列号
    // emptypos 镶嵌空位
    public static void OnLogicGemMount(int itemIndex, int equipIndex, int emptypos)
    {
        // Sub-command 1 of the jewel inlay header, followed by gem index, equipment index and
        // empty slot, in that order. Unlike extirpation, nothing is checked on the client before
        // sending.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_JEWELINLAY,
        new object[]{
            1,
            itemIndex,
            equipIndex,
            emptypos
        });
    }
    #endregion

    #region 炼造
    // 发送打造请求
    public static void OnLogicCast(string drawingId)
    {
        // Forging request: sub-command 1 with the drawing ID. The result of SendCustom is not
        // passed back to the caller.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_EQUIP_FORGING,
        new object[]{
                1,
                drawingId
        });
    }
    #endregion

    #region 时装
    // 解锁
    public static bool OnLogicUnLockFashion(string id)
    {
        // The four fashion actions share one header and differ only in the leading code: 1 unlock,
        // 2 wear, 3 take off, 4 star upgrade, each followed by the fashion ID. Each returns
        // SendCustom's bool result to its caller.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FASHION,
        new object[]{
               1,
               id
        });
    }

    // 穿戴
    public static bool OnLogicEquipFashion(string id)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FASHION,
        new object[]{
               2,
               id
        });
    }

    // 卸下
    public static bool OnLogicUnloadFashion(string id)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FASHION,
        new object[]{
               3,
               id
        });
    }

    // 时装升级
    public static bool OnLogicFashionUpgradeStar(string id)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_FASHION,
        new object[]{
               4,
               id
        });
    }
    #endregion

    #region GMCC
    /// <summary>
    /// GMCC broadcasts come in two types. Type 0 holds a count followed by that many six-field
    /// entries: an int64 id, wide-string content, then time quantum, interval, send count and show
    /// times, read in that order. Type 1 holds one int64 id to delete. Other types are ignored.
    /// </summary>
    public static void OnMsgGmcc(int nid, VarList args, object context)
    {
        // Nothing is parsed before the role exists, so messages that arrive earlier are dropped.
        if (ObjectManager.mRole == null)
        {
            return;
        }
        int index = 0;
        int type = args.GetInt32(index++);
        switch (type)
        {
            case 0:
                int count = args.GetInt32(index++);
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        long id = args.GetInt64(index++);
                        string strContent = args.GetWideStr(index++);
                        int iTimeQuantum = args.GetInt32(index++);
                        int iInterval = args.GetInt32(index++);
                        int iSendNum = args.GetInt32(index++);
                        int iShowTimes = args.GetInt32(index++);
                        // An empty content string returns from the whole handler, not just from
                        // this entry. With a count of 3 and an empty second entry, only the first
                        // entry is added and the third is never read.
                        if (string.IsNullOrEmpty(strContent))
                        {
                            return;
                        }

                        ChatModule.AddGMCCInfos(new GMCCInfo(id, strContent, iTimeQuantum, iInterval, iSendNum, iShowTimes));
                    }
                }
                break;
            case 1:
                // Deletion needs only the id; ChatModule is called whatever the id's value.
                long delid = args.GetInt64(index++);
                ChatModule.DelGMCCInfo(delid);
                break;
        }
    }
    #endregion

    #region 行会

    /// <summary>
    /// Guild message dispatcher. After the type is read the index is 1, and most cases pass args
    /// with that index to a role callback that parses the payload itself; if that callback is null,
    /// the message is dropped. A few cases parse here instead and push the result to
    /// GuildInfoPanel, which is updated only if that panel currently exists.
    /// </summary>
    public static void OnMsgGuildInfoCallBack(int nid, VarList args, object context)
    {
        int index = 0;
        MessageDefine.SCGuildMsg type = (MessageDefine.SCGuildMsg)args.GetInt32(index++);
        switch (type)
        {
            case MessageDefine.SCGuildMsg.SC_GUILD_CREATE_RESULT:
                if (ObjectManager.mRole.createGuildCallBack != null)
                {
                    ObjectManager.mRole.createGuildCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_SEARCH_RESULT:
                if (ObjectManager.mRole.searchGuildCallBack != null)
                {
                    ObjectManager.mRole.searchGuildCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_APPLY_RESULT:
                if (ObjectManager.mRole.applyJoinGuildCallBack != null)
                {
                    ObjectManager.mRole.applyJoinGuildCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_CANCEL_APPLY:
                if (ObjectManager.mRole.applyQuitGuildCallBack != null)
                {
                    ObjectManager.mRole.applyQuitGuildCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_GUILD_INFO:
                // Guild info and impeach state are applied straight to the role and need no
                // registered listener.
                ObjectManager.mRole.SetGuildInfo(args, index);
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_MEMBER_LIST:
                if (ObjectManager.mRole.guildMemberInfoCallBack != null)
                {
                    ObjectManager.mRole.guildMemberInfoCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_APPLY_LIST:
                if (ObjectManager.mRole.guildApplyerListCallBack != null)
                {
                    ObjectManager.mRole.guildApplyerListCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_ACCEPT_RESULT:
                if (ObjectManager.mRole.guildAcceptApplyerCallBack != null)
                {
                    ObjectManager.mRole.guildAcceptApplyerCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_REFUSE_RESULT:
                if (ObjectManager.mRole.guildRefuseApplyerCallBack != null)
                {
                    ObjectManager.mRole.guildRefuseApplyerCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_NOTICE_RESULT:
                if (ObjectManager.mRole.guildNoticeModifyCallBack != null)
                {
                    ObjectManager.mRole.guildNoticeModifyCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_QUIT_RESULT:
                if (ObjectManager.mRole.quitGuildSuccessCallBack != null)
                {
                    ObjectManager.mRole.quitGuildSuccessCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_FIRE_RESULT:
                if (ObjectManager.mRole.guildFireMemberCallBack != null)
                {
                    ObjectManager.mRole.guildFireMemberCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_DONATE_RESULT:
                if (ObjectManager.mRole.guildDonateSuccessCallBack != null)
                {
                    ObjectManager.mRole.guildDonateSuccessCallBack.ExecuteCalls(args, index);
                }
                break;
            // Promotion and demotion results go to the same callback with the same start index.
            case MessageDefine.SCGuildMsg.SC_GUILD_PROMOTION:
            case MessageDefine.SCGuildMsg.SC_GUILD_DEMOTION:
                if (ObjectManager.mRole.guildMemberUpAndDownPositionCallBack != null)
                {
                    ObjectManager.mRole.guildMemberUpAndDownPositionCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_SHOP_LIST://fuben 商店有东西了
                if (ObjectManager.mRole.guildShopListCallBack != null)
                {
                    ObjectManager.mRole.guildShopListCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_BUY_ITEM_RESULT:
                if (ObjectManager.mRole.guildBuyShopItemCallBack != null)
                {
                    ObjectManager.mRole.guildBuyShopItemCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_CAPTAIN_TRANSFER:
                if (ObjectManager.mRole.guildCaptainTransferCallBack != null)
                {
                    ObjectManager.mRole.guildCaptainTransferCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_LOG://log贡献记录
                if (ObjectManager.mRole.guildLogCallBack != null)
                {
                    ObjectManager.mRole.guildLogCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_LOG_DONATE://log行会基金
                if (ObjectManager.mRole.guildDonateLogCallBack != null)
                {
                    ObjectManager.mRole.guildDonateLogCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_DECLARATION_RESULT://宣言
                if (ObjectManager.mRole.guildDeclarationCallBack != null)
                {
                    ObjectManager.mRole.guildDeclarationCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_IS_DONATED:
                if (ObjectManager.mRole.guildDonateCallBack != null)
                {
                    ObjectManager.mRole.guildDonateCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_STATE:
                ObjectManager.mRole.SetGuildImpState(args, index);
                break;
            case MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_PROGRESS:
                if (ObjectManager.mRole.guildResponseImpeachInfoCallBack != null)
                {
                    ObjectManager.mRole.guildResponseImpeachInfoCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_POLL_REPEAT:
                if (ObjectManager.mRole.guildResponseImpeachRepeatCallBack != null)
                {
                    ObjectManager.mRole.guildResponseImpeachRepeatCallBack.ExecuteCalls(args, index);
                }
                break;
            // Turns on the "GuildImp" quick button on the main panel; skipped while the main panel
            // does not exist.
            case MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_SHOW_BUTTON:
                PlayerMainPanel playerMainPanel = ObjectManager.mRole.mPlayerMainPanel;
                if (playerMainPanel == null) break;
                playerMainPanel.SetFastBtnState("GuildImp", true);
                break;
            case MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_BE_NOT:
            case MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_THIS:
            case MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_CAPTAIN_OL:
            case MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_OFFLINE_NOT:
            case MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_MEMBER_NOT:
            case MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_CAPITAL_NOT:
            case MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_UNDO_RIGHT_NOT:
            case MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_POLL_SUCCEED:
                // Each of these result codes picks one tip text, shown as a system text after the
                // chain. CAPTAIN_OL and OFFLINE_NOT give the same text, formatted with the
                // GuildonlineForImpeach config int.
                string start = string.Empty;
                if (type == MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_BE_NOT)
                {
                    start = TextManager.GetString("ui_form_guild_56");
                }
                else if (type == MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_THIS)
                {
                    start = TextManager.GetString("ui_form_guild_60");
                }
                else if (type == MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_CAPTAIN_OL)
                {
                    start = string.Format(TextManager.GetSysString("ui_form_guild_47"), GameConfigManager.GetIntVal("GuildonlineForImpeach"));
                }
                else if (type == MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_OFFLINE_NOT)
                {
                    start = string.Format(TextManager.GetSysString("ui_form_guild_47"), GameConfigManager.GetIntVal("GuildonlineForImpeach"));
                }
                else if (type == MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_MEMBER_NOT)
                {
                    start = TextManager.GetString("ui_form_guild_46");
                }
                else if (type == MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_CAPITAL_NOT)
                {
                    start = TextManager.GetString("equip_smelt_006");
                }
                else if (type == MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_UNDO_RIGHT_NOT)
                {
                    start = TextManager.GetString("ui_form_guild_59");
                }
                else if (type == MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_POLL_SUCCEED)
                {
                    start = TextManager.GetString("ui_form_guild_53");
                    // Only a successful poll also notifies a callback; this happens after its tip
                    // is chosen and before it is shown.
                    if (ObjectManager.mRole.guildResponseImpeachSuccessCallBack != null)
                    {
                        ObjectManager.mRole.guildResponseImpeachSuccessCallBack.ExecuteCalls(args, index);
                    }
                }
                SystemText.ShowNoneSystemText(start, true);
                break;
            // Start and undo success show a fixed UI tip first, then notify their callbacks with
            // the remaining payload.
            case MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_START_SUCCEED:
                SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_Tip_ImpeachSuccess"), true);
                if (ObjectManager.mRole.guildOpenImpeachSuccessCallBack != null)
                {
                    ObjectManager.mRole.guildOpenImpeachSuccessCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_UNDO_SUCCEED:
                SystemText.ShowNoneSystemText(TextManager.GetUIString("GuildInfoPanel_Tip_ImpeachCancelSuccess"), true);
                if (ObjectManager.mRole.guildUndoImpeachSuccessCallBack != null)
                {
                    ObjectManager.mRole.guildUndoImpeachSuccessCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SCGuildMsg.GUILD_IMPEACH_RETURN_PROGRESS_NOT:
                // When there is no impeach progress, the client sends a new impeach info query and
                // shows nothing.
                OnLogicQueryGuildImpeachInfo();
                break;

            // Each red-point case reads one int and passes that value, not the VarList, to its
            // callback. The int is read only when a callback is registered.
            case MessageDefine.SCGuildMsg.SC_GUILD_NEW_APPLY:
                if (ObjectManager.mRole.guildRedPointApplyCallBack != null)
                {
                    ObjectManager.mRole.guildRedPointApplyCallBack.ExecuteCalls(args.GetInt32(index++));
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_NORMAL_DONATE:
                if (ObjectManager.mRole.guildRedPointDonateCallBack != null)
                {
                    ObjectManager.mRole.guildRedPointDonateCallBack.ExecuteCalls(args.GetInt32(index++));
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_BOSS_DONATE: //boss 卷轴捐赠
                if (ObjectManager.mRole.guildRedPointBossDonateCallBack != null)
                {
                    ObjectManager.mRole.guildRedPointBossDonateCallBack.ExecuteCalls(args.GetInt32(index++));
                }
                break;

            case MessageDefine.SCGuildMsg.SC_GUILD_SKILL_LIST:
                // The skill list has no count field, so every remaining argument is read as an
                // int. With 5 arguments in total the index is 1, so 4 values are read.
                int count = args.GetCount();
                int skcount = count - index;
                List<int> skillcount = new List<int>();
                for (int i = 0; i < skcount; i++)
                {
                    skillcount.Add(args.GetInt32(index++));
                }
                GuildInfoPanel guildskpanel = UIManager.GetPanelScript<GuildInfoPanel>();
                if (guildskpanel != null)
                {
                    guildskpanel.RefreshSkillItems(skillcount);
                }
                break;
            // Capital and personal contribution each overwrite one field on the role's guildInfo.
            // Both then fire the same guildCapitalCallBack with no arguments, so listeners read
            // the new values back from guildInfo.
            case MessageDefine.SCGuildMsg.SC_GUILD_DONATE:
                int con0 = args.GetInt32(index++);
                if (ObjectManager.mRole != null)
                {
                    ObjectManager.mRole.guildInfo.guildCapital = con0;
                    ObjectManager.mRole.guildCapitalCallBack.ExecuteCalls();
                }
                break;
            case MessageDefine.SCGuildMsg.SC_GUILD_PERSONAL_DEVOTE:
                int con1 = args.GetInt32(index++);
                if (ObjectManager.mRole != null)
                {
                    ObjectManager.mRole.guildInfo.contribution = con1;
                    ObjectManager.mRole.guildCapitalCallBack.ExecuteCalls();
                }
                break;
            case MessageDefine.SCGuildMsg.SS_GUILD_ISSUE_MUTUAL_LIST:
                // Assist list: a count followed by six fields per entry, in the order read below.
                // The list is built even when the panel is closed, and is then discarded.
                int count0 = args.GetInt32(index++);
                List<GuildAssistInfo> infos0 = new List<GuildAssistInfo>();
                for (int i = 0; i < count0; i++)
                {
                    GuildAssistInfo info = new GuildAssistInfo();
                    info.index = args.GetInt32(index++);
                    info.playerName = args.GetWideStr(index++);
                    info.position = args.GetInt32(index++);
                    info.itemID = args.GetString(index++);
                    info.curGetCount = args.GetInt32(index++);
                    info.maxGetCount = args.GetInt32(index++);
                    infos0.Add(info);
                }
                GuildInfoPanel guildinfopanel0 = UIManager.GetPanelScript<GuildInfoPanel>();
                if (guildinfopanel0 != null)
                {
                    guildinfopanel0.OnS2CAssistList(infos0);
                }
                break;
            case MessageDefine.SCGuildMsg.SS_GUILD_ISSUE_MUTUAL_RANK:
                // Rank entries carry only a name and a count, and the count is stored in
                // maxGetCount. The other GuildAssistInfo fields keep their defaults.
                int count1 = args.GetInt32(index++);
                List<GuildAssistInfo> infos1 = new List<GuildAssistInfo>();
                for (int i = 0; i < count1; i++)
                {
                    GuildAssistInfo info = new GuildAssistInfo();
                    info.playerName = args.GetWideStr(index++);
                    info.maxGetCount = args.GetInt32(index++);
                    infos1.Add(info);
                }
                GuildInfoPanel guildinfopanel1 = UIManager.GetPanelScript<GuildInfoPanel>();
                if (guildinfopanel1 != null)
                {
                    guildinfopanel1.OnS2CAssistRank(infos1);
                }
                break;
            case MessageDefine.SCGuildMsg.SS_GUILD_TOMOROW_SHOP_LIST:
                // Tomorrow's shop selection: a count followed by that many item ID strings.
                int count2 = args.GetInt32(index++);
                List<string> infos2 = new List<string>();
                for (int i = 0; i < count2; i++)
                {
                    infos2.Add(args.GetString(index++));
                }
                GuildInfoPanel guildinfopanel2 = UIManager.GetPanelScript<GuildInfoPanel>();
                if (guildinfopanel2 != null)
                {
                    guildinfopanel2.OnS2CShopSelectList(infos2);
                }
                break;
        }
    }

    /// <summary>
    /// Guild defence dispatcher. Most cases hand args with index 1 to a role callback and drop the
    /// message if that callback is null. Only the running case parses here: its int becomes a bool
    /// that is true for exactly 1, so 0, 2 or any other value means not running.
    /// </summary>
    public static void OnMsgGuildActivityCallBack(int nid, VarList args, object context)
    {
        int index = 0;
        MessageDefine.SC_GUILD_DEFEND type = (MessageDefine.SC_GUILD_DEFEND)args.GetInt32(index++);
        switch (type)
        {
            case MessageDefine.SC_GUILD_DEFEND.SC_GUILD_DEFEND_PLANE_DATA://当前剩余防御圣兽生命值和进入时间
                if (ObjectManager.mRole.towerPanelDataCallBack != null)
                {
                    ObjectManager.mRole.towerPanelDataCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SC_GUILD_DEFEND.SC_GUILD_DEFEND_PLANE_DATA_END://当前剩余防御圣兽生命值和进入时间
                if (ObjectManager.mRole.towerDefenseFinishCallBack != null)
                {
                    ObjectManager.mRole.towerDefenseFinishCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SC_GUILD_DEFEND.SC_GUILD_DEFEND_PLAYER_GOLD://自己的守卫币
                if (ObjectManager.mRole.towerPlayerGoldCallBack != null)
                {
                    ObjectManager.mRole.towerPlayerGoldCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SC_GUILD_DEFEND.SC_GUILD_DEFEND_DIFFICULT://玩家的难度选择
                if (ObjectManager.mRole.GuildActivityDiffCallBack != null)
                {
                    ObjectManager.mRole.GuildActivityDiffCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SC_GUILD_DEFEND.SC_GUILD_DEFEND_TRAP_CD:
                if (ObjectManager.mRole.TrapCoolTimeCallBack != null)
                {
                    ObjectManager.mRole.TrapCoolTimeCallBack.ExecuteCalls(args, index);
                }
                break;
            case MessageDefine.SC_GUILD_DEFEND.SC_GUILD_DEFEND_RUNNING:
                int running = args.GetInt32(index++);
                if (ObjectManager.mRole.GuildActivityOpenPromptCallBack != null)
                {
                    ObjectManager.mRole.GuildActivityOpenPromptCallBack.ExecuteCalls(running == 1);
                }
                break;
            case MessageDefine.SC_GUILD_DEFEND.SC_GUILD_DEFEND_WARNING:
                if (ObjectManager.mRole.towerPromptCallBack != null)
                {
                    ObjectManager.mRole.towerPromptCallBack.ExecuteCalls(args, index);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Handles banquet, boss and Break activity messages by numeric type. When the role's main
    /// panel is null it returns before the switch, so no case runs at all, including cases that
    /// never touch the panel.
    /// </summary>
    public static void OnMsgGuildDineCallBack(int nid, VarList args, object context)
    {
        int index = 0;
        int type = args.GetInt32(index++);

        PlayerMainPanel pPanel = ObjectManager.mRole.mPlayerMainPanel;

        if (pPanel == null) return;
        switch (type)
        {
            // The GuildCoach countdown is destroyed only if the stored boss state was Open. This
            // check has to come before SetGuildActivityState below, because after that call the
            // state is NonOpen.
            case 7://boss未开
                if (ObjectManager.mRole!=null && ObjectManager.mRole.guildInfo!=null &&
                    ObjectManager.mRole.guildInfo.dicGuildActivityState[GuildActivityMode.BOSS]==GuildActivitysState.Open)
                {
                    ObjectManager.mRole.DestroyActivityTimeDown(ATDSDefine.GuildCoach);
                }
                ObjectManager.mRole.SetGuildActivityState(GuildActivityMode.BOSS,GuildActivitysState.NonOpen,0);
                break;
            // Boss opening marks the state Open and starts the GuildCoach countdown with end time
            // 0 in Opening state, with OnGuildActivityTimerEnd as its end handler.
            case 8://boss开
                ObjectManager.mRole.SetGuildActivityState(GuildActivityMode.BOSS,GuildActivitysState.Open, 1);
                ObjectManager.mRole.StartAvtivityTimeDown(ATDSDefine.GuildCoach, 0, ATDState.Opening, null, CRoleObject.OnGuildActivityTimerEnd);
                break;
            // Types 16, 10, 11 and 12 only set the dinner dance state; 11 is the only one of them
            // that passes 1 as the last argument.
            case 16:
                ObjectManager.mRole.SetGuildActivityState(GuildActivityMode.DINNER, GuildActivitysState.DancesWillBegin, 0);
                break;
            case 10://跳舞未开 
                ObjectManager.mRole.SetGuildActivityState(GuildActivityMode.DINNER, GuildActivitysState.DancesNoOpen, 0);
                break;
            case 11://跳舞开
                ObjectManager.mRole.SetGuildActivityState(GuildActivityMode.DINNER, GuildActivitysState.DancesOpen, 1);
                break;
            case 12://跳舞结束
                ObjectManager.mRole.SetGuildActivityState(GuildActivityMode.DINNER, GuildActivitysState.DancesEnd, 0);
                break;
            // Type 6 is accepted and changes nothing.
            case 6:
            {//领取宴会福利
                break;
            }
            case 13:
            {//箱子状态
                // The box state int goes straight to the reward button on the main panel.
                int boxState = args.GetInt32(index++);
                pPanel.UpdateRewardBtnState(boxState);
                break;
            }
            // Types 14 and 17 both carry an int64 end time. Type 14 marks the dance as about to
            // open and uses a Prepare countdown; type 17 marks it open and uses a RestTime
            // countdown. Both then clear the drink guide and start the GuildDrink countdown with
            // that end time.
            case 14://红绿灯倒数
            case 17:
            {//17主动推送红绿灯倒计时
                ATDState ATDType = ATDState.None;
                long endTime = args.GetInt64(index++);
                if (type == 14)
                {
                    ObjectManager.mRole.SetGuildActivityState(GuildActivityMode.DINNER, GuildActivitysState.DancesWillOpen,0);
                    ATDType = ATDState.Prepare;
                }
                else
                {
                    ObjectManager.mRole.SetGuildActivityState(GuildActivityMode.DINNER,GuildActivitysState.DancesOpen, 1); //需要开启 开启倒计时
                    ATDType = ATDState.RestTime;
                }
                pPanel.UpdateGuildDrinkGuide(null);
                ObjectManager.mRole.StartAvtivityTimeDown(ATDSDefine.GuildDrink, endTime, ATDType,null,CRoleObject.OnGuildActivityTimerEnd);
            }
                break;
            case 15:
            {//喝酒人数和 酒领取者
                // The drink count is read before the winner string, and both are read even if the
                // role is null.
                int drinkCount = args.GetInt32(index++);
                string drinkWinner = args.GetString(index++);
                if (ObjectManager.mRole != null)
                {
                    ObjectManager.mRole.SetCurDrinkPlayerCount(drinkCount, drinkWinner);
                }
            }
                break;
            // At the end of the drink, this clears the role's drink buff on the head panel with -1
            // and 0, sets the dance state to ended and destroys the GuildDrink countdown. The
            // reward button is reset to -1 only in the station scene.
            case 18://宴会移除buff（饮宴结束）
                {
                    PlayerHeadPanel PHPanel = ObjectManager.mRole.mPlayerHeadPanel;
                    if (PHPanel != null)
                    {
                        PHPanel.SetGuildDrinkBuff(ObjectManager.mRole.mstrIdent, -1, 0);
                    }
                    ObjectManager.mRole.SetGuildActivityState(GuildActivityMode.DINNER,GuildActivitysState.DancesEnd ,0);
                    ObjectManager.mRole.DestroyActivityTimeDown(ATDSDefine.GuildDrink);
                    if (GameSceneManager.bStationScene)
                    {
                        pPanel.UpdateRewardBtnState(-1);
                    }
                }
                break;
            // Types 19 and 20 open and close the Break activity. They follow the boss open pattern
            // but use the GuildBreak countdown.
            case 19://大闹英雄宫开
                ObjectManager.mRole.SetGuildActivityState(GuildActivityMode.Break, GuildActivitysState.Open, 1);
                ObjectManager.mRole.StartAvtivityTimeDown(ATDSDefine.GuildBreak, 0, ATDState.Opening, null, CRoleObject.OnGuildActivityTimerEnd);
                break;
            case 20://大闹英雄宫结束
                ObjectManager.mRole.SetGuildActivityState(GuildActivityMode.Break, GuildActivitysState.End,0);
                ObjectManager.mRole.DestroyActivityTimeDown(ATDSDefine.GuildBreak);
                break;
            case 21://大闹英雄宫结算战报
            {
                //战报推送：物品格式是：ItemID-Count-bind，ItemID-Count-bind，ItemID-Count-bind，ItemID-Count-bind …
                //t_gangjglst.txt表的【击杀战利品】、【举例第一战利品】
                string itemStr1 = args.GetString(index++);
                // The two item strings are joined with a comma so ConvertToList parses them as one
                // list. For example, "a-1-0" and "b-2-1" become "a-1-0,b-2-1".
                string itemStr2 = args.GetString(index++);
                List<PackDataViewBaseItem> awardList = AwardManager.ConvertToList(itemStr1 + "," + itemStr2, true);
                // An open TaskAwardPanel is hidden first, then a new one is created with the
                // combined award list.
                if (UIManager.GetPanelScript<TaskAwardPanel>() != null)
                {
                    UIManager.GetPanelScript<TaskAwardPanel>().HideSelf();
                }
                UIManager.CreatePanel<TaskAwardPanel>(true, awardList , TaskAwardPanel.AwardType.getAward, true);
            }
                break;
            case 22:
            {
                //公会BOSS推送 还剩血量秒最新 
                if (GameSceneManager.bStationScene)
                {
                   int restHp = args.GetInt32(index++);
                    pPanel.UpdateBossHP(restHp);
                }
            }
                break;
            // Boss rank and self-rank data go on to WorldBossManager with the index after the
            // type, but only in the station scene and only when the matching handler is set.
            case 23:
                if (GameSceneManager.bStationScene)
                {
                    if (WorldBossManager.QueryBossRankInfo != null)
                    {
                        WorldBossManager.QueryBossRankInfo(args, index);
                    }
                }
                break;
            case 24:
                if (GameSceneManager.bStationScene)
                {
                    if (WorldBossManager.QueryBossSelfRankInfo != null)
                    {
                        WorldBossManager.QueryBossSelfRankInfo(args, index);
                    }
                }
                break;
            case 25:
                {
                    // Type 25 passes its single int to guildDestineCallBack, and only while the
                    // role exists.
                    int bActivityState = args.GetInt32(index++);
                    if (ObjectManager.mRole != null)
                    {
                        ObjectManager.mRole.guildDestineCallBack.ExecuteCalls(bActivityState);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Guild list: a leading string, then fixed records of ten fields each. The record count is the
    /// remaining argument count divided by 10, using integer division. For example, 31 arguments
    /// leave 30 after the string, giving 3 guilds; a partial record at the end is not read.
    /// </summary>
    public static void OnMsgGuildListCallBack(int nid, VarList args)
    {
        int index = 0;

        string strTitle = args.GetString(index++);

        List<GuildListUnit> datasInfo = new List<GuildListUnit>();

        int count = args.GetCount();
        int datacount = (count - index) / 10;
        for (int i = 0; i < datacount; i++)
        {
            GuildListUnit unit = new GuildListUnit();
            unit.rank = args.GetInt32(index++);
            unit.guildName = args.GetWideStr(index++);
            unit.level = args.GetInt32(index++);
            unit.captainName = args.GetWideStr(index++);
            unit.captainLevel = args.GetInt32(index++);
            unit.maxNum = args.GetInt32(index++);
            unit.num = args.GetInt32(index++);
            unit.apply = args.GetInt32(index++);
            unit.declaration = args.GetWideStr(index++);
            unit.guildPower = args.GetInt32(index++);
            // clickPoint starts at 0 for every unit; the server does not send it.
            unit.clickPoint = 0f;
            datasInfo.Add(unit);
        }
        // The whole list, including an empty one, is passed to the role's list callback in one
        // call.
        ObjectManager.mRole.guildListItemAddCallbBack.ExecuteCalls(datasInfo);
    }

    #region 行会发包

    /// <summary>
    /// Both queries go under the guild dine header with no argument but the code: 3 for the boss
    /// activity, 7 for the dancer state.
    /// </summary>
    public static bool OnLogicQueryGuildBossActivity()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD_DINE,
        new object[]{
               3
        });
    }

    public static bool OnLogincQueryDancerState()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD_DINE,
        new object[]{
               7
        });
    }

    //公会活动
    public static bool OnLogicQueryEnterGuildActivity()
    {
        // Code 1 on the guild activity header, with no further arguments.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD_ACTIVITY,
        new object[]{
               1
        });
    }

    /// <summary>
    /// Guild header codes used in this region: 0 create, 1 list page, 2 search by name, 3 apply, 4
    /// cancel apply, 7 info, 8 member list, 10 notice, 14 donation, 15 and 16 raise and lower a
    /// member's job, 19 hand over leadership. Names and text are sent as WideStr.
    /// </summary>
    public static bool OnLogicQueryGuildList(int page)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD,
        new object[]{
               1,
               page
        });
    }

    public static bool OnLogicSearchGuildListByName(WideStr name)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD,
        new object[]{
               2,
               name
        });
    }

    /// <summary>
    /// Creation uses code 0, so it shares the header with the list and search queries and differs
    /// only in this first element.
    /// </summary>
    public static bool OnLogicCreateGuild(WideStr name)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD,
        new object[]{
               0,
               name
        });
    }

    public static bool OnLogicApplyGuildByName(WideStr name)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD,
        new object[]{
               3,
               name
        });
    }

    public static bool OnLogicCancelApplyGuildByName(WideStr name)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD,
        new object[]{
               4,
               name
        });
    }

    public static bool OnLogicQueryGuildInfo()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD,
        new object[]{
               7
        });
    }

    /// <summary>
    /// The notice text goes as a WideStr after code 10; its length is not checked here.
    /// </summary>
    public static bool OnLogicModifyGuildNotice(WideStr str)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD,
        new object[]{
               10,
               str
        });
    }

    /// <summary>
    /// Donation sends an int id after code 14 instead of a name.
    /// </summary>
    public static bool OnLogicGuildDonation(int id)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD,
        new object[]{
               14,
               id
        });
    }

    public static bool OnLogicQueryGuildMember()
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD,
        new object[]{
               8
        });
    }

    public static bool OnLogicUpJobGuildMember(WideStr name)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD,
        new object[]{
               15,
               name
        });
    }

    public static bool OnLogicDownJobGuildMember(WideStr name)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD,
        new object[]{
               16,
               name
        });
    }

    /// <summary>
    /// Leadership handover identifies the new leader only by name, as WideStr after code 19.
    /// </summary>
    public static bool OnLogicHandOverLeader(WideStr name)
    {
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GUILD,
        new object[]{
               19,
               name
        });
    }

    #endregion

    #endregion
}
