/*
 * Holds a static table of partner-slot limits per level, built from a binary XML document and
 * queried either by level or by slot index. PaserPartner must run before the lookups: it clears
 * and rebuilds the shared dictionary and may overwrite the two static maxima, which
 * GetRightLvBySlotIndex uses as its upper bound and its fallback result.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using TinyBinaryXml;

public class FriendsDataManager
{
	public class PartnerLevelData
	{
		public int level = 1;
		public int value;
		public int maxPartners;
	}

	static Dictionary<int, PartnerLevelData> partnerLvInfo = new Dictionary<int, PartnerLevelData>();
	public static int maxPopularLv = 10;
	public static int maxPartnerCount = 10;

	public static void ClearPartner()
	{
		partnerLvInfo.Clear();
	}

	/// <summary>
	/// 解析binxml
	/// </summary>
	/// <param name="strContent"></param>
	public static void PaserPartner(byte[] strContent)
	{
		partnerLvInfo.Clear();
		TbXml gameXml = TbXml.Load(strContent);
		TbXmlNode node = gameXml.docNode;
		List<TbXmlNode> nodeList = node.GetNodes("Object/Property");
		// The first Property node is a header row, and the loop skips it even when its ID is not
		// MaxLevel; with fewer than two nodes the table stays empty and the maxima keep their old
		// values.
		if (nodeList != null && nodeList.Count > 1)
		{
			TbXmlNode _sysNode = nodeList[0];
			string _id = _sysNode.GetStringValue("ID");
			if (_id.Equals("MaxLevel"))
			{
				maxPopularLv = UtilTools.IntParse(_sysNode.GetStringValue("Value"));
				maxPartnerCount = UtilTools.IntParse(_sysNode.GetStringValue("Partners"));
			}

			for (int i = 1; i < nodeList.Count; i++)
			{
				TbXmlNode _node = nodeList[i];
				PartnerLevelData _levelData = new PartnerLevelData();
				_levelData.level = UtilTools.IntParse(_node.GetStringValue("ID"));
				_levelData.value = UtilTools.IntParse(_node.GetStringValue("Value"));
				_levelData.maxPartners = UtilTools.IntParse(_node.GetStringValue("Partners"));

				// A repeated level ID replaces the earlier row, so the last one in the document
				// wins.
				if (!partnerLvInfo.ContainsKey(_levelData.level))
				{
					partnerLvInfo.Add(_levelData.level, _levelData);
				}
				else
				{
					partnerLvInfo[_levelData.level] = _levelData;
				}
			}
		}
	}

	/// <summary>
	/// 根据等级获取最大可添加数量
	/// </summary>
	/// <param name="level">等级</param>
	/// <returns></returns>
	public static int GetPartnerMaxCount(int level)
	{
		if (null == partnerLvInfo || partnerLvInfo.Count == 0)
		{
			return 0;
		}

		if (partnerLvInfo.ContainsKey(level))
		{
			return partnerLvInfo[level].maxPartners;
		}

		return 0;
	}

	/// <summary>
	/// 返回可足足可以开启当前栏位的最小等级
	/// </summary>
	/// <param name="index">栏位</param>
	/// <returns></returns>
	public static int GetRightLvBySlotIndex(int index)
	{
		if (index <= 0 || index > maxPartnerCount)
		{
			return maxPopularLv;
		}

		if (null == partnerLvInfo || partnerLvInfo.Count == 1)
		{
			return maxPopularLv;
		}

		PartnerLevelData _lvTemp = new PartnerLevelData();
		_lvTemp.level = maxPopularLv;
		_lvTemp.maxPartners = maxPartnerCount;

		// Picks the row with the smallest maxPartners that still covers index and is below
		// maxPartnerCount; e.g. rows {1:2, 3:4, 5:6}, max 10, index 3 gives level 3.
		foreach (var item in partnerLvInfo.Values)
		{
			if (index <= item.maxPartners && item.maxPartners < _lvTemp.maxPartners)
			{
				_lvTemp = item;
			}
		}
		return _lvTemp.level;
	}
}
