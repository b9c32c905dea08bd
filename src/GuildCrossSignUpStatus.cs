/// <summary>Sign-up status in the guild cross fight.</summary>
public enum GuildCrossSignUpStatus
{
    StatusNone = 0,
    StatusStrive = 1,
}
