/// <summary>State of a partner gift slot.</summary>
public enum PartnerGiftState
{
    LOCKED = 0,
    UNLOCKED = 1,
}
