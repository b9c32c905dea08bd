/// <summary>Partner view properties; the name is the property key.</summary>
public enum PartnerStatEnum
{
    PetScore,
    Work,
    WorkCD,
}
