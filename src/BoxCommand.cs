/// <summary>Sub-commands of the tool box (bag slot) custom message.</summary>
public enum BoxCommand
{
    UNLOCK = 2,
}
