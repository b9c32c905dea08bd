/// <summary>One trap of a guild activity: trap index, how many, and its mode.</summary>
public struct TrapData
{
    public int index;
    public int count;
    public int mode;
}
