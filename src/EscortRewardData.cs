/// <summary>
/// Reward rows stored by their RewardID string; Init only defers to the base class.
/// </summary>
public class EscortRewardData : TemplateDict<string, Reward>
{
    public EscortRewardData() { }

    public override void Init()
    {
        base.Init();
    }
}
