/// <summary>Sub-commands of the tool box custom message.</summary>
public enum CustomSubClientMsg
{
    USE_TOOL = 1,
    REMOVE_TOOL = 2,
}
