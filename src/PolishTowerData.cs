/// <summary>
/// A TemplateDict of TplPolishTower rows keyed by int, with no members of its own.
/// </summary>
public class PolishTowerData : TemplateDict<int, TplPolishTower>
{
}
