/// <summary>What PartnerShowPanel shows (first show parameter).</summary>
public enum PartnerShowType
{
    Active = 0,
    Awake,
    AwakeWeapon,
    Step,
    Star,
    PowerUp,
}
