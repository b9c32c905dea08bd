/// <summary>Sub-commands of the boss-invade custom message.</summary>
public enum BossInvadeFunType
{
    GetTrainInfo = 1,
    Train,
    RemoveAward,
}
