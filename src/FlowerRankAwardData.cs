/// <summary>
/// Int-keyed table of FlowerRankAwardStruct rows; Init only defers to the base.
/// </summary>
public class FlowerRankAwardData : TemplateDict<int, FlowerRankAwardStruct>
{
	public override void Init()
	{
		base.Init();
	}
}
