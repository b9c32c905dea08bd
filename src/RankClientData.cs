/// <summary>
/// Int-keyed table of RankClient records whose Init only calls the base Init.
/// </summary>
public class RankClientData : TemplateDict<int, RankClient>
{
    public override void Init()
    {
        base.Init();
    }
}
