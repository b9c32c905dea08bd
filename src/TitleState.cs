/// <summary>
/// State of a title in the title table (TplTitle.state).
/// </summary>
public enum TitleState
{
    NotHave = 0,
    Have = 1,
    Wear = 2,
}
