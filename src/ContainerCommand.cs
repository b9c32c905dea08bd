/// <summary>Sub-commands of the container custom message.</summary>
public enum ContainerCommand
{
    CLEAR = 1,
}
