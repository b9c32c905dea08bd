/// <summary>Stages of the light-foot (qinggong) movement; QinggongInfo.type names the stage a table row describes.</summary>
public enum QinggongStage
{
    NONE = -1,
    Normal = 0,
    FirstUp,
    SecondUp,
    ThirdUp,
    FourUp,
    GetReady,
    SpeFirstUp,
    SpeSecondUp,
    SpeThirdUp,
    SpeFourUp,
    SpeFiveUp,
    Sprint,
    FlowDown,
    AutoJump,
    WallUp,
    CONTROLED_FLY,
}
