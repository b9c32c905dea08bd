/*
 * Runs in-game voice chat on the YIMEngine IM SDK: a MonoBehaviour added to the GameUnity object
 * logs in, joins a room, records and sends audio messages, and downloads and plays received ones.
 * Start registers this object as the SDK listener before Init and Login, and OnLogin joins the
 * room that StartTalk later sends to. A recording runs StartTalk then EndTalk, after which the
 * SDK's OnStartSendAudioMessage passes the file id to OnUpLoadRecordFileComplete, which announces
 * it through GameCommand. Two dictionaries, voiceFileIds (id to request) and voices (request to
 * local path), link sent, received and downloaded clips so a known clip replays from its local
 * file. Background music and sound are set to 0 while recording or playing and restored from
 * SystemSetting afterwards.
 */
using System.Collections.Generic;
using Galletro.GameData;
using YIMEngine;
using ErrorCode = YIMEngine.ErrorCode;
using Galletro.Client.Logic;
using Galletro.Client.Core;
using System;
using UnityEngine;
using Net;
using Galletro.Chat;
using Data;
/// <summary>
/// Implements every SDK listener interface it is registered for, so many callbacks below are empty
/// bodies that only satisfy those interfaces.
/// </summary>
public class GVoiceModule : MonoBehaviour, AudioPlayListen, ChatRoomListen, ContactListen, DownloadListen, LoginListen, MessageListen, NoticeListen
{
    private const string strPMP = "PMP";

    public enum ChatRoomType
    {
        World = 0,
        Camp = 1,
        Guild = 2,
        Team = 3,
        Pirvate = 4,
        None = 5
    }

    private const string strChatItem = "CI";

    private const string GVOICEERRORSTR = "GVoiceError";

    /// <summary>
    /// When true, the end of playback calls SetCurMode(2) once and then clears the flag.
    /// </summary>
    private bool bRetrunRealTime = false;

    bool isTranslate = false;
    public static string GVoiceKey = string.Empty;
    public static string GVoiceSecret = string.Empty;
    public static string GVoiceAppID = string.Empty;
    public static string GVoiceUserUID = string.Empty;
    /// <summary>
    /// Static, so a re-added component's Start skips setup while a login is live; set only by a
    /// successful OnLogin and cleared in OnDestroy.
    /// </summary>
    public static bool GVoiceModuleInited = false;
    public static bool bStartTalk = false;
    public static bool bAutoPlay = false;
    /// <summary>
    /// Both hold Time.time in seconds; endTime - startTime is the clip length sent with the message
    /// and checked against the one-second minimum in EndTalk.
    /// </summary>
    float startTime = 0;
    float endTime = 0;
    public bool voiceCancel = false;

    string recordpath = string.Empty;
    /// <summary>
    /// Holds the GUID made by the latest EndTalk; OnStartSendAudioMessage reads it as the id of the
    /// clip being sent, so it pairs the callback with the most recent stop.
    /// </summary>
    string voiceFileId = string.Empty;
    string downloadpath = string.Empty;

    void Awake()
    {
        // Registers this component so other code reaches it through Instance.Get<GVoiceModule>().
        Instance.Set<GVoiceModule>(this);
    }


    void Start()
    {
        // A second instance returns here without touching the SDK while the first one's login is
        // still marked live.
        if (GVoiceModuleInited)
        { return; }

        GVoiceKey = "YOUR_YOUME_APP_KEY";
        GVoiceSecret = "YOUR_YOUME_APP_SECRET";

        // Listeners are set before Init and Login so the login result reaches OnLogin and later
        // room, download and playback events reach this object.
        IMAPI.Instance().SetLoginListen(this);
        IMAPI.Instance().SetMessageListen(this);
        IMAPI.Instance().SetChatRoomListen(this);
        IMAPI.Instance().SetDownloadListen(this);
        IMAPI.Instance().SetAudioPlayListen(this);

        IMAPI.Instance().Init(GVoiceKey, GVoiceSecret,ServerZone.HongKong);
        // Uses GVoiceUserUID, which InitGVoiceModule sets before adding the component, as both the
        // user id and the base of the password.
        IMAPI.Instance().Login(GVoiceUserUID, GVoiceUserUID+"pwd", string.Empty);
    }

    public void OnLogin(ErrorCode errorCode, string strYouMeId)
    {
        if (errorCode == 0)
        {
            GVoiceModuleInited = true;
            Debug.Log("login success!");
            // The room id comes from the current server info, so players on the same server share
            // one room; without server info the literal "None" is joined.
            if (Config.mCurServerInfo == null)
            {
                chatRoom = "None";
            }
            else
            {
                chatRoom = Config.mCurServerInfo.ID ;
            }
            IMAPI.Instance().JoinChatRoom(chatRoom);
            Debug.Log("join chat room:"+chatRoom);
        }
    }

    public void OnLogout(){}

    public void OnKickOff(){}

    public void OnSendMessageStatus(UInt64 iRequestID, ErrorCode errorcode, uint sendTime, bool isForbidRoom, int reasonType, UInt64 forbidEndTime) {}

    public void OnStartSendAudioMessage(UInt64 iRequestID, ErrorCode errorcode, String strText, String strAudioPath, int iDuration)
    {
        // Only a successful start is recorded; on error neither dictionary changes and nothing is
        // announced to the game.
        if (errorcode == 0)
        {
            Debug.Log("OnStart Send Autdio Message:" + voiceFileId);
            // The game message is sent first, then the clip's id and local path are cached so the
            // sender can replay it without downloading.
            OnUpLoadRecordFileComplete(errorcode, strAudioPath, voiceFileId);
            if (!voiceFileIds.ContainsKey(voiceFileId))
            {
                voiceFileIds.Add(voiceFileId, iRequestID);
            }
            if (!voices.ContainsKey(iRequestID))
            {
                voices.Add(iRequestID, strAudioPath);
            }
        }
    }

    /// <summary>
    /// Two overloads differ only in the sendTime parameter; both just log the recognized text, path
    /// and duration.
    /// </summary>
    public void OnSendAudioMessageStatus(UInt64 iRequestID, ErrorCode errorcode, String strText, String strAudioPath, int iDuration, uint sendTime, bool isForbidRoom, int reasonType, UInt64 forbidEndTime)
    {
        Debug.Log("OnSendAudioMessageStatus request:" + iRequestID + " errorcode:" + errorcode + " 识别结果:" + strText + " path:" + strAudioPath + " 语音时长:" + iDuration);
    }

    public void OnSendAudioMessageStatus(UInt64 iRequestID, ErrorCode errorcode, String strText, String strAudioPath, int iDuration, bool isForbidRoom, int reasonType, UInt64 forbidEndTime)
    {
        Debug.Log("OnSendAudioMessageStatus request:" + iRequestID + " errorcode:" + errorcode + " 识别结果:" + strText + " path:" + strAudioPath + " 语音时长:" + iDuration);
    }

    public void OnRecvMessage(MessageInfoBase message)
    {
        if (message.MessageType == MessageBodyType.TXT)
        {
            TextMessage txt = (TextMessage)message;
            Debug.Log("OnRecvMessage text:" + txt.Content + " send:" + txt.SenderID + "recv:" + txt.RecvID);
        }
        else if (message.MessageType == MessageBodyType.CustomMesssage)
        {
            CustomMessage txt = (CustomMessage)message;
            Debug.Log("OnRecvMessage custom:" + Convert.ToBase64String(txt.Content) + " send:" + txt.SenderID + "recv:" + txt.RecvID);
        }
        else if (message.MessageType == MessageBodyType.Voice)
        {
            VoiceMessage voiceMsg = (VoiceMessage)message;
            Debug.Log("OnRecvMessage voice 文本识别结果:" + voiceMsg.Text + " send:" + voiceMsg.SenderID + "recv:" + voiceMsg.RecvID + " 时长:" + voiceMsg.Duration);
            string strParam = voiceMsg.Param;
            Debug.Log("OnRecvMessage voice:" + strParam);
            // The first RequestID seen for a Param is kept; a later message with the same Param
            // does not replace it.
            if (!voiceFileIds.ContainsKey(strParam))
            {
                voiceFileIds.Add(strParam, voiceMsg.RequestID);
            }
            if (bAutoPlay)
            {
                // Auto-play only starts a download; playback follows from OnDownload once the file
                // is saved.
                IMAPI.Instance().DownloadAudioFile(voiceMsg.RequestID, GetUniqAudioPath());                
            }
        }        
    }

    string GetUniqAudioPath()
    {
        // The GUID loses its hyphens, so "3f2a9c10-..." becomes a 32-character name such as
        // ".../YoumeIMAudioCache/3f2a9c10....wav", new on every call.
        return Application.temporaryCachePath + "/YoumeIMAudioCache/"+System.Guid.NewGuid().ToString().Replace("-",string.Empty)+".wav"; 
    }

    public void OnQueryHistoryMessage(ErrorCode errorcode, String targetID, Int32 remain, List<HistoryMsg> messageList){}

    public void OnStopAudioSpeechStatus(ErrorCode errorcode, UInt64 iRequestID, String strDownloadURL, Int32 iDuration, Int32 iFileSize, String strLocalPath, String strText) { }
    public void OnRecvNewMessage(int iCount) { }

    public void OnRecvNewMessage(YIMEngine.ChatType chatType, string targetID) { }

    public void OnAccusationResultNotify(AccusationDealResult result, string userID, uint accusationTime) { }

    public void OnGetForbiddenSpeakInfo(ErrorCode errorcode, List<ForbiddenSpeakInfo> forbiddenSpeakList) { }

    public void OnGetRecognizeSpeechText(ErrorCode errorcode, string text) { }

    public void OnBlockUser(ErrorCode errorcode, string userID, bool block) { }

    public void OnUnBlockAllUser(ErrorCode errorcode) { }

    public void OnGetBlockUsers(ErrorCode errorcode, List<string> userList) { }

    public void OnJoinRoom(ErrorCode errorcode, String strChatRoomID)
    {
        Debug.Log("join chat room: " + strChatRoomID);
    }

    public void OnLeaveRoom(ErrorCode errorcode, String strChatRoomID)
    {
        Debug.Log("leave chat room: " + strChatRoomID);
    }

    public void OnUserJoinChatRoom(string strRoomID, string strUserID) { }

    public void OnUserLeaveChatRoom(string strRoomID, string strUserID) { }

    public void OnLeaveAllRooms(ErrorCode errorcode) { }

    public void OnGetRoomMemberCount(ErrorCode errorcode, string strRoomID, uint count) { }

    public void OnGetMicrophoneStatus(AudioDeviceStatus status)
    {
        
    }

    public void OnPlayCompletion(ErrorCode errorcode, String path) {

        Debug.Log("play audio done errorcode:" + errorcode);
        
        // Playback end, successful or not, runs the same restore path.
        OnPlayRecordFilComplete();
    }

    /// <summary> 
    /// 销毁对象时
    /// </summary> 
    void OnDestroy()
    {
        // Clearing the static flag lets a later component log in again; logout and clearing both
        // caches drop all clip mappings.
        GVoiceModuleInited = false;
        if (dicShowTextCallBack != null)
        {
            dicShowTextCallBack.Clear();
        }
        IMAPI.Instance().Logout();
        voices.Clear();
        voiceFileIds.Clear();
    }

    /// <summary> 
    /// 上传录音回调
    /// </summary> 
    private void OnUpLoadRecordFileComplete(ErrorCode code, string filepath, string fileid)
    {
        if (code == 0)
        {
            Debug.Log("upload record complete fileid:" + fileid + "\tfilepath:" + filepath);
            // World-channel messages also carry the selected role name and are added to the local
            // speech list right away.
            if (ChatModule.CurChatChannel == ChatType.World)
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CHAT, (int)ChatModule.CurChatChannel, 1, fileid, endTime - startTime, Galletro.Client.Core.WideStr.Make(ChatModule.CurSelectRoleName));

                Galletro.Client.Core.IGameObject role = Instance.Get<Game>().GetCore().GetCurrentPlayer();
                string sRoleName = string.Empty;
                string sGuildName = string.Empty;
                int roleLvl = 0;
                int roleVip = 0;
                if (role != null)
                {
                    // The four queries fill locals that stay empty or 0 when there is no current
                    // player.
                    role.QueryPropWideStr("Name", ref sRoleName);
                    role.QueryPropInt("VipLevel", ref roleVip);
                    role.QueryPropString("Resource", ref sGuildName);
                    role.QueryPropInt("Nation", ref roleLvl);
                }

                if (ObjectManager.mRole != null)
                {
                    // The duration is truncated to whole seconds, e.g. 3.7 becomes 3; the entry is
                    // added only when ObjectManager.mRole exists.
                    ChatModule.AddSpeechInfos(ChatModule.CurChatChannel, sRoleName, string.Empty, ObjectManager.mRole.mLevel, ObjectManager.mRole.GuildName, roleVip, 0, 0, sGuildName, UtilTools.GetTotleSeconds(), roleLvl, ChatModule.CurSelectRoleName, fileid, (int)(endTime - startTime));
                }
            }
            else
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CHAT, (int)ChatModule.CurChatChannel, 1, fileid, endTime - startTime);
            }
           
            // Runs after either branch, once per successful upload.
            ChatModule.StartSendTimeDown();
        }
    }

    /// <summary> 
    /// 播放录音回调
    /// </summary> 
    private void OnPlayRecordFilComplete()
    {
        //播放完语音设置mode:
        if (bRetrunRealTime)
        {
            SetCurMode(2);
            bRetrunRealTime = false;
        }
        // Clearing the playing item and restoring volumes mirrors the muting done in
        // PlayVoiceMessage.
        ChatModule.CurVoicePlayingItem = null;
        Instance.Get<SoundControl>().BackMusicChange(SystemSetting.MusicVoice);
        Instance.Get<SoundControl>().BackSoundChange(SystemSetting.SoundVoice);
        Debug.Log("OnPlayRecordFilComplete");
    }

    /// <summary> 
    /// 初始化模块
    /// </summary> 
    public static void InitGVoiceModule(string id)
    {
        Debug.Log("Init GVoic Module:" + id);
        // Without a current role the call has no effect: no UID is stored and no component is
        // added.
        if (ObjectManager.mRole != null)
        {
            GVoiceUserUID = id;
            // The component is added at most once; its Start then does the SDK setup.
            if (Instance.Get<GameUnity>().GetComponent<GVoiceModule>() == null)
            {
                Instance.Get<GameUnity>().gameObject.AddComponent<GVoiceModule>();
            }
        }

    }


    /// <summary> 
    /// 释放模块
    /// </summary> 
    public static void DestroyGVoiceModule()
    {
        // Does nothing when no component is attached; otherwise destruction triggers OnDestroy,
        // which logs out.
        GVoiceModule module = Instance.Get<GameUnity>().gameObject.GetComponent<GVoiceModule>();
        if (module != null)
        {
            GameObject.Destroy(Instance.Get<GameUnity>().GetComponent<GVoiceModule>());
        }
    }

    bool bChanmodeShout = false;
    #region IM聊天

    /// <summary> 
    /// 开始录音
    /// </summary> 
    public void StartTalk()
    {
        try
        {
            SetCurMode(1);
            int nRetCode = 0;
            YIMEngine.ChatType chatType = YIMEngine.ChatType.RoomChat;
            UInt64 requestID = 0;
            // Sends to the room joined in OnLogin; the SDK fills requestID by reference.
            ErrorCode rCode = IMAPI.Instance().SendAudioMessage(chatRoom, chatType, ref requestID);
            Debug.Log("Start Recording .........");

            // CheckRet always returns false, so execution always continues to the muting below.
            if (CheckRet(nRetCode))
            {
                return;
            }
            // Game music and sound are set to 0 while recording and restored in EndTalk.
            Instance.Get<SoundControl>().BackMusicChange(0);
            Instance.Get<SoundControl>().BackSoundChange(0);
            startTime = Time.time;
            bStartTalk = true;
        }
        catch (Exception e)
        {
            // Any exception is logged and swallowed, so a failed start leaves bStartTalk false and
            // startTime at its previous value.
            LogSystem.Log("GVoiceStartTalking::", e.ToString());
        }

    }

    /// <summary> 
    /// 结束录音
    /// </summary> 
    public void EndTalk(bool bCancel)
    {       
        voiceCancel = bCancel;
        try
        {
            bStartTalk = false;
            // A fresh GUID per stop gives each clip its own id for voiceFileIds.
            voiceFileId = System.Guid.NewGuid().ToString();
            // The stop call is made whether or not bCancel is set; the flag only chooses which log
            // line is written below.
            ErrorCode rCode = IMAPI.Instance().StopAudioMessage(voiceFileId);
            Instance.Get<SoundControl>().BackMusicChange(SystemSetting.MusicVoice);
            Instance.Get<SoundControl>().BackSoundChange(SystemSetting.SoundVoice);
            endTime = Time.time;
            // Example: start at 10.2 s and end at 11.0 s gives 0.8, which shows the too-short
            // text; 2.5 s passes.
            if (endTime - startTime > 1.0f)
            {
                if (rCode == 0 && !voiceCancel)
                {
                    Debug.Log("EndTalk:upload record file");                    
                }
                else
                {
                    Debug.Log("End Talk Error:" + rCode);
                }
            }
            else
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("ChatPanelVoiceTimeLess"),true);
            }
        }
        catch (Exception e)
        {
            LogSystem.Log("GVoiceStopTalk::", e.ToString());
        }
    }

    /// <summary>
    /// Both users of this dictionary check it for null before use.
    /// </summary>
    private DictionaryEx<string, SpeechToTextHandler> dicShowTextCallBack;

    /// <summary> 
    ///去掉语言识别回调函数
    /// </summary> 
    public void DelDicShowTextCallBack(string id)
    {
        if (dicShowTextCallBack != null && dicShowTextCallBack.ContainsKey(id))
        {
            dicShowTextCallBack.Remove(id);
        }
    }

    //语言识别
    public delegate void SpeechToTextHandler(string fileID, string result);

    Queue<string> queueKeys = null;
    public void SpeechToText(bool pmp, string fileid, SpeechToTextHandler callback)
    {
    }

    /// <summary>
    /// Request id to local file path, filled by sent clips and by every completed download.
    /// </summary>
    Dictionary<ulong, string> voices = new Dictionary<ulong, string>();
    /// <summary>
    /// Clip id to SDK request id, filled when sending and when receiving voice messages.
    /// </summary>
    Dictionary<string, ulong> voiceFileIds = new Dictionary<string, ulong>();
    /// <summary> 
    /// 播放语音
    /// </summary> 
    public void DownloadVoiceMessage(string fileid, bool bClick = true)
    {
        ulong requestId;
        // An id not in the map leaves requestId at 0, and that value is used for the lookup and
        // the download below.
        voiceFileIds.TryGetValue(fileid,out requestId);
        if (voices.ContainsKey(requestId))
        {            
            // A cached path plays at once without downloading.
            PlayVoiceMessage(voices[requestId]);
        }
        else
        {
            // The download saves to a fresh unique path, and OnDownload plays it when done.
            ErrorCode code = IMAPI.Instance().DownloadAudioFile(requestId, GetUniqAudioPath());            
            Debug.Log("download voice:" + fileid + "\tpath:" + GetUniqAudioPath()+"\terrorcode:"+(int)code+"\t request file id:"+requestId);
        }
        
    }
    public void OnDownload(ErrorCode errorcode, MessageInfoBase message, String strSavePath)
    {
        if (errorcode == 0)
        {
            Debug.Log("OnDownload:" + message.RequestID + "\t save path:" + strSavePath);
            // A repeated download overwrites the stored path, so replays use the newest file.
            if (voices.ContainsKey(message.RequestID))
            {
                voices[message.RequestID] = strSavePath;
            }
            else { voices.Add(message.RequestID, strSavePath); }            
                        
            PlayVoiceMessage(strSavePath);
        }
    }

    /// <summary> 
    /// 播放语音
    /// </summary> 
    public void PlayVoiceMessage(string path)
    {        
        // Music and sound are set to 0 before playback; OnPlayCompletion restores them.
        Instance.Get<SoundControl>().BackMusicChange(0);
        Instance.Get<SoundControl>().BackSoundChange(0);
        ErrorCode code = IMAPI.Instance().StartPlayAudio(path);
        Debug.Log("play voice message:" + path + "\t" +  (int)code);
    }

    private string chatRoom = string.Empty;

    public void OnDownloadByUrl(ErrorCode errorcode, string strFromUrl, string strSavePath) { }

    #endregion

    public void SetCurMode(int type)
    {
        
    }

    #region 工具函数

    /// <summary>
    /// Always reports no error, so callers never stop on it.
    /// </summary>
    private bool CheckRet(int ret)
    {
        return false;
    }

    #endregion

    public void OnGetContact(List<ContactsSessionInfo> contactLists) { }

    public void OnGetContact(List<string> contactLists) { }

    public void OnGetUserInfo(ErrorCode code, string userID, IMUserInfo userInfo) { }

    public void OnQueryUserStatus(ErrorCode code, string userID, UserStatus status) { }

    public void OnRecvNotice(Notice notice) { }

    public void OnCancelNotice(ulong noticeID, string channelID) { }

    public void OnQueryRoomHistoryMessageFromServer(ErrorCode errorcode, string roomID, int remain, List<MessageInfoBase> messageList) { }

    public void OnGetRecognizeSpeechText(ulong iRequestID, ErrorCode errorcode, string text) { }

    public void OnRecordVolumeChange(float volume) { }

}
