/// <summary>Kinds of server notices (notice info Type).</summary>
public enum EmNoticeType
{
    EM_NOTICE_TYPE_TOP = 0,
    EM_NOTICE_TYPE_HORN,
    EM_NOTICE_TYPE_CENTER,
    EM_NOTICE_INDEX,
}
