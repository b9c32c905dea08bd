/// <summary>
/// Integer-keyed table of EquipStrengthen rows; Init only runs the base initialization.
/// </summary>
public class EquipStrengthenData : TemplateDict<int, EquipStrengthen>
{
    public EquipStrengthenData() { }

    public override void Init()
    {
        base.Init();
    }
}
