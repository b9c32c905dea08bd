/// <summary>
/// Int-keyed table of FriendGift rows; Init only defers to the base.
/// </summary>
public class FriendGiftData : TemplateDict<int, FriendGift>
{
	public override void Init()
	{
		base.Init();
	}
}
