/// <summary>
/// Server view id of the mounts container.
/// </summary>
public enum EViewType
{
    ViewMount = 11,
}
