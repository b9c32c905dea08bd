/*
 * Holds talent rows keyed by GiftID, with lookups by id or by talent book.
 */
using System.Xml.Serialization;
using ProtoBuf;


public class PartnerGiftData : TemplateDict<string, PartnerGiftTpl>
{
	/// <summary>
	/// Checks HasTemplate first, so a missing key returns null instead of reaching GetTemplate.
	/// </summary>
	public PartnerGiftTpl GetTpl(string key)
	{
		if (HasTemplate(key))
		{
			return GetTemplate(key);
		}
		return null;
	}

	/// <summary>
	/// 得到仙侣天赋信息
	/// </summary>
	/// <param name="bookID">天赋组ID</param>
	/// <returns></returns>
	public PartnerGiftTpl GetTplByBookID(string bookID)
	{
		for (int i = 0; i < data.Length; ++i)
		{
			if (data[i].Book == bookID)
			{
				return data[i];
			}
		}
		return null;
	}

	/// <summary>
	/// 得到指定仙侣天赋的上下级
	/// </summary>
	/// <param name="bookID">天赋组ID</param>
	/// <returns></returns>
	public string[] GetGiftsByBookID(string bookID)
	{
		// Finds the first row of bookID in data order. A Grade 0 row pairs with the row after it,
		// and any other grade pairs with the row before it, so the rows of one book must sit next
		// to each other. Example: rows A (grade 0) then B (grade 1) of one book give [A's GiftID,
		// B's GiftID]. When no row has the book, the result is null.
		int Index = -1;
		string[] results = new string[2];
		
		for (int i = 0; i < data.Length; ++i)
		{
			if (data[i].Book == bookID)
			{
				Index = i;
				break;
			}
		}
		if (Index == -1)
		{
			return null;
		}
		if (data[Index].Grade == 0)
		{
			results[1] = data[Index + 1].GiftID;
		}
		else
		{
			results[1] = data[Index - 1].GiftID;
		}
		results[0] = data[Index].GiftID;
		return results;
	}
}
