/// <summary>
/// Holds two package numbers for a rune bag.
/// </summary>
public class RuneBagInfo
{
    public int addPackage;
    public int modifyPackage;
}
