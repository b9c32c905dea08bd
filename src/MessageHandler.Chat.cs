/*
 * Builds outgoing custom messages for nation-office, gem, level-seal, divine-draw, soul-inlay and
 * DLC requests, and decodes incoming chat, system-tip and result messages into calls on
 * ChatModule, SystemText, the item-pick panel and other panels. Outgoing methods call
 * GameCommand.SendCustom with a module header and, in most cases, a sub-message id followed by
 * flattened arguments. Incoming handlers walk a VarList with a running index, so each read must
 * follow the sender's field order; one field read out of place shifts every later one. Tip text
 * reaches SystemText by creating the panel when it is absent and then passing one of the static
 * OnMsg callbacks to UIManager.CallPanelFunc, which hands the panel to the callback as its view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public partial class MessageHandler
{
    /**
	*	修改 编辑公告
	*/
    public static void OnLogicEditOfficialNotice(WideStr content)
    {
        // The edited notice text is the only argument after the sub-message id.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
                    (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_edit_official_notice, content);
    }

    /**
	*	查下下载官职历史记录页面
	*/
    public static void OnLogicOfficialHistory()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
                    (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_lookup_official_opt_log);
    }
    /**
	*	获取下载官员权限
	*/
    public static void OnLogicGetAuthority()
    {
        // Asks for the current authority settings. OnLogicSetAuthority sends changes back under
        // the same module header.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
                    (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_GET_AUTHORITY);
    }

    /**
	*	修改下载官员权限
	*/
    public static void OnLogicSetAuthority(Dictionary<MessageDefine.ENationOfficialType, long> authorityDic)
    {
        // Flattens the dictionary into alternating int office type and int64 authority value, with
        // no leading count. Two entries become [type1, value1, type2, value2], and an empty
        // dictionary sends an empty list.
        VarList authList = new VarList();
        foreach (var pair in authorityDic)
        {
            authList.AddInt((int)pair.Key);
            authList.AddInt64(pair.Value);
        }

        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
           (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_SET_AUTHORITY, authList);
    }

    /*
	*	打开官员系统活动
	*/
    public static void OnLogicOpenActivity(int activityId)
    {
        // The activity id is passed through unchanged as the only argument.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
            (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_OPEN_ACTIVITY, activityId);
    }

    /*
	*	查询最近一次任意活动的cd时间
	*/
    public static void OnLogicQueryOfficialCd()
    {
        // A query with no arguments besides the sub-message id.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
            (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_QUERY_APPOINT_CD);
    }

    /*
	*	查询国家仪式活动开启状态
	*/
    public static void OnLogicQueryActivity()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_NATION_OFFICIAL_MODULE,
            (int)MessageDefine.CSNationOfficialModuleMsg.CS_NATION_OFFICIAL_MODULE_QUERY_ACTIVITY);
    }

    /// <summary>
    /// Handles a system tip. Slot 0 selects the TIPSTYPE and fixes the layout of the remaining
    /// slots. Each handled case turns those slots into text for the system chat channel, a
    /// SystemText panel callback, a message box or the item-pick panel. The default case does
    /// nothing.
    /// </summary>
    public static void OnMsgChatSystemCallBack(int nid, VarList args)
    {
        int index = 0;
        // After this read, index points at slot 1, where most cases find their text key.
        MessageDefine.TIPSTYPE systemType = (MessageDefine.TIPSTYPE)args.GetInt32(index++);
        string tips = string.Empty;
        string key = string.Empty;

        switch (systemType)
        {
            case MessageDefine.TIPSTYPE.TIPSTYPE_GMINFO_MESSAGE:
                // GM text is read directly from slot 2, whatever index holds. Slot 1 is not read
                // in this case.
                tips = args.GetString(2);
                ChatModule.AddSysInfos(ChatType.System, "System", tips);
                break;
            case MessageDefine.TIPSTYPE.TIPSTYPE_NORMAL_CHAT_MESSAGE:
                key = args.GetString(index++);

                List<object> normalArgsList = new List<object>();
                // Each slot after the key is converted by UtilTools.GetVarList into a format
                // argument. For slots [type, key, a, b] the list becomes [a, b], and GetString
                // fills the key's placeholders with those two values in order.
                while (index < args.GetCount())
                {
                    normalArgsList.Add(UtilTools.GetVarList(args, index));
                    ++index;
                }

                tips = TextManager.GetString(key, normalArgsList.ToArray());
                ChatModule.AddSysInfos(ChatType.System, "System", tips);
                break;
            // Special-item announcements: slot 1 is a system-string key, slot 2 is a UI-string key
            // for the panel name shown in the text, and per-key fields follow. tips holds the
            // plain text and url holds tips plus a clickable link suffix. The chat line receives
            // url and the floating tip receives tips.
            case MessageDefine.TIPSTYPE.TIPSTYPE_SPECIAL_ITEM_MESSAGE:
                string format = string.Empty;
                string playerName = string.Empty;
                int viplevel = 0;
                string itemID = string.Empty;
                string url = string.Empty;

                key = args.GetString(index++);
                string panelstr = TextManager.GetUIString(args.GetString(index++));
                // A VIP upgrade links to the VIP tab of the shopping panel. The target is encoded
                // as the panel name and the int value of PanelShoppingType.Vip, joined by a colon.
                if (key == "sys_info_vip_upgrade")
                {
                    playerName = args.GetWideStr(index++);
                    viplevel = args.GetInt32(index++);
                    tips = string.Format(TextManager.GetSysString(key), panelstr, playerName, viplevel);
                    url = tips + string.Format(TextManager.GetUIString("ChatLinkAppendUrlVip"), (int)ChatLinkType.Url, "PayShoppingPanel" + ":" + (int)PanelShoppingType.Vip);
                }
                else
                {
                    playerName = args.GetWideStr(index++);
                    viplevel = args.GetInt32(index++);

                    // Every other key reads playerName and viplevel before its own fields. A key
                    // that matches no case leaves tips and url as empty strings for the calls
                    // after the switch.
                    switch (key)
                    {
                        case "sys_RareItems_1":
                            // The fields come in the order format type, item id, colour level. The
                            // format type selects a SystemAnnouncementTpl; when that template
                            // exists and has a non-empty Desc, Desc replaces key as the
                            // system-string id.
                            int setFormatStrType = args.GetInt32(index++);
                            itemID = args.GetString(index++);
                            int colorLevel = args.GetInt32(index++);
                            SystemAnnouncementTpl item = TemplateManager.GetTemplateData<SystemAnnouncementData>().GetTpl(setFormatStrType);
                            if (item == null || string.IsNullOrEmpty(item.Desc))
                            {
                                format = TextManager.GetSysString(key);
                            }
                            else
                            {
                                format = TextManager.GetSysString(item.Desc);
                            }

                            tips = string.Format(format, panelstr, ChatModule.GenerateVipName(viplevel, playerName), UtilsProp.GetItemColor(colorLevel), TextManager.GetNameString(itemID));
                            // The link is appended only when the template names a panel. Its
                            // visible text is the UI string stored under the panel name plus
                            // "Url".
                            if (item != null && !string.IsNullOrEmpty(item.PanelName))
                            {
                                url = tips + string.Format(TextManager.GetUIString("ChatLinkAppendUrl"), (int)ChatLinkType.Url, item.PanelName, TextManager.GetUIString(item.PanelName + "Url"));
                            }
                            else
                            {
                                url = tips;
                            }
                            break;
                        case "sys_info_fashion_004":
                            itemID = args.GetString(index++);
                            // The partner's display colour is not sent by the server. It comes
                            // from the colour level of the template's activeItemID item.
                            PartnerMainTpl partnerMainTpl = TemplateManager.GetTemplateData<PartnerMainData>().GetPartnerDataByID(itemID);
                            tips = string.Format(TextManager.GetSysString(key),
                                panelstr, ChatModule.GenerateVipName(viplevel, playerName),
                                UtilsProp.GetItemColor(UtilsProp.GetItemInfo(partnerMainTpl.activeItemID).iColorLevel),
                                TextManager.GetNameString(partnerMainTpl.partnerName));
                            url = tips + string.Format(TextManager.GetUIString("ChatLinkAppendUrlPartner"), (int)ChatLinkType.Url, "PartnerPanel");
                            break;
                        case "sys_info_fashion_005":
                            itemID = args.GetString(index++);
                            // The fashion colour level is taken from the FashionMainData template
                            // for itemID rather than from the message.
                            int colorLv = TemplateManager.GetTemplateData<FashionMainData>().GetTemplate(itemID).ColorLevel;
                            tips = string.Format(TextManager.GetSysString(key), panelstr, ChatModule.GenerateVipName(viplevel, playerName), UtilsProp.GetItemColor(colorLv), TextManager.GetNameString(itemID));
                            url = tips + string.Format(TextManager.GetUIString("ChatLinkAppendUrlFashion"), (int)ChatLinkType.Url, "FashionPanel");
                            break;
                        case "sys_info_fashion_006":
                            itemID = args.GetString(index++);
                            tips = string.Format(TextManager.GetSysString(key), panelstr, ChatModule.GenerateVipName(viplevel, playerName), TextManager.GetNameString(itemID));
                            url = tips + string.Format(TextManager.GetUIString("ChatLinkAppendUrlFristPay"), (int)ChatLinkType.Url, "FirstPayPanel");
                            break;
                        case "sys_info_unlock_rideskin":
                            itemID = args.GetString(index++);
                            // When no mount-skin template exists for itemID, the handler returns
                            // at once, so neither the chat line nor the floating tip is shown.
                            MountSkinClientTpl mountClientData = TemplateManager.GetTemplateData<MountSkinClientData>().GetMountSkinClient(itemID);
                            if (mountClientData == null)
                            {
                                return;
                            }
                            tips = string.Format(TextManager.GetSysString(key),
                                panelstr, ChatModule.GenerateVipName(viplevel, playerName), TextManager.GetNameString(mountClientData.name));
                            url = tips + string.Format(TextManager.GetUIString("ChatLinkAppendUrlRideSkin"), (int)ChatLinkType.Url, "MountPanel");
                            break;
                    }
                }

                // Logged as a system speech line under the Chat_BtnSystem label and timestamped
                // with UtilTools.GetTotleSeconds().
                ChatModule.AddSpeechInfos(ChatType.System,
                                          TextManager.GetUIString("Chat_BtnSystem"),
                                          url, 0, string.Empty, 0, 0,
                                          0, string.Empty, UtilTools.GetTotleSeconds());
                // SystemText is created first if absent, so CallPanelFunc has a panel to hand to
                // OnMsgNormalTip as its view. The same create-then-call pattern comes before each
                // later SystemText callback.
                if (!UIManager.HasPanel<SystemText>())
                {
                    UIManager.CreatePanel<SystemText>();
                }
                UIManager.CallPanelFunc<SystemText>(OnMsgNormalTip, tips);
                break;

            // Uses the same key-plus-arguments layout as the normal chat case. The text is shown
            // through OnMsgBorad only and is not added to chat.
            case MessageDefine.TIPSTYPE.TIPSTYPE_SPECIAL_EVENT_BROAD_MESSAGE:
                key = args.GetString(index++);

                List<object> eventAcrossArgsList = new List<object>();
                while (index < args.GetCount())
                {
                    eventAcrossArgsList.Add(UtilTools.GetVarList(args, index));
                    ++index;
                }

                tips = TextManager.GetString(key, eventAcrossArgsList.ToArray());

                if (!UIManager.HasPanel<SystemText>())
                {
                    UIManager.CreatePanel<SystemText>();
                }
                UIManager.CallPanelFunc<SystemText>(OnMsgBorad, tips);
                break;
            // Important events use the same layout and appear through OnMsgNormalTip, again with
            // no chat entry.
            case MessageDefine.TIPSTYPE.TIPSTYPE_IMPORTANT_EVENT_BROAD_MESSAGE:
                key = args.GetString(index++);

                List<object> eventArgsList1 = new List<object>();
                while (index < args.GetCount())
                {
                    eventArgsList1.Add(UtilTools.GetVarList(args, index));
                    ++index;
                }

                tips = TextManager.GetString(key, eventArgsList1.ToArray());

                if (!UIManager.HasPanel<SystemText>())
                {
                    UIManager.CreatePanel<SystemText>();
                }
                UIManager.CallPanelFunc<SystemText>(OnMsgNormalTip, tips);

                break;
            // Resource-gain prompt: a key, then an int64 amount, then an item id. The item id is
            // read in every case but used only by the friendship branch. Amounts of zero or less
            // are ignored, and nothing is shown when the role has no item-pick panel.
            case MessageDefine.TIPSTYPE.TIPSTYPE_CAPITAL_EXP_PROMPT_MESSAGE:
                key = args.GetString(index++);
                long value = args.GetInt64(index++);
                string itemId = args.GetString(index++);
                if (value <= 0)
                {
                    return;
                }

                if (ObjectManager.mRole.mItemPickPanel != null)
                {
                    ItemPickPanel itemPick = ObjectManager.mRole.mItemPickPanel;
                    // Experience and copper go through AddExpOrCopper with modes 0 and 1. The
                    // other keys map to fixed names on the pick panel, and a key outside this
                    // chain adds nothing.
                    if (key.Equals("sys_add_exp"))
                    {
                        itemPick.AddExpOrCopper(value, 0);
                    }
                    else if (key.Equals("sys_add_copper"))
                    {
                        itemPick.AddExpOrCopper(value, 1);
                    }
                    else if (key.Equals("sys_add_public_office"))
                    {
                        itemPick.AddItem("CapitalExploit", (int)value);
                    }
                    else if (key.Equals("sys_add_smelt"))
                    {
                        itemPick.AddItem("CapitalSmelt", (int)value);
                    }
                    else if (key.Equals("sys_add_guild"))
                    {
                        itemPick.AddItem("CapitalGuild", (int)value);
                    }
                    else if (key.Equals("sys_add_silver"))
                    {
                        itemPick.AddItem("CapitalSilver", (int)value);
                    }
                    else if (key.Equals("sys_add_battle_soul"))
                    {
                        itemPick.AddItem("CapitalBattleSoul", (int)value);
                    }
                    else if (key.Equals("sys_add_chivalry"))
                    {
                        itemPick.AddItem("CapitalChivalry", (int)value);
                    }
                    else if (key.Equals("sys_add_trade_silver"))
                    {
                        itemPick.AddItem("CapitalTradeSilver", (int)value);
                    }
                    else if (key.Equals("sys_add_campvalue"))
                    {
                        itemPick.AddItem("CapitalCampvalue", (int)value);
                    }
                    else if (key.Equals("sys_add_friendship"))
                    {
                        itemPick.AddFriendShipItem("FriendShip", itemId, (int)value);
                    }
                    else if (key.Equals("sys_add_fro_score"))
                    {
                        itemPick.AddItem("FrontierScore", (int)value);
                    }
                }
                break;
            // Function prompts resolve their text through UIHelp.GetSystemText instead of
            // TextManager.GetString. They appear through the static SystemText.AddSysText.
            case MessageDefine.TIPSTYPE.TIPSTYPE_SYSFUNCTION_PROMPT_MESSAGE:
                key = args.GetString(index++);

                List<object> eventArgsList2 = new List<object>();
                while (index < args.GetCount())
                {
                    eventArgsList2.Add(UtilTools.GetVarList(args, index));
                    ++index;
                }

                tips = UIHelp.GetSystemText(key, eventArgsList2.ToArray());

                if (!UIManager.HasPanel<SystemText>())
                {
                    UIManager.CreatePanel<SystemText>();
                }
                UIManager.CallPanelFunc<SystemText>(OnMsgSysFunc, tips);
                break;
            case MessageDefine.TIPSTYPE.TIPSTYPE_GMCC_MESSAGE:

                break;
            case MessageDefine.TIPSTYPE.TIPSTYPE_ACHIEVE_TITLE_PROMPT_MESSAGE:

                break;
            case MessageDefine.TIPSTYPE.TIPSTYPE_RED_PACKET_MESSAGE:

                break;
            // Great events are formatted the same way and shown through AddGreatBroadText, with no
            // chat entry.
            case MessageDefine.TIPSTYPE.TIPSTYPE_GREAT_EVENT_BROAD_MESSAGE:
                key = args.GetString(index++);

                List<object> broadCatsList = new List<object>();
                while (index < args.GetCount())
                {
                    broadCatsList.Add(UtilTools.GetVarList(args, index));
                    ++index;
                }

                tips = TextManager.GetString(key, broadCatsList.ToArray());

                if (!UIManager.HasPanel<SystemText>())
                {
                    UIManager.CreatePanel<SystemText>();
                }
                UIManager.CallPanelFunc<SystemText>(OnMsgGreatBoard, tips);
                break;

            case MessageDefine.TIPSTYPE.TIPSTYPE_COOL_EVENT_BROAD_MESSAGE:

                break;

            // The formatted text is shown in a message box of style OK rather than in chat or on
            // SystemText.
            case MessageDefine.TIPSTYPE.TIPSTYPE_SHOW_WINDOW_MESSAGE:
                key = args.GetString(index++);

                List<object> taskArgsList = new List<object>();
                while (index < args.GetCount())
                {
                    taskArgsList.Add(UtilTools.GetVarList(args, index));
                    ++index;
                }

                tips = TextManager.GetString(key, taskArgsList.ToArray());
                if (key.StartsWith("sys_task_done") && !key.Equals("sys_task_done_4"))
                {
                    SystemPrompt.ShowMsgBox(string.Empty, tips, PromptType.Style.OK, null, null, null, null, string.Empty, string.Empty, true, 0, null, PromptType.LimitTimeType.Sure);
                }
                else
                {
                    SystemPrompt.ShowMsgBox(string.Empty, tips, PromptType.Style.OK, null, null, null, null, string.Empty, string.Empty, true, 0, null, PromptType.LimitTimeType.Sure);
                }
                break;

            // Chat-broadcast events pass the formatted text through TextManager.TranslateNation.
            // The result is then added to system chat and shown as a dynamic broadcast.
            case MessageDefine.TIPSTYPE.TIPSTYPE_EVENT_CHAT_BROAD_MESSAGE:
                key = args.GetString(index++);

                List<object> broadcasteventArgsList = new List<object>();
                while (index < args.GetCount())
                {
                    broadcasteventArgsList.Add(UtilTools.GetVarList(args, index));
                    ++index;
                }

                string tex = TextManager.GetString(key, broadcasteventArgsList.ToArray());
                tex = TextManager.TranslateNation(tex);
                ChatModule.AddSysInfos(ChatType.System, "System", tex);

                if (!UIManager.HasPanel<SystemText>())
                {
                    UIManager.CreatePanel<SystemText>();
                }
                UIManager.CallPanelFunc<SystemText>(OnMsgDanamicBoard, tex);

                break;
            case MessageDefine.TIPSTYPE.TIPSTYPE_EVENT_LOOP_MESSAGE:

                break;
            // Dynamic events take the same route as the chat-broadcast case, except that
            // TranslateNation is not applied.
            case MessageDefine.TIPSTYPE.TIPSTYPE_DANAMIC_EVENT_BROAD_MESSAGE:
                key = args.GetString(index++);

                List<object> broadcasteventArgsList1 = new List<object>();
                while (index < args.GetCount())
                {
                    broadcasteventArgsList1.Add(UtilTools.GetVarList(args, index));
                    ++index;
                }

                tex = TextManager.GetString(key, broadcasteventArgsList1.ToArray());
                ChatModule.AddSysInfos(ChatType.System, "System", tex);

                if (!UIManager.HasPanel<SystemText>())
                {
                    UIManager.CreatePanel<SystemText>();
                }
                UIManager.CallPanelFunc<SystemText>(OnMsgDanamicBoard, tex);

                break;
            // Team prompts only add a Team_System speech line with an empty sender name. No panel
            // is touched.
            case MessageDefine.TIPSTYPE.TIPSTYPE_TEAM_CHAT_SYSTEM_PROMPT:
                key = args.GetString(index++);

                List<object> TeamPrompt = new List<object>();
                while (index < args.GetCount())
                {
                    TeamPrompt.Add(UtilTools.GetVarList(args, index));
                    ++index;
                }
                tips = TextManager.GetString(key, TeamPrompt.ToArray());
                ChatModule.AddSpeechInfos(ChatType.Team_System, string.Empty, tips, 0, string.Empty, 0, 0,
                                         0, string.Empty, UtilTools.GetTotleSeconds());
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Decodes one live player chat line, whose layout depends on chat type and content type. For
    /// World chat with plain text, the slots are type, contentType, content, name, level, guild,
    /// icon, career, VIP, time and nation id. Each conditional read below shifts the later fields
    /// by one slot. A sender on the role's black list is dropped before the rest of the message is
    /// read.
    /// </summary>
    public static void OnMsgChatPlayerCallBack(int nid, VarList args)
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        int index = 0;
        ChatType chatType = (ChatType)args.GetInt32(index++);

        int contentType = args.GetInt32(index++);
        string content = string.Empty;
        string equipInfo = string.Empty;
        int activateFlags = 0;
        // contentType 0 carries a wide-string message. Any other value carries an equipment info
        // string and an int of activation flags instead, and content stays empty.
        if (contentType == 0)
        {
            content = args.GetWideStr(index++);
        }
        else
        {
            equipInfo = args.GetString(index++);
            activateFlags = args.GetInt32(index++);
        }

        string srcPlayerName = args.GetWideStr(index++);
        if (ObjectManager.mRole != null)
        {
            if (ObjectManager.mRole.blackListRecord.IsInBlackList(srcPlayerName))
            {
                return;
            }
        }

        int srcPlayerLevel = 0;
        // Guild_System lines carry no level field. Their level stays 0, and the guild name follows
        // the sender name directly.
        if (chatType != ChatType.Guild_System)
        {
            srcPlayerLevel = args.GetInt32(index++);
        }
        string srcGuildName = args.GetWideStr(index++);
        string srcPlayerAppendIcon = args.GetString(index++);

        int career = args.GetInt32(index++);
        int vipLevel = args.GetInt32(index++);

        long chatTime = args.GetInt64(index++);

        int countryID = -1;
        if (chatType == ChatType.Country)
        {
            countryID = args.GetInt32(index++);
        }
        else if (chatType == ChatType.Guild_System)
        {
            // For Guild_System, content is treated as a text key. An int count comes before that
            // many format arguments, so a count of 2 uses three slots, and content becomes the
            // key's text filled with both arguments.
            List<object> formatArgs = new List<object>();

            int argCount = args.GetInt32(index++);
            for (int i = 0; i < argCount; ++i)
            {
                formatArgs.Add(UtilTools.GetVarList(args, index++));
            }

            content = TextManager.GetString(content, formatArgs.ToArray());
        }

        // Speaker lines end with an int length that is passed to AddSpeakerInfos. They skip the
        // BlackNameInfo check that the other types go through.
        if (chatType == ChatType.Speaker)
        {
            int speakerLen = args.GetInt32(index++);
            ChatModule.AddSpeakerInfos(chatType, srcPlayerName, content, srcPlayerLevel, srcGuildName, vipLevel, career,
                                       countryID, srcPlayerAppendIcon, speakerLen);
        }
        else
        {
            if (!BlackNameInfo.IsBlackFriend(srcPlayerName))
            {
                int nationID = 0;
                // Only World and World2 carry a nation id in the message. Country uses the role's
                // own Nation, and every other type passes 0.
                if (chatType == ChatType.World || chatType == ChatType.World2)
                {
                    nationID = args.GetInt32(index++);
                }
                if (chatType == ChatType.Country)
                {
                    if (ObjectManager.mRole != null)
                    {
                        nationID = ObjectManager.mRole.Nation;
                    }
                }

                // Equipment shares pass equipInfo and activateFlags; plain text lines pass an
                // empty string and 0 in those places.
                if (contentType == 0)
                {
                    ChatModule.AddSpeechInfos(chatType, srcPlayerName, content, srcPlayerLevel, srcGuildName, vipLevel, career,
                                              countryID, srcPlayerAppendIcon, chatTime, nationID, string.Empty, string.Empty, 0);
                }
                else
                {
                    ChatModule.AddSpeechInfos(chatType, srcPlayerName, content, srcPlayerLevel, srcGuildName, vipLevel, career,
                                              countryID, srcPlayerAppendIcon, chatTime, nationID, string.Empty, equipInfo, activateFlags);
                }
            }
        }
    }

    /// <summary>
    /// Requires a non-null view but adds the speaker entry through the static
    /// SystemText.AddSpeaker, not through the view. Null or empty text is ignored.
    /// </summary>
    static void OnMsgTrumpet(PanelLogic view, params object[] args)
    {
        if (view == null)
        {
            return;
        }
        if (args != null && args.Length >= 1)
        {
            string tips = args[0] as string;
            if (string.IsNullOrEmpty(tips))
            {
                return;
            }

            SystemText.AddSpeaker(new SystemText.SpeakerInfo(tips, SystemText.SpeakerType.Normal));
        }
    }

    /// <summary>
    /// Panel callback for ordinary broadcasts. It acts only when the view is a SystemText and the
    /// first argument is non-empty text.
    /// </summary>
    static void OnMsgBorad(PanelLogic view, params object[] args)
    {
        if (view == null)
        {
            return;
        }
        if (args != null && args.Length >= 1)
        {
            SystemText panel = view as SystemText;
            string tips = args[0] as string;
            if (panel != null && !string.IsNullOrEmpty(tips))
            {
                panel.AddBroadText(tips, string.Empty, SystemText.BroadcastType.Normal);
            }
        }
    }

    static void OnMsgNormalTip(PanelLogic view, params object[] args)
    {
        if (view == null)
        {
            return;
        }
        if (args != null && args.Length >= 1)
        {
            SystemText panel = view as SystemText;
            string tips = args[0] as string;
            // Unlike the other callbacks, this one rejects only null, so an empty string still
            // reaches AddImportantBroadText.
            if (panel != null && tips != null)
            {
                panel.AddImportantBroadText(tips);
            }
        }
    }

    /// <summary>
    /// Like OnMsgTrumpet, this checks the view but writes through the static SystemText.AddSysText.
    /// </summary>
    static void OnMsgSysFunc(PanelLogic view, params object[] args)
    {
        if (view == null)
        {
            return;
        }
        if (args != null && args.Length >= 1)
        {
            string tips = args[0] as string;
            if (string.IsNullOrEmpty(tips))
            {
                return;
            }

            SystemText.AddSysText(tips);
        }
    }

    /// <summary>
    /// Callback for great broadcasts, with the same checks as OnMsgBorad.
    /// </summary>
    static void OnMsgGreatBoard(PanelLogic view, params object[] args)
    {
        if (view == null)
        {
            return;
        }

        if (args != null && args.Length >= 1)
        {
            SystemText panel = view as SystemText;
            string tips = args[0] as string;
            if (panel != null && !string.IsNullOrEmpty(tips))
            {
                panel.AddGreatBroadText(tips);
            }
        }
    }

    static void OnMsgDanamicBoard(PanelLogic view, params object[] args)
    {
        if (view == null)
        {
            return;
        }

        if (args != null && args.Length >= 1)
        {
            SystemText panel = view as SystemText;
            string tips = args[0] as string;
            if (panel != null && !string.IsNullOrEmpty(tips))
            {
                // Unlike OnMsgBorad, this uses AddBroadcastText, which takes only the text and a
                // broadcast type.
                panel.AddBroadcastText(tips, SystemText.BroadcastType.Normal);
            }
        }
    }

    /// <summary>
    /// Decodes one stored chat-history line, whose layout differs from live chat. Content is always
    /// a wide string and there is no content-type slot. Level is always present. Guild, not
    /// Country, carries an int that is read into countryID, and only World carries a nation id.
    /// </summary>
    public static void OnMsgChatHistroyCallBack(int nid, VarList args)
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        int index = 0;
        ChatType chatType = (ChatType)args.GetInt32(index++);
        string content = args.GetWideStr(index++);
        string srcPlayerName = args.GetWideStr(index++);
        if (ObjectManager.mRole != null)
        {
            if (ObjectManager.mRole.blackListRecord.IsInBlackList(srcPlayerName))
            {
                return;
            }
        }

        int srcPlayerLevel = args.GetInt32(index++);
        string srcGuildName = args.GetWideStr(index++);
        string srcPlayerAppendIcon = args.GetString(index++);

        int career = args.GetInt32(index++);
        int vipLevel = args.GetInt32(index++);

        long chatTime = args.GetInt64(index++);
        int countryID = -1;
        if (chatType == ChatType.Guild)
        {
            countryID = args.GetInt32(index++);
        }
        else if (chatType == ChatType.Guild_System)
        {
            // Guild_System history treats content as a key with a counted argument list, as live
            // chat does.
            List<object> formatArgs = new List<object>();
            int argCount = args.GetInt32(index++);
            for (int i = 0; i < argCount; ++i)
            {
                formatArgs.Add(UtilTools.GetVarList(args, index++));
            }

            content = TextManager.GetString(content, formatArgs.ToArray());
        }

        if (!BlackNameInfo.IsBlackFriend(srcPlayerName))
        {
            int nationID = 0;
            if (chatType == ChatType.World)
            {
                nationID = args.GetInt32(index++);
            }
            if (chatType == ChatType.Country)
            {
                if (ObjectManager.mRole != null)
                {
                    nationID = ObjectManager.mRole.Nation;
                }
            }

            // History lines go to AddHistoryInfos and never carry equipment info.
            ChatModule.AddHistoryInfos(chatType, srcPlayerName, content, srcPlayerLevel, srcGuildName, vipLevel, career,
                                       countryID, srcPlayerAppendIcon, chatTime, nationID, string.Empty);
        }
    }

    /// <summary>
    /// 消息回调, 聊天展示物品栏
    /// </summary>
    public static void OnMsgChatEquipCallBack(string[] propArray)
    {
        // Slot 0 selects the tip. A value of 1 means equipment: the item id is read from slot 1,
        // the enchant base from slot 3, battle ability from slot 4 and four mount item ids from
        // slots 5 to 8, while slot 2 is not read. A value of 2 opens a plain item tip; any other
        // value does nothing.
        int index = UtilTools.IntParse(propArray[0]);
        string itemId = propArray[1];
        if (index == 1)
        {
            int enchantBasePack = 0, battleAbility = 0;
            enchantBasePack = UtilTools.IntParse(propArray[3]);
            battleAbility = UtilTools.IntParse(propArray[4]);
            List<ItemInfo> mountInfos = new List<ItemInfo>();
            mountInfos.Add(UtilsProp.GetItemInfo(propArray[5]));
            mountInfos.Add(UtilsProp.GetItemInfo(propArray[6]));
            mountInfos.Add(UtilsProp.GetItemInfo(propArray[7]));
            mountInfos.Add(UtilsProp.GetItemInfo(propArray[8]));
            // The `as` cast yields null when the item info is not an EquipItemInfo, and that null
            // is stored in itemInfo.
            EquipItemInfo packInfo = UtilsProp.GetItemInfo(itemId) as EquipItemInfo;
            var equipItem = new PackDataViewEquipmentItem
            {
                itemInfo = packInfo,
                battleAbility = battleAbility,
                mountInfos = mountInfos,
                enchantBasePack = enchantBasePack,
            };
            UIManager.CreatePanel<EquipTipPanel>(true, new object[] {
                equipItem, EquipTipPanel.OPENTYPE.CHAT, false,
            });
        }
        else if (index == 2)
        {
            ItemInfo itemInfo = UtilsProp.GetItemInfo(itemId);
            UIManager.CreatePanel<ItemTipPanel>(true, new object[] { itemInfo });
        }
    }

    /**
	*	获取DLC新年服装，部件礼包
	*/
    public static bool OnLogicGetDLCAward()
    {
        // Returns the bool result that SendCustom reports for this send.
        return GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DLC_MODULE,
            (int)MessageDefine.CSDLCAward.DLC_GET_AWARD);
    }

    /// <summary>
    /// 消息回调
    /// </summary>
    public static void OnMsgComposeResult(int nid, VarList args, object context)
    {
        // The arguments are ignored: every compose result shows the same fixed UI tip.
        SystemText.ShowNoneSystemText(TextManager.GetUIString("sys_info_tool_box_022"), true);
    }

    /// <summary>
    /// 回调
    /// </summary>
    public static void OnMsgGemComposeResult(int nid, VarList args, object context)
    {
        int index = 0;
        int composeResult = args.GetInt32(index++);
        // Only composeResult 1 carries an item id and count to show as picked up.
        if (composeResult == 1)
        {
            string itemId = args.GetString(index++);
            int cnt = args.GetInt32(index++);
            // When the role has no item-pick panel, the composed item is not shown.
            if (ObjectManager.mRole.mItemPickPanel)
            {
                ObjectManager.mRole.mItemPickPanel.AddItem(itemId, cnt, -1);
            }
        }
    }

    /// <summary>
    /// 请求合成宝石
    /// </summary>
    /// <param name="outputIdx">输出宝石索引</param>
    /// <param name="outputNum">输出宝石数量</param>
    /// <param name="costList">消耗列表</param>
    /// <param name="buyList">购买列表</param>
    public static void OnLogicComposeGem(int outputIdx, int outputNum,
        List<MessageDefine.JewelComposeInfo> costList, List<MessageDefine.JewelComposeInfo> buyList = null)
    {
        // The layout is output index, output count, cost count with index/number pairs, then buy
        // count with its pairs. A null list writes a count of 0, so a cost list of [(3,2)] and no
        // buy list sends [outputIdx, outputNum, 1, 3, 2, 0].
        VarList varlist = new VarList();
        varlist.AddInt(outputIdx);
        varlist.AddInt(outputNum);

        if (costList == null)
        {
            varlist.AddInt(0);
        }
        else
        {
            varlist.AddInt(costList.Count);

            for (int i = 0; i < costList.Count; ++i)
            {
                varlist.AddInt(costList[i].jewelIndex);
                varlist.AddInt(costList[i].jewelNum);
            }
        }

        if (buyList == null)
        {
            varlist.AddInt(0);
        }
        else
        {
            varlist.AddInt(buyList.Count);
            for (int i = 0; i < buyList.Count; ++i)
            {
                varlist.AddInt(buyList[i].jewelIndex);
                varlist.AddInt(buyList[i].jewelNum);
            }
        }
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_JEWELINLAY, (int)MessageDefine.C2S_JEWEL_SubMsg.C2S_JEWEL_SUBMSG_COMPOSE,
           varlist);
    }

    /// <summary>
    /// 请求等级封印合成
    /// </summary>
    /// <param name="curItemId">合成的道具ID</param>
    /// <param name="allNum">合成的总数</param>
    public static void OnLogicComposeItem(string curItemId, int allNum)
    {
        // Bound copies are used first: bindNum is the smaller of the owned bound count and allNum,
        // and the rest is sent as unbound. With 3 bound and allNum 5 it sends 3 and 2; with 8
        // bound it sends 5 and 0.
        int bindItemNum = Instance.Get<PackageDataView>().GetBindPackItemCountByItemId(curItemId);

        //绑定道具数量
        int bindNum = bindItemNum <= allNum ? bindItemNum : allNum;

        // This message carries no sub-message id; the item id comes first, followed by the bound
        // and unbound counts.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_LEVEL_LOCK, curItemId, bindNum, allNum - bindNum);
    }

    /// <summary>
    /// Overload for callers that already know the split. The fields are sent in the same order as
    /// the overload above.
    /// </summary>
    public static void OnLogicComposeItem(string curItemId, int bindNum, int unBindNum)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_LEVEL_LOCK, 
            curItemId, bindNum, unBindNum);
    }

    /// <summary>
    /// 诸神之赐消息回调
    /// </summary>
    public static void OnMsgDivineCallBack(int nid, VarList args, object content)
    {
        // Slot 0 is the sub-message id; ids other than the two handled below are ignored.
        int index = 0;
        int msgId = args.GetInt32(index++);

        switch ((MessageDefine.EmMsgS2C)msgId)
        {
            case MessageDefine.EmMsgS2C.DIVINE_SC_PICK_TREASURE_RSP:
                {
                    // A ret of 0 means success. Any other value is looked up by name in
                    // EmDivineResult, and that name is used as the system-string key for the
                    // failure tip.
                    int ret = args.GetInt32(index++);

                    var panel = UIManager.GetPanelScript<DivineWeaponPanel>();
                    //抽奖成功
                    if (ret == 0)
                    {
                        // On success, the next string is passed to DrawCallBack unchanged. Item
                        // id/count pairs follow until an empty id ends the list, so ids A and B
                        // with counts 1 and 5 give ["A,1", "B,5"].
                        string backBagInfo = args.GetString(index++);
                        var itemList = new List<string>();
                        while (true)
                        {
                            string itemId = args.GetString(index++);

                            if (string.IsNullOrEmpty(itemId))
                            {
                                break;
                            }
                            int itemCount = args.GetInt32(index++);
                            string itemInfo = string.Format("{0},{1}", itemId, itemCount);
                            itemList.Add(itemInfo);
                        }
                        if (panel != null)
                        {
                            panel.DrawCallBack(backBagInfo, itemList);
                        }
                    }
                    //抽奖失败
                    else
                    {
                        if (panel != null)
                        {
                            // The panel is told of the failure with a null bag string before the
                            // tip appears.
                            panel.DrawCallBack(null);
                        }
                        SystemText.ShowNoneSystemText(TextManager.GetSysString(
                            Enum.GetName(typeof(MessageDefine.EmDivineResult), ret)
                            ), true);
                    }
                    break;
                }
            case MessageDefine.EmMsgS2C.DIVINE_CS_TREASURE_LAST_RSP:
                {
                    // History is count-prefixed. Each entry holds a name, an item id, a count and
                    // an int64 time, and the list is sorted oldest first before the panel receives
                    // it.
                    int count = args.GetInt32(index++);
                    var list = new List<DivineHistory>();
                    for (int i = 0; i < count; ++i)
                    {
                        var history = new DivineHistory();
                        history.pName = args.GetWideStr(index++);
                        history.itemId = args.GetString(index++);
                        history.count = args.GetInt32(index++);
                        history.time = args.GetInt64(index++);
                        list.Add(history);
                    }

                    list = list.OrderBy(d => d.time).ToList();
                    var panel = UIManager.GetPanelScript<DivineWeaponPanel>();
                    if (panel != null)
                    {
                        panel.UpdateHistory(list);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// 进行抽奖
    /// </summary>
    /// <param name="count">抽奖次数 1次或者10次</param>
    public static void OnLogicLuckyDraw(int count)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DIVINE_WEAPON,
            (int)MessageDefine.EmMsgC2S.DIVINE_CS_PICK_TREASURE_REQ, count);
    }

    /// <summary>
    /// 请求历史记录
    /// </summary>
    public static void OnLogicHistoryReq()
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_DIVINE_WEAPON,
            (int)MessageDefine.EmMsgC2S.DIVINE_CS_TREASURE_LAST_REQ);
    }

    /// <summary>
    /// 附灵，注灵，升级，升阶 等消息回调
    /// </summary>
    public static void OnMsgEnchanting(int nid, VarList args, object context)
    {
        // Slot 0 is the MSGTYPE; types not listed are ignored. Only panels that are already open
        // are refreshed.
        int index = 0;
        MessageDefine.MSGTYPE type = (MessageDefine.MSGTYPE)args.GetInt32(index++);
        switch (type)
        {
            case MessageDefine.MSGTYPE.EQUIP_SOUL_INLAY:
                {
                    SoundControl.PlayUIAudio(131);
                    // Inlay refreshes the enchant view for the panel's selected equipment slot,
                    // then the equipment display, then the enchant effect.
                    if (UIManager.HasPanel<CharacterMainPanel>())
                    {
                        CharacterMainPanel panel = UIManager.GetPanelScript<CharacterMainPanel>();
                        panel.OnShowEnchanting(null, panel._mSelectedEquipIndex);
                        UIManager.GetPanelScript<CharacterMainPanel>().RefreshEquipmentDisplay();
                        panel.ShowEnchantEff();
                    }
                }
                break;
            case MessageDefine.MSGTYPE.EQUIP_SOUL_UP:
            case MessageDefine.MSGTYPE.EQUIP_SOUL_ADVANCE:
                {
                    // Upgrade and advance share one branch and differ only in the UI sound played.
                    if (type == MessageDefine.MSGTYPE.EQUIP_SOUL_ADVANCE)
                    {
                        SoundControl.PlayUIAudio(137);
                    }
                    else
                    {
                        SoundControl.PlayUIAudio(136);
                    }
                    if (UIManager.HasPanel<PerfusionPanel>())
                    {
                        UIManager.GetPanelScript<PerfusionPanel>().OnRefreshPerfusion(true);
                    }

                    if( UIManager.HasPanel<CharacterMainPanel>()) {
                        CharacterMainPanel panel = UIManager.GetPanelScript<CharacterMainPanel>();
                        panel.OnShowEnchanting(null, panel._mSelectedEquipIndex);
                    }
                }   
                    break;
        }
    }

    /// <summary>
    /// 请求附灵
    /// </summary>
    /// <param name="bagIndex">背包灵石</param>
    /// <param name="equipIndex">装备</param>
    public static void OnLogicEnchanting(int bagIndex, int equipIndex)
    {
        // Both indices follow the sub-message id, bag index first. OnMsgEnchanting handles
        // incoming messages of the EQUIP_SOUL_INLAY type.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SOUL_INLAY,
            (int)MessageDefine.MSGTYPE.EQUIP_SOUL_INLAY, bagIndex, equipIndex);
    }

    /// <summary>
    /// 请求注灵
    /// </summary>
    /// <param name="equipIndex">装备</param>
    /// <param name="args">索引</param>
    public static void OnLogicPerfusion(int equipIndex, VarList args)
    {
        // The caller's VarList is passed as a single argument after the equipment index.
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SOUL_INLAY,
            (int)MessageDefine.MSGTYPE.EQUIP_SOUL_UP, equipIndex, args);
    }

    /// <summary>
    /// 请求升阶
    /// </summary>
    /// <param name="equipIndex">装备index</param>
    public static void OnLogicUpEnchant(int equipIndex)
    {
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SOUL_INLAY,
            (int)MessageDefine.MSGTYPE.EQUIP_SOUL_ADVANCE, equipIndex);
    }

    public static void OnCastMessageCallback(int nid, VarList args, object context)
    {
        int index = 0;
        // Only code 1 shows the cast tip; other codes show nothing.
        int nCode = args.GetInt32(index++);

        if (nCode == 1)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("CastPanel_Tip"), true);
        }
    }
}
