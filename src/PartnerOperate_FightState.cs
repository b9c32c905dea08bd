/// <summary>Partner fight states.</summary>
public enum PartnerOperate_FightState
{
    PO_Fight_NotFight = 0,
    PO_Fight_Fight = 1,
}
