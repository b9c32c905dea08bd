/// <summary>Partner recruit states.</summary>
public enum PartnerOperate_State
{
    PO_Recruit_None = 0,
    PO_Recruit_Gone = 1,
}
