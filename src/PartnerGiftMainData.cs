using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;


public class PartnerGiftMainData : TemplateDict<string, PartnerGiftMainTpl>
{
	/// <summary>
	/// 拥有的仙侣的天赋
	/// </summary>
	/// <param name="key">id</param>
	/// <returns>天赋</returns>
	public List<string> GetPartnerGifts(string key)
	{
		if (HasTemplate(key))
		{
			List<string> GiftIDList = new List<string>();

			PartnerGiftMainTpl TemplateItem = GetTemplate(key);

			// Each entry may be "id:extra"; only the part before ':' is kept. An empty TalentList
			// leaves giftArray null, and this loop then adds nothing.
			for (int i = 0; TemplateItem.giftArray != null && i < TemplateItem.giftArray.Length; ++i)
			{
				GiftIDList.Add(TemplateItem.giftArray[i].Split(':')[0]);
			}
			return GiftIDList;
		}
		return null;
	}

	/// <summary>
	/// 得到模板数据
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public PartnerGiftMainTpl GetTpl(string key)
	{
		if (HasTemplate(key))
		{
			return GetTemplate(key);
		}
		return null;
	}
}
