/// <summary>Sub-commands of the friend custom message.</summary>
public enum FriendCmdType
{
    FRIENDCMD_REQUEST_RECORD_GROUP = 1,
}
