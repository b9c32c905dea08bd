// Stand-in for the voice chat SDK: IMAPI with no service behind it; every call fails and nothing ever calls back.
namespace YIMEngine
{
    public enum ErrorCode
    {
        NotInit = 1,
    }

    public enum ServerZone
    {
        HongKong,
    }

    public enum ChatType
    {
        RoomChat,
    }

    public class IMAPI
    {
        static readonly IMAPI instance = new IMAPI();

        public static IMAPI Instance()
        {
            return instance;
        }

        // The service is not here, so no listener is ever called.
        public void SetLoginListen(LoginListen listen) { }
        public void SetMessageListen(MessageListen listen) { }
        public void SetChatRoomListen(ChatRoomListen listen) { }
        public void SetDownloadListen(DownloadListen listen) { }
        public void SetAudioPlayListen(AudioPlayListen listen) { }

        /// <summary>
        /// Ignores its arguments and returns NotInit, like every call here, where the SDK starts
        /// its service; the ErrorCode enum here has no success code at all, unlike the SDK's.
        /// </summary>
        public ErrorCode Init(string appKey, string appSecurity, ServerZone serverZone)
        {
            return ErrorCode.NotInit;
        }

        public ErrorCode Login(string userID, string password, string token)
        {
            return ErrorCode.NotInit;
        }

        public ErrorCode Logout()
        {
            return ErrorCode.NotInit;
        }

        public ErrorCode JoinChatRoom(string chatRoomID)
        {
            return ErrorCode.NotInit;
        }

        public ErrorCode SendAudioMessage(string recvID, ChatType chatType, ref ulong requestID)
        {
            return ErrorCode.NotInit;
        }

        public ErrorCode StopAudioMessage(string extraParam)
        {
            return ErrorCode.NotInit;
        }

        public ErrorCode DownloadAudioFile(ulong requestID, string savePath)
        {
            return ErrorCode.NotInit;
        }

        public ErrorCode StartPlayAudio(string path)
        {
            return ErrorCode.NotInit;
        }
    }
}
