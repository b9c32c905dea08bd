/// <summary>
/// Integer-keyed table of PropPackNew rows, with no behaviour of its own.
/// </summary>
public class EquipAddPackData : TemplateDict<int, PropPackNew>
{
    public EquipAddPackData() { }
}
