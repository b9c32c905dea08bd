/// <summary>Lock state of a virtual key (skill button).</summary>
public enum VirtualKeyLock
{
    None = 0,
    Lock,
    UnLock,
}
