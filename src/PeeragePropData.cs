/// <summary>
/// A TemplateDict of PropPackNew rows keyed by int, with no members of its own.
/// </summary>
public class PeeragePropData : TemplateDict<int, PropPackNew>
{
}
