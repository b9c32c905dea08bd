// Stand-in for the voice chat SDK: the listener interfaces that its callers implement.
using System.Collections.Generic;

namespace YIMEngine
{
    public interface LoginListen
    {
        void OnLogin(ErrorCode errorCode, string strYouMeId);
        void OnLogout();
        void OnKickOff();
    }

    public interface MessageListen
    {
        void OnSendMessageStatus(ulong iRequestID, ErrorCode errorcode, uint sendTime, bool isForbidRoom, int reasonType, ulong forbidEndTime);
        void OnStartSendAudioMessage(ulong iRequestID, ErrorCode errorcode, string strText, string strAudioPath, int iDuration);
        void OnSendAudioMessageStatus(ulong iRequestID, ErrorCode errorcode, string strText, string strAudioPath, int iDuration, uint sendTime, bool isForbidRoom, int reasonType, ulong forbidEndTime);
        void OnSendAudioMessageStatus(ulong iRequestID, ErrorCode errorcode, string strText, string strAudioPath, int iDuration, bool isForbidRoom, int reasonType, ulong forbidEndTime);
        void OnRecvMessage(MessageInfoBase message);
        void OnQueryHistoryMessage(ErrorCode errorcode, string targetID, int remain, List<HistoryMsg> messageList);
        void OnStopAudioSpeechStatus(ErrorCode errorcode, ulong iRequestID, string strDownloadURL, int iDuration, int iFileSize, string strLocalPath, string strText);
        void OnRecvNewMessage(int iCount);
        void OnRecvNewMessage(ChatType chatType, string targetID);
        void OnAccusationResultNotify(AccusationDealResult result, string userID, uint accusationTime);
        void OnGetForbiddenSpeakInfo(ErrorCode errorcode, List<ForbiddenSpeakInfo> forbiddenSpeakList);
        void OnGetRecognizeSpeechText(ErrorCode errorcode, string text);
        void OnGetRecognizeSpeechText(ulong iRequestID, ErrorCode errorcode, string text);
        void OnBlockUser(ErrorCode errorcode, string userID, bool block);
        void OnUnBlockAllUser(ErrorCode errorcode);
        void OnGetBlockUsers(ErrorCode errorcode, List<string> userList);
        void OnRecordVolumeChange(float volume);
    }

    public interface ChatRoomListen
    {
        void OnJoinRoom(ErrorCode errorcode, string strChatRoomID);
        void OnLeaveRoom(ErrorCode errorcode, string strChatRoomID);
        void OnUserJoinChatRoom(string strRoomID, string strUserID);
        void OnUserLeaveChatRoom(string strRoomID, string strUserID);
        void OnLeaveAllRooms(ErrorCode errorcode);
        void OnGetRoomMemberCount(ErrorCode errorcode, string strRoomID, uint count);
        void OnQueryRoomHistoryMessageFromServer(ErrorCode errorcode, string roomID, int remain, List<MessageInfoBase> messageList);
    }

    public interface AudioPlayListen
    {
        void OnPlayCompletion(ErrorCode errorcode, string path);
        void OnGetMicrophoneStatus(AudioDeviceStatus status);
    }

    public interface DownloadListen
    {
        void OnDownload(ErrorCode errorcode, MessageInfoBase message, string strSavePath);
        void OnDownloadByUrl(ErrorCode errorcode, string strFromUrl, string strSavePath);
    }

    public interface ContactListen
    {
        void OnGetContact(List<ContactsSessionInfo> contactLists);
        void OnGetContact(List<string> contactLists);
        void OnGetUserInfo(ErrorCode code, string userID, IMUserInfo userInfo);
        void OnQueryUserStatus(ErrorCode code, string userID, UserStatus status);
    }

    public interface NoticeListen
    {
        void OnRecvNotice(Notice notice);
        void OnCancelNotice(ulong noticeID, string channelID);
    }
}
