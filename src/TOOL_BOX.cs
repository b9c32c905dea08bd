/// <summary>Sub-commands of the tool box custom message.</summary>
public enum TOOL_BOX
{
    USE_TOOL_BOX = 1,
}
