/// <summary>
/// Integer-keyed PropPackNew table with no members beyond its constructor.
/// </summary>
public class EquipStrengthenPackData : TemplateDict<int, PropPackNew>
{
    public EquipStrengthenPackData() { }
}
