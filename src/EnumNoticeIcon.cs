/// <summary>Icons shown beside a login notice (notice xml icon field).</summary>
public enum EnumNoticeIcon
{
    None = 0,
    New,
    Hot,
}
