/// <summary>
/// Sub-ids of the time limited scene server message.
/// </summary>
public enum TimeLimitScene_MSG
{
    SetCountDown = 1,
    ShowSelectPrompt = 2,
    UpdataTimeLimitSceneInfo = 3,
    Dead = 4,
}
