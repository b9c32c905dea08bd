/// <summary>Sub-commands of the dynamic activity (welfare) custom message.</summary>
public enum WelfareType
{
    WT_GiftChoose = 1,
}
