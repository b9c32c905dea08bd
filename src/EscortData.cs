/// <summary>
/// Escort rows stored by integer ID; Init only defers to the base class.
/// </summary>
public class EscortData : TemplateDict<int, Escort>
{
    public EscortData() { }

    public override void Init()
    {
        base.Init();
    }
}
