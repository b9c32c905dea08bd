/// <summary>
/// Integer-keyed table of PropPackNew rows; the base dictionary does all the work.
/// </summary>
public class EquipBasePackData : TemplateDict<int, PropPackNew>
{
    public EquipBasePackData() { }
}
