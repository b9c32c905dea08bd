// Stand-in for the voice chat SDK: the message and info types that its listeners pass.
namespace YIMEngine
{
    public enum MessageBodyType
    {
        TXT,
        CustomMesssage,
        Voice,
    }

    /// <summary>
    /// Empty here, as are the next two enums, unlike the SDK's: only the default 0 exists.
    /// </summary>
    public enum AccusationDealResult { }

    public enum AudioDeviceStatus { }

    public enum UserStatus { }

    public class MessageInfoBase
    {
        public ulong RequestID { get; set; }
        public MessageBodyType MessageType { get; set; }
        public string SenderID { get; set; }
        public string RecvID { get; set; }
    }

    public class TextMessage : MessageInfoBase
    {
        public string Content { get; set; }
    }

    public class CustomMessage : MessageInfoBase
    {
        public byte[] Content { get; set; }
    }

    public class VoiceMessage : MessageInfoBase
    {
        public string Text { get; set; }
        public string Param { get; set; }
        public int Duration { get; set; }
    }

    public class HistoryMsg { }

    public class ForbiddenSpeakInfo { }

    public class ContactsSessionInfo { }

    public class IMUserInfo { }

    public class Notice { }
}
