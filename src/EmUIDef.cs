/// <summary>UI ids used by the logic layer.</summary>
public enum EmUIDef
{
    EM_UIDEF_COMMON_MESSAGE_BOX = 1,
}
