/// <summary>
/// TplTitle.isNew: 0 is not new.
/// </summary>
public enum TitleIsNew
{
    New = 1,
}
