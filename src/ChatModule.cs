/*
 * Keeps the client's chat state in static fields: one list per channel plus a combined list, a
 * queue of incoming messages, per-channel send cooldowns, channel on/off flags and GMCC notices.
 * AddSpeechInfos and AddSysInfos queue messages, and a repeating timer drains the queue into the
 * lists and the chat and main panels, then destroys itself until the next arrival restarts it.
 * SendMessage checks, filters and inserts link markup into outgoing text, sends it through
 * GameCommand and starts a cooldown for the current channel, which a shared one-second timer
 * counts down. Notices replay through timers until DelGMCCInfo removes them. Link clicks go to the
 * handler that Init registered for the link's leading type field.
 */
using System.Collections.Generic;
using Galletro.Client.Core;

public class ChatModule
{
    #region 日志数据

    /// <summary>
    /// Timer key for the queue-draining timer: CheckStartLimitBeat creates it only when absent, and
    /// OnDelayChatInfoU destroys it once the queue is empty.
    /// </summary>
    private const string TIMESPEECHKEY = "ChatManagerSpeech";
    /// <summary>
    /// Timer key for the one-second cooldown ticker shared by all channels; StartSendTimeDown
    /// creates it and SendBtnTimeDownCallBack destroys it once no channel is cooling down.
    /// </summary>
    private const string CHATPANELSENDBTNTIMEDOWN = "ChatPanelSendBtnTimeDown";
    #endregion
    
    /// <summary>
    /// Cap applied by AddChatInfo to every list: once a list holds 64 entries, index 0 is removed
    /// before a new entry is added.
    /// </summary>
    public const int MAXCHATITEMS = 64;
    /// <summary>
    /// SendMessage rejects longer text with a tip unless called with specialSend.
    /// </summary>
    public const int MAXINPUTLIMIT = 50;
    public const int MAXHISTORY = 64;

    public ChatModule()
    {
    }
    #region 所有聊天记录
    /// <summary>
    /// Team and Team_System share TeamListText, Guild and Guild_System share GuildListText, and
    /// types GetShowList does not list fall into ComplexListText, which also gets a copy of every
    /// message whose channel flag is on.
    /// </summary>
    private static List<ChatInfo> PrivateListText = new List<ChatInfo>();
    private static List<ChatInfo> SystemListText = new List<ChatInfo>();
    private static List<ChatInfo> WorldListText = new List<ChatInfo>();
    private static List<ChatInfo> CountriesListText = new List<ChatInfo>();
    private static List<ChatInfo> TeamListText = new List<ChatInfo>();
    private static List<ChatInfo> GuildListText = new List<ChatInfo>();
    private static List<ChatInfo> ComplexListText = new List<ChatInfo>();
    /// <summary>
    /// Keyed by NoticeID. AddGmccContent shows a notice only while its key is here, so removing the
    /// key silences any timer still firing for it.
    /// </summary>
    private static Dictionary<long, GMCCInfo> dicGMCC = new Dictionary<long, GMCCInfo>();
    #endregion
    #region  延时队列


    /// <summary>
    /// Messages wait here between arrival and the next tick of the TIMESPEECHKEY timer; the adders
    /// keep it near CHATINFOMAXLIMIT by dropping the oldest entry.
    /// </summary>
    private static Queue<ChatInfo> MaxChatCacheLimit = new Queue<ChatInfo>();
    #endregion

    #region 聊天内容中的链接单元
    /// <summary>
    /// Links waiting for the next SendMessage, which swaps each link's text for its markup and then
    /// clears the list.
    /// </summary>
    public static List<ChatUrl> mUrlList = new List<ChatUrl>();
    #endregion
    #region
    /// <summary>
    /// 缓冲区的最大数量
    /// 每秒限制显示
    /// </summary>
    public static float CHATINFOMAXLIMIT = 6.0f;
    public static bool bSetChannelToggle = false;
    #endregion
    #region
    //定时器
    private static float ChatInfoDelayTimer = 0.02f;
    /// <summary>
    /// Local second at which CheckPmpAddTimer last let a message through to the main panel; with
    /// lastAddPmpChat it throttles that forwarding.
    /// </summary>
    private static int ChatPmpDelayTimer = 0;
    private static ChatInfo lastAddPmpChat = null;
    #endregion

    #region
    public static string CurSelectRoleName = string.Empty;
    /// <summary>
    /// Decides where SendMessage sends, which cooldown entry StartSendTimeDown creates and which
    /// entry the send button countdown shows.
    /// </summary>
    public static ChatType CurChatChannel = ChatType.None;
    public static ChatType CurPmpVoiceChannel = ChatType.None;

    public static string curInputContent = string.Empty;
    public static string CurInputContent
    {
        set { ChatModule.curInputContent = value; }
        get { return ChatModule.curInputContent; }
    }
    public static ChatInfo speakerChatInfo = null;
    public static ChatInfo SpeakerChatInfo
    {
        get { return ChatModule.speakerChatInfo; }
        set { ChatModule.speakerChatInfo = value; }
    }
    private static bool havePrivateChat = false;
    public static bool HavePrivateChat
    {
        get { return ChatModule.havePrivateChat; }
        // Setting false also hides the friend private-chat marker on the main panel; setting true
        // only stores the flag, because OnDelayChatInfoU shows the marker itself.
        set
        {
            ChatModule.havePrivateChat = value;
            if (!ChatModule.havePrivateChat)
            {
                PlayerMainPanel playerMain = UIManager.GetPanelScript<PlayerMainPanel>();
                if (playerMain != null)
                {
                    playerMain.ShowFriendPrivateChat(false);
                }
            }
        }
    }
    private static bool bAutoPlayVoice = false;
    public static bool BAutoPlayVoice { get { return ChatModule.bAutoPlayVoice; } set { ChatModule.bAutoPlayVoice = value; } }
    private static ChatItem curVoicePlayingItem = null;
    public static ChatItem CurVoicePlayingItem { get { return curVoicePlayingItem; } 
        // The setter clears the play state of the item it replaces, so only the newly assigned
        // item keeps a playing display; assigning the same item again clears it.
        set { if (curVoicePlayingItem != null) { curVoicePlayingItem.SetVoicePlayState(false); } curVoicePlayingItem = value; } }

    private static bool bPmpVoiceOpen = false;
    public static bool BPmpVoiceOpen
    {
        get { return ChatModule.bPmpVoiceOpen; }
        set { ChatModule.bPmpVoiceOpen = value; }
    } 
        
    private static int worldLimitLevel = 0;
    private static int countryLimitLevel = 0;
    #endregion
    #region 聊天时间与冷却时间
    /// <summary>
    /// Channel to remaining cooldown seconds. A channel is in cooldown as long as it has an entry;
    /// the ticker iterates the keys through mList.
    /// </summary>
    private static DictionaryEx<ChatType, short> timeDic = new DictionaryEx<ChatType, short>();
    #endregion
    #region 表情
    /// <summary>
    /// Matches a brace pair around one to three non-whitespace characters, such as "{12}" or
    /// "{ab}"; GenerateExpressionCode replaces known codes found this way.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"{\S{1,3}}", System.Text.RegularExpressions.RegexOptions.Singleline);
    /// <summary>
    /// Twelve flags indexed by channel value: the text flag for a channel is at its type, and its
    /// voice flag at type + 6, as CheckChannelState reads them.
    /// </summary>
    private static bool[] chatOpenState = new bool[12];
    #endregion
    /// <summary>
    /// Filled once by GenerateChatExpressionCode from the comma-separated ChatExpressions config
    /// value.
    /// </summary>
    private static List<string> expressionCode = null;
    public static void AddSpeechInfos(ChatType type, string name, string text, int level, string guildName, int vip, int countryTitle,
                                      int guildTitle, string modelId, long time, int ination = 0, string targetName = "", string voiceID = "", int voiceDate = 0)
    {
        // The message is not shown right away: it is queued and shown on the next tick of the
        // timer that CheckStartLimitBeat makes sure is running.
        ChatInfo chatinfo = new ChatInfo();
        chatinfo.type = type;
        chatinfo.name = name;
        chatinfo.Level = level;
        chatinfo.text = text;
        chatinfo.GuildTitle = guildTitle;
        chatinfo.CountryTitle = countryTitle;
        chatinfo.vip = vip;
        chatinfo.time = time;
        chatinfo.targetName = targetName;
        chatinfo.nation = ination;
        chatinfo.modelId = modelId;
        chatinfo.VoiceID = voiceID;
        chatinfo.VoiceDate = voiceDate;
        //强制设置
        chatinfo.guildName = guildName;
        // With six entries already waiting, the oldest is dropped before this one is added, so a
        // seventh message within one tick pushes out the first.
        if (MaxChatCacheLimit.Count >= CHATINFOMAXLIMIT)
        {
            //说明缓冲队列已经超过系统设置的峰值，抛弃掉旧的消息记录
            MaxChatCacheLimit.Dequeue();
            MaxChatCacheLimit.Enqueue(chatinfo);

        }
        else
        {
            MaxChatCacheLimit.Enqueue(chatinfo);
        }
        CheckStartLimitBeat();
    }
    public static void AddSpeakerInfos(ChatType type, string name, string text, int level, string guildName, int vip, int countryTitle,
                                         int guildTitle, string modelId, int ination)
    {
        // One ChatInfo is reused and overwritten on each call, so only the latest speaker message
        // is kept; it skips the queue and goes straight to the chat panel and the speaker display.
        if (SpeakerChatInfo==null)
        {
            SpeakerChatInfo = new ChatInfo ();
        }
        SpeakerChatInfo.Level = level;
        SpeakerChatInfo.type = type;
        SpeakerChatInfo.name = name;
        SpeakerChatInfo.text = text;
        SpeakerChatInfo.guildName = guildName;
        SpeakerChatInfo.GuildTitle = guildTitle;
        SpeakerChatInfo.modelId = modelId;
        SpeakerChatInfo.nation = ination;
        SpeakerChatInfo.vip = vip;

        ChatPanel chatPanel = UIManager.GetPanelScript<ChatPanel>();
        if (chatPanel!=null)
        {
            chatPanel.AddSpeaker();
        }
        // The localized speaker format receives the sender name, then ":" and the text are
        // appended.
        string content = UtilTools.StringBuilder(string.Format(TextManager.GetUIString("ChatFormSpeakerNoTitle"), SpeakerChatInfo.name), ":", SpeakerChatInfo.text);
        SystemText.AddSpeaker(new SystemText.SpeakerInfo(content, SystemText.SpeakerType.Normal));

    }
    /// <summary>
    /// 添加一条系统消息类型记录
    /// </summary>
    /// <param name="text"></param>
    public static void AddSysInfos(ChatType type, string name, string text)
    {
        // System messages carry only type, sender and text, and are queued like speech messages.
        ChatInfo chatinfo = new ChatInfo(type, name, text, string.Empty, string.Empty,null);
        // Eviction here starts only when the queue holds more than CHATINFOMAXLIMIT entries, so
        // with six waiting it grows to seven before dropping the oldest.
        if (MaxChatCacheLimit.Count > CHATINFOMAXLIMIT)
        {
            //说明缓冲队列已经超过系统设置的峰值，抛弃掉旧的消息记录
            MaxChatCacheLimit.Dequeue();
            MaxChatCacheLimit.Enqueue(chatinfo);
        }
        else
        {
            MaxChatCacheLimit.Enqueue(chatinfo);
        }
        CheckStartLimitBeat();
    }

    /// <summary>
    /// 添加一条聊天记录
    /// </summary>
    public static void AddHistoryInfos(ChatType type, string name, string text, int level, string guildName, int vip, int countryTitle,
                                        int guildTitle, string modelId, long time,int nation, string targetName = "")
    {
        // History entries skip the queue and timer: they go straight into the open chat panel and
        // the lists, with no main panel forwarding, voice or private-chat handling.
        ChatInfo chatinfo = new ChatInfo();
        chatinfo.type = type;
        chatinfo.name = name;
        chatinfo.text = text;
        chatinfo.Level = level;
        //强制设置
        chatinfo.guildName = guildName;
        chatinfo.GuildTitle = guildTitle;
        chatinfo.modelId = modelId;
        chatinfo.targetName = targetName;
        chatinfo.nation = nation;
        chatinfo.CountryTitle = countryTitle;
        chatinfo.vip = vip;
        chatinfo.time = time;
        AddInfoToChatPanel(chatinfo);
        AddChatInfo(chatinfo);
    }
    public static void AddGMCCInfos(GMCCInfo info)
    {
        // A notice whose NoticeID is already known is ignored.
        if (dicGMCC.ContainsKey(info.NoticeID) == false)
        {
            dicGMCC.Add(info.NoticeID, info);
            // BLoop of zero or less repeats the notice every DTime until DelGMCCInfo removes it; a
            // positive BLoop counts down a fixed number of repeats in StartDealyTimer.
            if (info.BLoop <= 0)
            {
                // A positive StartDTime delays the first display by that amount; otherwise the
                // notice is shown at once.
                if (info.StartDTime>0)
                {
                    // The delay timer key adds a suffix to the NoticeID, so it differs from the
                    // repeat timer key, which is the bare NoticeID that DelGMCCInfo destroys.
                    TimerManager.AddDelayTimer(info.NoticeID + "GmccLoopDealy", info.StartDTime,StartDealyLoopTimer, info);  
                }
                else
                {
                    StartDealyLoopTimer(info); 
                }
                    
            }
            else
            {
                if (info.StartDTime > 0)
                {
                    TimerManager.AddDelayTimer(info.NoticeID + "GmccNoramlDealy", info.StartDTime, StartDealyTimer, info);   
                }
                else
                {
                    StartDealyTimer(info);    
                }
                
            }
        }

    }

    private static void StartDealyLoopTimer(params object[] args)
    {
        // Shows the notice once, then repeats it every DTime for as long as the timer named by its
        // NoticeID exists.
        GMCCInfo info = args[0] as GMCCInfo;
        AddGmccContent(info);
        TimerManager.AddTimerRepeat(info.NoticeID.ToString(), info.DTime, (subargs) =>
        {
            AddGmccContent(info);
        });   
    }

    private static void StartDealyTimer(params object[] args)
    {
        // Shows the notice once, then each tick reads BLoop and then decrements it. With BLoop 2:
        // immediate show, tick 1 shows (BLoop 1), tick 2 shows (BLoop 0), tick 3 destroys the
        // timer, so three displays in all.
        GMCCInfo info = args[0] as GMCCInfo;
        AddGmccContent(info);
        TimerManager.AddTimerRepeat(info.NoticeID.ToString(), info.DTime, (subargs) =>
                 {
                     // Works on the same GMCCInfo stored in dicGMCC, so the decrement changes the
                     // stored notice.
                     GMCCInfo gmcc = args[0] as GMCCInfo;
                     if (gmcc.BLoop-- <= 0)
                     {
                         TimerManager.Destroy(gmcc.NoticeID.ToString());
                     }
                    else
                    {
                        AddGmccContent(gmcc);
                    }
                 }
        , info);
    }

    private static void AddGmccContent(GMCCInfo info)
    {
        // The notice type picks the display: top broadcast, horn speaker line or center system
        // text; EM_NOTICE_INDEX shows nothing and other types are only logged.
        if (dicGMCC.ContainsKey(info.NoticeID))
        {
            switch ((EmNoticeType)info.Type)
            {

                case EmNoticeType.EM_NOTICE_TYPE_TOP:
                    SystemText.AddBroadcast(info.Content);
                    break;
                case EmNoticeType.EM_NOTICE_TYPE_HORN:
                    SystemText.AddSpeaker(new SystemText.SpeakerInfo(info.Content, SystemText.SpeakerType.Gmcc));
                    break;
                case EmNoticeType.EM_NOTICE_TYPE_CENTER:
                    SystemText.AddSysText(info.Content);
                    break;
                case EmNoticeType.EM_NOTICE_INDEX:
                    break;
                default:
                    {
                        LogSystem.Log("没有相应的 GMCC公告类型");
                        break;
                    }
            }
        }
    }

    public static void DelGMCCInfo(long id)
    {
        // An unknown id does nothing; otherwise the repeat timer named by the id is destroyed and
        // the notice removed, which also stops display from any timer that still fires.
        if (dicGMCC.ContainsKey(id))
        {
            if (TimerManager.IsHaveTimer(id.ToString()))
            {
                TimerManager.Destroy(id.ToString());
            }
            dicGMCC.Remove(id);
        }
    }
    #region 聊天数据的管理
    private static void CheckStartLimitBeat()
    {
        // Messages that arrive before the next tick share the one running timer, which ticks every
        // ChatInfoDelayTimer seconds.
        if (!TimerManager.IsHaveTimer(TIMESPEECHKEY))
        {
            TimerManager.AddTimerRepeat(TIMESPEECHKEY, ChatModule.ChatInfoDelayTimer, OnDelayChatInfoU);
        }
    }
    /// <summary>
    ///延时处理聊天消息队列接口
    /// </summary>
    /// <param name="args"></param>
    private static void OnDelayChatInfoU(params object[] args)
    {
        // The whole queue is drained in one tick, after which the timer destroys itself; the next
        // queued message restarts it through CheckStartLimitBeat.
        while (MaxChatCacheLimit.Count > 0)
        {
            ChatInfo cInfo = MaxChatCacheLimit.Dequeue();
            AddChatInfo(cInfo);
            AddInfoToChatPanel(cInfo);
            // Only World, Country, Guild and Team messages can reach the main panel, and only when
            // the CheckPmpAddTimer throttle lets them through.
            if (cInfo.type == ChatType.World || cInfo.type == ChatType.Country || cInfo.type == ChatType.Guild || cInfo.type == ChatType.Team)
            {
                if (CheckPmpAddTimer(cInfo))
                {
                    AddInfoToMainPanel(cInfo);
                }
            }
            // Team text messages without a voice id also appear as a barrage line, with the sender
            // in the team color, and as a speech line on the member's entry.
            if (cInfo.type == ChatType.Team && string.IsNullOrEmpty(cInfo.VoiceID) &&string.IsNullOrEmpty(cInfo.VoiceID))
            {
                SystemText.AddBarrage(string.Format("<color=#F8835A>{0}</color>:{1}", cInfo.name, cInfo.text));
                ObjectManager.mRole.mPlayerMainPanel.SetMemberSpeak(cInfo.name, cInfo.text);
            }
            // The flag is rewritten for every message, so the last message in the batch decides
            // it; it is true only for someone else's Team voice message while auto-play is on.
            if (bAutoPlayVoice && !string.IsNullOrEmpty(cInfo.VoiceID) && cInfo.name != ObjectManager.mRole.Name && cInfo.type == ChatType.Team)
            {
                UnityEngine.Debug.LogFormat("bAutoPlayVoice:{0}\tvoice id:{1}\tchat name:{2}\tchat type:{3}", bAutoPlayVoice, cInfo.VoiceID, cInfo.name, cInfo.type);
                GVoiceModule.bAutoPlay = true;
            }
            else
            {
                GVoiceModule.bAutoPlay = false;
            }
            // A private message selects its reply target: targetName, which SendMessage sets on
            // the local echo of an outgoing message, or else the sender's name.
            if (cInfo.type == ChatType.Private && ObjectManager.mRole != null)
            {
                ChatModule.HavePrivateChat = true;
                if (!string.IsNullOrEmpty(cInfo.targetName))
                    ChatModule.CurSelectRoleName = cInfo.targetName;
                else
                    ChatModule.CurSelectRoleName = cInfo.name;

                ChatPanel chatPanel = UIManager.GetPanelScript<ChatPanel>();
                if (chatPanel != null)
                {
                    // When the chat panel is open but on another channel, a red point is shown; on
                    // the private channel its mask bar is refreshed. With no chat panel the main
                    // panel shows the friend private-chat marker.
                    if (ChatModule.CurChatChannel != ChatType.Private)
                    {
                        chatPanel.UpdateRedPointState();
                    }
                    else
                    {
                        chatPanel.ChangeChatMaskBarState(ChatModule.CurChatChannel);
                    }
                }
                else
                {
                    PlayerMainPanel playerMain = UIManager.GetPanelScript<PlayerMainPanel>();
                    if (playerMain != null)
                    {
                        playerMain.ShowFriendPrivateChat(true);
                    }
                }
            }
        }
        // Runs only after the queue is empty, so nothing queued during this tick is left without a
        // timer.
        TimerManager.Destroy(ChatModule.TIMESPEECHKEY);
    }
    private static void AddChatInfo(ChatInfo info)
    {
        // A message goes into its own channel list (never for Complex type) and, if that channel's
        // text flag is on, into the combined list; each list is capped at MAXCHATITEMS and keeps a
        // given instance only once.
        List<ChatInfo> showList = ChatModule.GetShowList(info.type);
        if (info.type != ChatType.Complex)
        {
            if (showList.Count >= MAXCHATITEMS)
            {
                ChatInfo oldInfo = showList[0];
                showList.Remove(oldInfo);
            }
            if (!showList.Contains(info))
            {
                showList.Add(info);
            }
        }
        // Messages from switched-off channels stay in their own list but do not reach the combined
        // list.
        if (!CheckChannelState((int)info.type,false))
            return;
        showList = ChatModule.GetShowList(ChatType.Complex);
        if (showList.Count >= MAXCHATITEMS)
        {
            ChatInfo oldestInfo = showList[0];
            showList.Remove(oldestInfo);
        }
        if (!showList.Contains(info))
        {
            showList.Add(info);
        }
    }
    /// <summary>
    /// Orders ascending by time; GetShowList uses it to sort the World list.
    /// </summary>
    private static int CampareWorldChatInfo(ChatInfo c1, ChatInfo c2)
    {
        return c1.time.CompareTo(c2.time);
    }
    private static void AddInfoToChatPanel(ChatInfo info)
    {
        // Nothing is shown when the chat panel is closed; the lists still hold the record for when
        // it opens.
        ChatPanel pChat = UIManager.GetPanelScript<ChatPanel>();
        if (pChat != null)
        {
            pChat.Add(info, true);
        }
    }
    private static void AddInfoToMainPanel(ChatInfo info)
    {
        PlayerMainPanel playerMain = UIManager.GetPanelScript<PlayerMainPanel>();
        if (playerMain != null)
        {
            playerMain.AddChat(info);
        }
    }

    public static List<ChatInfo> GetShowList(ChatType type)
    {
        switch (type)
        {
            case ChatType.Private:
                return ChatModule.PrivateListText;
            case ChatType.World:
                // The World list is sorted by time on every call, including the calls made from
                // AddChatInfo, so its first entry is the oldest by time when eviction removes it;
                // List.Sort is not stable, so entries with equal times may change order.
                WorldListText.Sort(ChatModule.CampareWorldChatInfo);
                return ChatModule.WorldListText;
            case ChatType.System:
                return ChatModule.SystemListText;
            case ChatType.Team:
            case ChatType.Team_System:
                return ChatModule.TeamListText;
            case ChatType.Country:
                return ChatModule.CountriesListText;
            case ChatType.Guild:
            case ChatType.Guild_System:
                return ChatModule.GuildListText;
            case ChatType.Complex:
                return ChatModule.ComplexListText;
            default:
                return ChatModule.ComplexListText;
        }
    }

    public static void ClearShowList()
    {
        // Resets every list, the speaker message, the private target and the cooldown map; setting
        // HavePrivateChat to false also hides the main panel marker.
        ChatModule.PrivateListText.Clear();
        ChatModule.SystemListText.Clear();
        ChatModule.TeamListText.Clear();
        ChatModule.CountriesListText.Clear();
        ChatModule.GuildListText.Clear();
        ChatModule.WorldListText.Clear();
        ChatModule.ComplexListText.Clear();
        SpeakerChatInfo = null;
        CurSelectRoleName = string.Empty;
        HavePrivateChat = false;
        timeDic.Clear();
        if (TimerManager.IsHaveTimer(CHATPANELSENDBTNTIMEDOWN) == false)
            TimerManager.Destroy(CHATPANELSENDBTNTIMEDOWN);
    }
    #endregion

    #region 辅助方法
    public static string GetChannelNameString(ChatType type)
    {
        // Types not listed, such as Guild and Complex, get "World"; only Guild_System gives
        // "Faction".
        switch (type)
        {
            case ChatType.Private:
                return "Private";
            case ChatType.World:
                return "World";
            case ChatType.System:
                return "System";
            case ChatType.Team:
            case ChatType.Team_System:
                return "Team";
            case ChatType.Country:
                return "Country";
            case ChatType.Guild_System:
                return "Faction";
            default:
                return "World";
        }
    }
    /// <summary>
    /// 打开聊天按钮列表
    /// </summary>
    /// <param name="info"></param>
    public static void OpenChatButtonList(ChatInfo info)
    {
        // An open panel shows the list directly; otherwise the panel is created with the open type
        // and the message as arguments.
        ChatPanel panel = UIManager.GetPanelScript<ChatPanel>();
        if (panel != null)
        {
            panel.ShowButtonList(info);
        }
        else
        {
            UIManager.CreatePanel< ChatPanel>( true, MessageDefine.ChatOpenType.openButtonList,info);
        }
    }
    /// <summary>
    /// 打开聊天面板，并自动跳转到对应频道
    /// </summary>
    /// <param name="roleName"></param>
    public static void OpenChatForPrivate(string roleName)
    {
        // The target is set first, so the created panel opens with CurSelectRoleName already
        // chosen.
        SetPrivateChatName(roleName);
        UIManager.CreatePanel<ChatPanel>(true, MessageDefine.ChatOpenType.forPrivateChat);

    }
    /// <summary>
    /// 开始发送消息后的计时，以及开始按钮的倒计时动作
    /// </summary>
    /// <returns></returns>
    public static void StartSendTimeDown()
    {
        // The ticker is shared by all channels and only started if it is not already running.
        if (TimerManager.IsHaveTimer(ChatModule.CHATPANELSENDBTNTIMEDOWN) == false)
            TimerManager.AddTimerRepeat(ChatModule.CHATPANELSENDBTNTIMEDOWN, 1.0f, SendBtnTimeDownCallBack);
        // The cooldown length in seconds comes from the config entry named "Chat" followed by the
        // current channel; a value of 0 starts no button countdown.
        int SendTime = UtilTools.IntParse(GameConfigManager.GetConfigDataById(UtilTools.StringBuilder("Chat", CurChatChannel)));
        ChatPanel chatPanel = UIManager.GetPanelScript<ChatPanel>();
        if (chatPanel != null && SendTime != 0)
            chatPanel.StartSenBtnTimeDown(SendTime);
        // The value stored is one less than the length because the ticker removes an entry only
        // once it drops below zero: a length of 5 stores 4, shown as 4, 3, 2, 1, 0 and removed on
        // the fifth tick. An entry already present is not reset by another send.
        if(timeDic.ContainsKey(CurChatChannel) == false)
            timeDic.Add(CurChatChannel, (short)(SendTime - 1));
    }

    private static void SendBtnTimeDownCallBack(params object[] args)
    {
        // Every cooling channel loses one second per tick; for the current channel the value
        // before the decrement is passed to the open panel.
        for (int i = 0; i < timeDic.mList.Count; i++)
        {
            if (timeDic.mList[i] == CurChatChannel)
            {
                ChatPanel chatPanel = UIManager.GetPanelScript<ChatPanel>();
                if (chatPanel != null)
                    chatPanel.UpdateSendBtnTimeDown(timeDic[timeDic.mList[i]]--);
                else timeDic[timeDic.mList[i]]--;
            }
            else timeDic[timeDic.mList[i]]--;
            // An entry that dropped below zero ends that channel's cooldown, and the panel's
            // countdown is cleared if it is the current channel.
            if (timeDic[timeDic.mList[i]] < 0)
            {
                if(timeDic.mList[i] == CurChatChannel)
                {
                    ChatPanel panel =  UIManager.GetPanelScript<ChatPanel>();
                    if (panel != null)
                        panel.DelSendBtnTimeDown();
                }
                timeDic.Remove(timeDic.mList[i]);
            }
        }
        // Once no channel is cooling down, the ticker stops until the next send starts it again.
        if (timeDic.Count == 0)
        {
            TimerManager.Destroy(CHATPANELSENDBTNTIMEDOWN);
        }
    }
    /// <summary>
    /// 是否在发送间隙
    /// </summary>
    /// <returns></returns>
    public static bool CheckTalkCD(int type)
    {
        // True from a send until the ticker removes the channel's entry.
        if (timeDic != null)
            return timeDic.ContainsKey((ChatType)type);
        else
            return false;
    }

    public static short GetTimeDown(ChatType type)
    {
        // Returns -1 when the channel has no cooldown entry.
        if (timeDic.ContainsKey(type))
            return timeDic[type];
        else
            return -1;
    }

    public static short GetTimeDown()
    {
        if (timeDic.ContainsKey(CurChatChannel))
            return timeDic[CurChatChannel];
        else
            return -1;
    }
    /// <summary>
    /// 获取频道对应索引
    /// </summary>
    /// <returns></returns>
    public static int GetChannelIndex(ChatType type)
    {
        // Unlisted types return 0, the same index as World.
        switch (type)
        {

            case ChatType.World:
                return 0;
            case ChatType.Country:
                return 1;
            case ChatType.Guild:
            case ChatType.Guild_System:
                return 2;
            case ChatType.Team:
            case ChatType.Team_System:
                return 3;
            case ChatType.Private:
                return 4;
            case ChatType.System:
                return 5;
            case ChatType.Complex:
                return 6;
            default:
                return 0;
        }
    }

    /// <summary>
    /// 获取频道对应的常规索引
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static int GetChannelNoramlIndex(ChatType type)
    {
        // Uses a different order from GetChannelIndex; Private and every unlisted type, Complex
        // included, return 0.
        switch (type)
        {
            case ChatType.World:
                return 2;
            case ChatType.Country:
                return 1;
            case ChatType.Guild:
            case ChatType.Guild_System:
                return 4;
            case ChatType.Team:
            case ChatType.Team_System:
                return 5;
            case ChatType.Private:
                return 0;
            case ChatType.System:
                return 3;
            default:
                return 0;
        }
    }

    //获取聊天频道对应色值
    public static string GetChannelColor(ChatType type)
    {
        // Hex colors for rich text; the Team color is the one used for the sender name in team
        // barrage lines.
        switch (type)
        {

            case ChatType.World:
                return "#E2A63F";
            case ChatType.Country:
                return "#6ECDD1";
            case ChatType.Guild:
                return "#B05CE5";
            case ChatType.Team:
                return "#F8835A";
            case ChatType.Private:
                return "#EB6BCB";
            case ChatType.System:
                return "#DC2C10";
            default:
                return "#EEEBE9";
        }
    }
    /// <summary>
    /// 生成私聊正文
    /// </summary>
    /// <returns></returns>
    public static string GetFormatPrivateContent(string content, bool from = true)
    {
        // from selects the incoming or outgoing private format; content fills its first slot.
        return from ? string.Format(TextManager.GetUIString("ChatFormatPrivateChatFrom"), content) : string.Format(TextManager.GetUIString("ChatFormatPrivateChatTo"), content);
    }
    /// <summary>
    /// 生成表情标签
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    public static string GenerateExpressionCode(string text, int expressSize, float expressWidth)
    {
        // Matches are collected from the original text before any replacement. For "{12}" the
        // first brace is at 0 and the closing one at 3, so Substring(1, 2) yields "12"; a code in
        // the configured list becomes the formatted tag with size twice and width, and any other
        // match is left as it was.
        ChatModule.GenerateChatExpressionCode();
        foreach (System.Text.RegularExpressions.Match strT in regex.Matches(text))
        {
            string strTag = strT.Groups[0].Value;
            int s = strTag.IndexOf('{');
            int e = strTag.IndexOf('}');
            string emojiCode = string.Empty;
            string replace = string.Empty;
            if (!ExpressionCode.Contains(strTag.Substring(s + 1, e - 1)))
            {
                replace = strTag;
            }
            else
            {
                emojiCode = strTag.Substring(s + 1, e - 1);
                replace = string.Format(TextManager.GetUIString("ChatFormatExpressionCode"),
                                        emojiCode, expressSize, expressSize, expressWidth);
            }
            // Replace swaps every occurrence of this tag at once.
            text = text.Replace(strTag, replace);
        }
        return text;

    }
    public static string GetChannelName(int type)
    {
        // Localized tab label: Country uses the camp key, Team_System shares the System label, and
        // unlisted types such as Complex give an empty string.
        switch (type)
        {

            case (int)ChatType.Private:
                return TextManager.GetUIString("Chat_BtnPrivate");
            case (int)ChatType.Country:
                return TextManager.GetUIString("Chat_BtnCamp");
            case (int)ChatType.System:
                return TextManager.GetUIString("Chat_BtnSystem");
            case (int)ChatType.Guild:
                return TextManager.GetUIString("Chat_BtnGuild");
            case (int)ChatType.Guild_System:
                return TextManager.GetUIString("Chat_BtnGuildSystem");
            case (int)ChatType.Team_System:
                return TextManager.GetUIString("Chat_BtnSystem");
            case (int)ChatType.Team:
                return TextManager.GetUIString("Chat_BtnTeam");
            case (int)ChatType.World:
                return TextManager.GetUIString("Chat_BtnWorld");
        }
        return string.Empty;
    }
    public static void SetPrivateChatName(string playerName)
    {
        // Also refreshes the open panel's mask bar so it shows the new target for the current
        // channel.
        CurSelectRoleName = playerName;
        ChatPanel panel = UIManager.GetPanelScript<ChatPanel>();
		if ( panel != null )
		{
			panel.ChangeChatMaskBarState( CurChatChannel );
		}
    }
    public static void SendMessage(string text,bool specialSend = false)
    {
        // Empty or null text is ignored.
        if (string.IsNullOrEmpty(text))
            return;
		// A leading "/" sends the rest as a GM command; that branch skips filtering, links and the
		// cooldown.
		if ( text.StartsWith("/") == true )
		{
			GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GM, WideStr.Make(text.Substring(1)));
		}
		else
		{
            if (specialSend == false)
            {
                // check
                int level = ObjectManager.mRole.mLevel;
                // The level check applies only to Country, World and Guild; CanSpeek(false) skips
                // the nation test.
                switch (CurChatChannel)
                {
                    case ChatType.Country:
                    case ChatType.World:
                    case ChatType.Guild:
                        if (CanSpeek(false) == false)
                        {
                            SystemText.ShowNoneSystemText(TextManager.GetUIString("ChatTip_CanNotSpeak"),true);
                            return;
                        }
                        break;
                    default:
                        break;
                }
                if (text.Length > ChatModule.MAXINPUTLIMIT)
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("ChatTipWorldCountMore"), true);
                    return;
                }
            }
            // Newlines are removed before filtering, so the text goes out as one line.
            if (text.IndexOf("\n") > -1)
            {
                text = text.Replace("\n", string.Empty);
            }
            // FilterWords may change the text in place through ref, so link search below runs on
            // the filtered text.
            FilterManager.FilterWords(ref text);
            //添加链接
            string linkedText = string.Empty;
            string textWithLinks = string.Empty;
            int linkEnd = 0;
            // Links are substituted in the order they sit in mUrlList, and each search starts just
            // after the previous match. Link text missing from the message is skipped.
            for (int i = 0; i < mUrlList.Count; i++)
            {
                linkEnd = text.IndexOf(mUrlList[i].mText);
                if (linkEnd < 0)
                    continue;
                // For "buy [Sword] now" with one link "[Sword]": the match starts at 4, linkEnd
                // becomes 11, "buy [Sword]" is added with the markup in place of the link text and
                // " now" remains for the next search.
                linkEnd += mUrlList[i].mText.Length;
                linkedText = text.Substring(0, linkEnd);
                linkedText = linkedText.Replace(mUrlList[i].mText,mUrlList[i].ToString());
                textWithLinks += linkedText;
                if (linkEnd + 1 < text.Length)
                {
                    text = text.Substring(linkEnd);
                }
                else
                {
                    text = string.Empty;
                }
            }
            textWithLinks += text;
            // Pending links are cleared after each send, so they never carry over to the next
            // message.
            mUrlList.Clear();
            // TrimStart with an empty character array removes leading white space.
            textWithLinks = textWithLinks.TrimStart(new char[] { });
			if (CurChatChannel == ChatType.Private)
			{

             // A blacklisted target gets only a tip; nothing is sent.
             if (ObjectManager.mRole.blackListRecord.IsInBlackList(CurSelectRoleName) == true)
             {
                SystemText.ShowNoneSystemText(TextManager.GetSysString("can_not_chatwith_blacklist"), true);
             }
				else if (string.IsNullOrEmpty(textWithLinks) == false && string.IsNullOrEmpty(CurSelectRoleName) == false)
				{
						// The private payload is channel, 0, text and target name, all strings
						// sent as wide strings.
						GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CHAT, new object[] { (int)ChatModule.CurChatChannel, 0, WideStr.Make(textWithLinks), WideStr.Make(CurSelectRoleName) });
						Galletro.Client.Logic.Game game = Instance.Get<Galletro.Client.Logic.Game>();
						IGameObject obj = game.GetCore().GetCurrentPlayer();
						string playName = string.Empty;
						string resource = string.Empty;
						int vipLv = 0;
						// Name, VIP level and resource come from the current player object and
						// stay empty or 0 if there is none.
						if (obj != null)
						{
							obj.QueryPropWideStr("Name", ref playName);
							obj.QueryPropInt("VipLevel", ref vipLv);
							obj.QueryPropString("Resource", ref resource);
						}
						if( ObjectManager.mRole!= null )
						{
							// The message is echoed locally with the target as targetName, so when
							// the queue drains, CurSelectRoleName stays on the person written to.
							ChatModule.AddSpeechInfos(ChatModule.CurChatChannel, playName , textWithLinks, ObjectManager.mRole.mLevel, ObjectManager.mRole.GuildName,vipLv, 0, 0, resource, UtilTools.GetTotleSeconds(), 0, CurSelectRoleName);
						}
				}
				else
				{
					SystemText.ShowNoneSystemText(TextManager.GetUIString("ChatTipNoPrivateTarget"),true);
				}
			}
			else if (ChatModule.CurChatChannel == ChatType.Complex)
			{
				// The combined channel has no send target of its own, so its messages go out as
				// World.
				GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CHAT, new object[] { (int)ChatType.World, 0, WideStr.Make(textWithLinks) });
			}
			else
			{
				GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CHAT, new object[] { (int)ChatModule.CurChatChannel, 0, WideStr.Make(textWithLinks)});
			}
			// Runs after every non-GM branch, including a private send refused for a blacklisted
			// or missing target.
			ChatModule.StartSendTimeDown();
		}
    }

    /// <summary>
    /// 聊天系统调试命令
    /// </summary>
    private static void DebugCommand(string strText)
    {
        // extend command
        string[] words = strText.Split(' ');
        if (words.Length < 1)
            return;
        if (words[1] == "ShowView")
        {
            if (string.IsNullOrEmpty(words[2]))
                return;
        }
        else if (words[1] == "pcache")
        {
            CacheObjects.Print();
        }
        else
        {
            if (words[1] == "Share")
            {
            }
            else if (words[1] == "log")
            {
                LogSystem.TraceAllLine();
            }
            else if (words[1] == "Log")
            {
                HurtOutPut.Instance.log = true;
            }
            else if (words[1] == "gm")
            {
                string gmFile = UnityEngine.Application.dataPath + "/../gmFile.txt";
                if (System.IO.File.Exists(gmFile))
                {
                    System.IO.FileStream pFileStream = new System.IO.FileStream(gmFile, System.IO.FileMode.Open);
                    if (pFileStream != null)
                    {
                        System.IO.StreamReader pStreamReader = new System.IO.StreamReader(pFileStream);
                        if (pStreamReader != null)
                        {
                            while (true)
                            {
                                // Lines are read until the first empty line or the end of the
                                // file; each is sent as a GM command without its first character.
                                string line = pStreamReader.ReadLine();
                                if (string.IsNullOrEmpty(line))
                                {
                                    break;
                                }
                                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GM, WideStr.Make(line.Substring(1)));
                            }
                            pStreamReader.Close();
                        }
                        pFileStream.Close();
                    }
                }
            }
            else if (words[1] == "pt")
            {
                Galletro.Client.Core.Instance.Print();
            }
            else if (words[1] == "Q1")
            {
                SystemSetting.ImageQuality = GameQuality.LOW;
            }
            else if (words[1] == "Q2")
            {
                SystemSetting.ImageQuality = GameQuality.MIDDLE;
            }
            else if (words[1] == "Q3")
            {
                SystemSetting.ImageQuality = GameQuality.HIGH;
            }
            else if (words[1] == "CG" && words[2] == "fps")
            {
            }
        }
    }
    #endregion
    /// <summary>
    /// 返回当前聊天频道控制状态大小
    /// </summary>
    /// <returns></returns>
    public static int ChatStateArrLength
    {
        get
        {
            // Twelve flags: six text flags and six voice flags.
            return chatOpenState.Length;
        }
    }
    /// <summary>
    /// 查询频道是否开启
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static bool CheckChannelState(int type)
    {
        // Indexes outside the array are treated as open.
        if (type >= 0 && type < chatOpenState.Length)
            return chatOpenState[type];
        else
            return true;
    }
    public static bool CheckChannelState(int type, bool voice)
    {
        // The voice flag of a channel sits six slots later, so channel 2 with voice reads slot 8.
        int slot = voice ? type + 6 : type;
        if (slot >= 0 && slot < chatOpenState.Length)
            return chatOpenState[slot];
        else
            return true;
    }

    public static void SetChannelToggle(string roleName, int type, bool open, bool setLocal = false)
    {
        // Type 100 loads the saved flags for the role; any other type must be a valid index from 0
        // to 11 and sets just that flag.
        int states = 4032;
        if (type == 100)
        {
            Config.GetChatChannelStates( roleName , ref states);
            // Values below 0 or above 4032 fall back to 4032.
            if (states > 4032 || states < 0)
                states = 4032;
            for (int i = chatOpenState.Length - 1; i >= 0; i--)
            {
                // Bit i goes to index 11 - i, so the highest of the twelve bits is index 0: a
                // saved value with only bit 11 set leaves only chatOpenState[0] on.
                chatOpenState[chatOpenState.Length - 1 - i] = (states >> i & 1) == 1;
            }
        }
        else
        {
            chatOpenState[type] = open;
        }
        if (setLocal == true)
        {
            states = 0;
            // Packs the flags with the same mapping as the load, so saving and loading give back
            // the same array.
            for (int i = chatOpenState.Length - 1; i >= 0; i--)
            {
                int ii = ChatModule.chatOpenState[chatOpenState.Length - 1 - i] == true ? 1 : 0;
                states |= ii << (i & 31);
            }
            Config.SetChatChannelStates(roleName, states);
        }
    }
        
    public static List<string> ExpressionCode
    {
        get
        {
            // The list is built on first access and reused afterwards.
            ChatModule.GenerateChatExpressionCode();
            return ChatModule.expressionCode;
        }
    }
    public static void GenerateChatExpressionCode()
    {
        if (expressionCode == null)
        {
            expressionCode = new List<string>();
            string codeStr = GameConfigManager.GetStrVal("ChatExpressions");
            // An empty config value leaves an empty list, and because the list is no longer null
            // it is never loaded again; entries are stored as split, untrimmed.
            if (!string.IsNullOrEmpty(codeStr))
            {
                string[] allCode = codeStr.Split(',');
                for (int i = 0; i < allCode.Length; i++)
                {
                    expressionCode.Add(allCode[i]);
                }
            }
        }
    }

    /// <summary>
    /// 生成名称格式化
    /// </summary>
    /// <param name="vipLevel"></param>
    /// <param name="nameStr"></param>
    /// <returns></returns>
    public static string GenerateVipName(int vipLevel, string nameStr)
    {
        string vipNameStr = string.Empty;
        // The name goes into the localized template and the result is trimmed of surrounding white
        // space.
        vipNameStr = string.Format(TextManager.GetUIString("ChatpanelPlayerMainPanelNormal"), nameStr).Trim();
        return vipNameStr;
    }

    #region
    private static bool CheckPmpAddTimer(ChatInfo info)
    {
        // At most one message per pmpChatDealy seconds reaches the main panel. With a delay of 3
        // and the last one at 100, a message at 102 is refused and one at 103 passes and sets the
        // stamp to 103; a negative difference also passes, and the same instance never passes
        // twice in a row.
        int timer = UtilTools.GetLocalTotleSecond() - ChatPmpDelayTimer;
        if (timer >= SystemSetting.pmpChatDealy || timer < 0)
        {
            if (lastAddPmpChat != info)
            {
                ChatPmpDelayTimer = UtilTools.GetLocalTotleSecond();
                lastAddPmpChat = info;
                return true;
            }
        }
        return false;
    }
    #endregion 
    #region URL链接
    /// <summary>
    /// Handlers get the whole link string, its type field included.
    /// </summary>
    public delegate void UrlCallBack(string url);
    private static Dictionary<ChatUrl.UrlType, UrlCallBack> dicUrlCallBacks = new Dictionary<ChatUrl.UrlType, UrlCallBack>();
    public static void Init()
    {
        // Dictionary.Add throws on a duplicate key, so Init and RegistUrlClickCallBack may only
        // run once.
        RegistUrlClickCallBack();
        worldLimitLevel = UtilTools.IntParse(GameConfigManager.GetConfigDataById("ChatWorldLevelLimit"));
        countryLimitLevel = UtilTools.IntParse(GameConfigManager.GetConfigDataById("ChatCountryLevelLimit"));
    }
    public static void RegistUrlClickCallBack()
    {
        // Equip and Item links share one handler, which checks the type field itself.
        dicUrlCallBacks.Add(ChatUrl.UrlType.Equip, OnClickItemOrEquipIUrl);
        dicUrlCallBacks.Add(ChatUrl.UrlType.BianStone, OnClickBianStoneUrl);
        dicUrlCallBacks.Add(ChatUrl.UrlType.Item, OnClickItemOrEquipIUrl);
        dicUrlCallBacks.Add(ChatUrl.UrlType.Escort, OnClickEsortUrl);
        dicUrlCallBacks.Add(ChatUrl.UrlType.Team, OnClickTeamUrl);
    }
    public static void OnClickItemOrEquipIUrl(string url)
    {
        string[] urlFields = url.Split(',');
        // Only types 1 and 2 are passed on, with all fields, to the equip message handler.
        if (UtilTools.IntParse(urlFields[0]) == 1 ||UtilTools.IntParse(urlFields[0]) == 2)
        {
            MessageHandler.OnMsgChatEquipCallBack(urlFields);
        }
    }
    public static void OnClickBianStoneUrl(string url)
    {
        string[] urlFields = url.Split(',');
        // Needs at least six fields and type 6: item id, level, exp, then two colon-separated
        // integer lists stored under keys 0 and 1. For "6,id,3,50,1:2," only key 0 = [1, 2] is
        // created, since the last field is empty.
        if (urlFields.Length > 5 && UtilTools.IntParse(urlFields[0]) == 6)
        {
            PackDataViewBaseItem viewItem = new PackDataViewBaseItem();
            ItemInfo item = UtilsProp.GetItemInfo(urlFields[1],0);
            viewItem.itemInfo = item;
            viewItem.level = UtilTools.IntParse(urlFields[2]);
            viewItem.bianStoneExp = UtilTools.IntParse(urlFields[3]);
            Dictionary<int, List<int>> dic = new Dictionary<int, List<int>>();
            string[] subStr = null;
            if (!string.IsNullOrEmpty(urlFields[4]))
            {
                dic.Add(0, new List<int>());
                subStr = urlFields[4].Split(':');
                for (int i = 0; i < subStr.Length; i++)
                {
                    if (!string.IsNullOrEmpty(subStr[i])) dic[0].Add(UtilTools.IntParse(subStr[i]));
                }
            }
            if (!string.IsNullOrEmpty(urlFields[5]))
            {
                dic.Add(1, new List<int>());
                subStr = urlFields[5].Split(':');
                for (int i = 0; i < subStr.Length; i++)
                {
                    if (!string.IsNullOrEmpty(subStr[i])) dic[1].Add(UtilTools.IntParse(subStr[i]));
                }
            }
            viewItem.packageDic = dic;
            UIManager.CreatePanel<BianstoneTipPanel>(true, new object[] { viewItem, 1 });
        }
    }
    public static void OnClickTeamUrl(string url)
    {
        string[] urlFields = url.Split(',');
        // Links with fewer than two fields are ignored; otherwise the second field is sent as a
        // request with 1.
        if (urlFields.Length < 2)
        {
            return;
        }
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_REQUEST, new object[] { 1, WideStr.Make(urlFields[1]) });
    }
    public static void OnClickEsortUrl(string url)
    {
        string[] param = url.Split(',');
        // Expects type 7, scene id, x, y and object id; a short link, another type or a bad number
        // ends the handler with no action.
        if (param.Length < 5 || UtilTools.IntParse(param[0]) != 7)
        {
            return;
        }
        int sceneId;
        float x;
        float y;
        if (!int.TryParse(param[1], out sceneId) || !float.TryParse(param[2], out x) || !float.TryParse(param[3], out y))
        {
            return;
        }
        Galletro.Client.Core.Util.ObjectID id = Galletro.Client.Core.Util.ObjectID.FromString(param[4]); 
        // In border mode the role asks for the escort position by object id; otherwise only scene
        // 401 does anything, and it first checks the role level against that scene's LowLevel.
        if(GameSceneManager.GetSceneMode() == SceneMode.Border)
        {
            if (ObjectManager.mRole != null)
            {
                ObjectManager.mRole.RequestEscortPos(id);
            }
        }
        else if (sceneId == 401)
        {
            SceneClient template = TemplateManager.GetTemplateData<SceneClientData>().GetTemplate(401);
            if (template.LowLevel > ObjectManager.mRole.mLevel)
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("MapPanel_Transfer"),true);
                return;
            }
            // The map request is sent only if the transfer slider finishes and calls back.
            ObjectManager.mRole.mPlayerMainPanel.ShowTransferSlider(()=>{
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MAP, new object[] { 1, sceneId });
            },true,2);
        }
        // The chat panel is hidden after every handled link, except when the level check returned
        // early.
        if(UIManager.HasPanel<ChatPanel>())
        {
            UIManager.GetPanelScript<ChatPanel>().HideSelf();
        }
    }
    public static void AddUrl(UrlAddWay type,ChatUrl.UrlType urlType, string formatContent, string url, string urlContent, string urlColor = "AA9B9B")
    {
        ChatUrl chatUrl = new ChatUrl(urlType, formatContent, urlContent, url, urlColor);
        switch (type)
        {
            // This path replaces all pending links with this one, so only one link can wait in the
            // input at a time; the panel is created with the link if it is not open.
            case UrlAddWay.AddToChatInput:
                ChatPanel pChat = UIManager.GetPanelScript<ChatPanel>();
                mUrlList.Clear();
                mUrlList.Add(chatUrl);
                if (pChat != null)
                {
                    pChat.AddUrl(chatUrl);
                }
                else
                {
                    UIManager.CreatePanel<ChatPanel>(true, MessageDefine.ChatOpenType.forUrl, null, chatUrl);
                }
                break;
            case UrlAddWay.SendToServer:
                // The channel is forced to Country and stays that way after the call; an active
                // Country cooldown stops the send and shows its remaining seconds.
                CurChatChannel = ChatType.Country;
                if (timeDic.ContainsKey(ChatModule.CurChatChannel))
                {
                    SystemText.ShowNoneSystemText(string.Format(TextManager.GetSysString("sys_chat_to_frequently"),timeDic[ChatModule.CurChatChannel]),true);
                    return;
                }
                if (CanSpeek() == true)
                {
                    // The link is queued before SendMessage so the link loop there can replace
                    // chatUrl.mText with its markup. SendMessage clears mUrlList afterwards.
                    mUrlList.Add(chatUrl);
                    ChatModule.SendMessage(chatUrl.mText);
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("Team_CallInfoAddSuccess"),true);
                }
                else
                {
                    SystemText.ShowNoneSystemText(TextManager.GetUIString("ChatTip_CanNotSpeak"),true);
                }
                break;
            case UrlAddWay.AddToChatPanel:
                // Queues a local Country message under the system label; nothing is sent to the
                // server.
                ChatModule.AddSpeechInfos(ChatType.Country,TextManager.GetUIString("Chat_BtnSystem"),chatUrl.ToString(),0,string.Empty,0,0,0,string.Empty,0,0);
                break;
            default:
                break;
        }
    }

    public static void OnClickUrl(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        // The first field picks the handler; types without a registered handler are ignored.
        string[] urlFields = url.Split(',');
        ChatUrl.UrlType urlType = (ChatUrl.UrlType)UtilTools.IntParse(urlFields[0]);
        if (dicUrlCallBacks.ContainsKey(urlType))
        {
            dicUrlCallBacks[urlType].Invoke(url);
        }
    }
    #endregion
    public static bool CanSpeek(bool isWorld = false)
    {
        // With isWorld, a role with nation 0 cannot speak; otherwise the role level must reach
        // ChatWorldLevelLimit, read from config on every call.
        if (isWorld == true && ObjectManager.mRole.Nation == 0)
        {
            return false;
        }
        if (ObjectManager.mRole.mLevel >= GameConfigManager.GetIntVal("ChatWorldLevelLimit"))
        {
            return true;
        }
        return false;
    }
}
