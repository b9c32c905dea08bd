/// <summary>
/// Looks up a star-level template by the key id plus star, for example "a" and 3 give "a3", and
/// returns null when no template has that key.
/// </summary>
public class FashionStarData : TemplateDict<string, FashionStarTpl>
{
	public FashionStarTpl GetFashionTpl(string id, int star)
	{
		string key = id + star;
		if (this.HasTemplate(key))
		{
			return this.GetTemplate(key);
		}
		return null;
	}
}
