/// <summary>Partner (pet) states from the server.</summary>
public enum PartnerState
{
    PET_STATE_LOCKING = 0,
    PET_STATE_ACTIVATED = 1,
    ON_FIGHT = 2,
}
