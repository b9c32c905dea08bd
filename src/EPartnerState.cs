/// <summary>Partner link states.</summary>
public enum EPartnerState
{
    PartnerStateNone = 0,
    PartnerStateLinked = 1,
}
