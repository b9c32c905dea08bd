/// <summary>
/// Integer-keyed table of PropPackNew rows, adding nothing to its base dictionary.
/// </summary>
public class EnchantBasePackData : TemplateDict<int, PropPackNew>
{
    public EnchantBasePackData() { }
}
