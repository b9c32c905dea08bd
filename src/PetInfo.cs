/// <summary>Definitions for the partner (pet) server data.</summary>
public class PetInfo
{
    /// <summary>Where a partner is.</summary>
    public enum PET_STATE
    {
        PS_NONE = 0,
        PS_HOUSE = 1,
    }
}
