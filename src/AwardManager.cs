/*
 * Turns reward descriptions, either an Award record or comma- and colon-separated strings, into
 * lists of display entries that each hold item info, a count and a ratio. Every public entry point
 * builds a list and hands "id:count" item strings to AddAwardItem. Most then order the result with
 * CompareType, so other item types come first, equipment next and currencies last. Item lookups go
 * through UtilsProp.GetItemInfo, and entries whose info cannot be resolved are dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AwardManager
{
	/// <summary>
	/// Same as ConvertToList(vo) with value true, with percent stored as each entry's ratio.
	/// </summary>
	public static List<PackDataViewBaseItem> SetPercentToList(Award vo, float percent)
	{
		List<PackDataViewBaseItem> list = ConvertToList(vo, true, percent);
		
		return list;
	}

	public static List<PackDataViewBaseItem> ConvertToList(Award vo, bool value = true, float ratio = 1)
	{
		List<PackDataViewBaseItem> list = new List<PackDataViewBaseItem>();

		// With value false, every currency field and both encoded strings are skipped; only
		// vo.ItemList is still added below.
		if (vo.CapitalCopper != 0 && value)//铜钱
		{
			ItemInfo itemInfo = UtilsProp.GetItemInfo("CapitalCopper", 0);
			if (itemInfo != null)
			{
				list.Add(new PackDataViewBaseItem { itemInfo = itemInfo, stackNumber = vo.CapitalCopper, ratio = ratio });
			}
		}

		if (vo.CapitalSilver != 0 && value)
		{
			ItemInfo silverInfo = UtilsProp.GetItemInfo("CapitalSilver", 0);
			if (silverInfo != null)
			{
				list.Add(new PackDataViewBaseItem { itemInfo = silverInfo, stackNumber = vo.CapitalSilver, ratio = ratio });
			}
		}

		if (vo.Exp != 0 && value)
		{
			ItemInfo expInfo = UtilsProp.GetItemInfo("Exp", 0);
			if (expInfo != null)
			{
				list.Add(new PackDataViewBaseItem { itemInfo = expInfo, stackNumber = vo.Exp, ratio = ratio });
			}
		}

		if (vo.CapitalSmelt != 0 && value)
		{
			ItemInfo smeltInfo = UtilsProp.GetItemInfo("CapitalSmelt", 0);
			if (smeltInfo != null)
			{
				list.Add(new PackDataViewBaseItem { itemInfo = smeltInfo, stackNumber = vo.CapitalSmelt, ratio = ratio });
			}
		}

		// The honor amount is shown with the CapitalExploit item info.
		if (vo.CapitalHonor != 0 && value)
		{
			ItemInfo honorInfo = UtilsProp.GetItemInfo("CapitalExploit", 0);
			if (honorInfo != null)
			{
				list.Add(new PackDataViewBaseItem { itemInfo = honorInfo, stackNumber = vo.CapitalHonor, ratio = ratio });
			}
		}

		if (!string.IsNullOrEmpty(vo.CapitalGuildGongxian) && value)
		{
			// Format is "kind:amount" pairs separated by commas, with kind 1 to 4; other kinds
			// find no info and are dropped. Example: "1:30,3:5" adds 30 CapitalGuild and 5
			// GuildMoney.
			string[] guildEntries = vo.CapitalGuildGongxian.Split(new char[]
				{
					','
				});

			string[] a;
			for (int j = 0; j < guildEntries.Length; j++)
			{
				a = guildEntries[j].Split(new char[]
					{
						':'
					});
				ItemInfo guildInfo = null;
				switch (a[0])
				{
					case "1":
						guildInfo = UtilsProp.GetItemInfo("CapitalGuild", 0);
						break;
					case "2":
						guildInfo = UtilsProp.GetItemInfo("GuildBossExp", 0);
						break;
					case "3":
						guildInfo = UtilsProp.GetItemInfo("GuildMoney", 0);
						break;
					case "4":
						guildInfo = UtilsProp.GetItemInfo("GuildExp", 0);
						break;
				}
				if (guildInfo != null)
				{
					list.Add(new PackDataViewBaseItem { itemInfo = guildInfo, stackNumber = UtilTools.IntParse(a[1], 0), ratio = ratio });
				}
			}
		}

		// Currency pairs are "index:amount" with index 0 to 8. Pairs that do not split into
		// exactly two parts, unknown indexes and amounts that parse to 0 are skipped. Example:
		// "1:500,9:7,2:0" adds only 500 CapitalSilver.
		if (!string.IsNullOrEmpty(vo.Capitals) && value)
		{
			string[] capitalEntries = vo.Capitals.Split(new char[]
				{
					','
				});

			string[] a;
			for (int k = 0; k < capitalEntries.Length; k++)
			{
				a = capitalEntries[k].Split(new char[]
					{
						':'
					});
				if (a.Length != 2)
				{
					continue;
				}
				ItemInfo capitalInfo = null;
				switch (a[0])
				{

					case "0":
						capitalInfo = UtilsProp.GetItemInfo("CapitalCopper", 0);
						break;
					case "1":
						capitalInfo = UtilsProp.GetItemInfo("CapitalSilver", 0);
						break;
					case "2":
						capitalInfo = UtilsProp.GetItemInfo("CapitalSmelt", 0);
						break;
					case "3":
						capitalInfo = UtilsProp.GetItemInfo("CapitalExploit", 0);
						break;
					case "4":
						capitalInfo = UtilsProp.GetItemInfo("CapitalBattleSoul", 0);
						break;
					case "5":
						capitalInfo = UtilsProp.GetItemInfo("CapitalBattleHonor", 0);
						break;
					case "6":
						capitalInfo = UtilsProp.GetItemInfo("CapitalChivalry", 0);
						break;
					case "7":
						capitalInfo = UtilsProp.GetItemInfo("CapitalTradeSilver", 0);
						break;
					case "8":
						capitalInfo = UtilsProp.GetItemInfo("CapitalCampvalue", 0);
						break;
				}

				if (capitalInfo != null)
				{
					int number = UtilTools.IntParse(a[1], 0);
					if (number != 0)
					{
						list.Add(new PackDataViewBaseItem { itemInfo = capitalInfo, stackNumber = number, ratio = ratio });
					}
				}
			}
		}
		AddAwardItem(vo.ItemList, list, ratio);
		list.Sort(CompareType);
		return list;
	}


	/// <summary>
	/// Unlike the Award overload, each currency key before ':' is passed straight to GetItemInfo as
	/// an item id, and entries keep the default ratio.
	/// </summary>
	public static List<PackDataViewBaseItem> ConvertToList(string _Capitals, string _Items, bool value = true)
	{
		List<PackDataViewBaseItem> list = new List<PackDataViewBaseItem>();

		if (!string.IsNullOrEmpty(_Capitals))
		{
			string[] capitalArray = _Capitals.Split(new char[] { ',' });
			for (int i = 0; i < capitalArray.Length; i++)
			{
				string[] a = capitalArray[i].Split(new char[] { ':' });
				ItemInfo capitalInfo = a.Length >= 2 ? UtilsProp.GetItemInfo(a[0], 0) : null;
				if (capitalInfo != null)
				{
					list.Add(new PackDataViewBaseItem
						                 {
							                 itemInfo = capitalInfo,
							                 stackNumber = UtilTools.IntParse(a[1], 0)
						                 });
				}
			}
		}

		AddAwardItem(_Items, list);
		list.Sort(CompareType);
		return list;
	}

	/// <summary>
	/// 传入格式按以下序列 奖励id，奖励成长值
	/// </summary>
	public static List<PackDataViewBaseItem> ConvertToList(string _rewards, bool value = true, float ratio = 1, float[] customRatio = null, bool bSort = true)
	{
		// Each comma-separated piece is one "id:count" reward. customRatio is matched by position
		// in the split array, empty pieces included, and pieces beyond its length use ratio.
		// Example: "101:2,,102:5" with customRatio {0.5, 0.8} gives 101 ratio 0.5 and 102 the
		// shared ratio.
		List<PackDataViewBaseItem> list = new List<PackDataViewBaseItem>();

		if (!string.IsNullOrEmpty(_rewards))
		{
			string[] RewardArray = _rewards.Split(new char[] { ',' });

			for (int i = 0; i < RewardArray.Length; i++)
			{
				if (string.IsNullOrEmpty(RewardArray[i]))
				{
					continue;
				}

				if (customRatio != null && i < customRatio.Length)
				{
					AddAwardItem(RewardArray[i], list, customRatio[i]);
				}
				else
				{
					AddAwardItem(RewardArray[i], list, ratio);
				}
			}
		}

		if (bSort)
		{
			list.Sort(CompareType);
		}

		return list;
	}

	/// <summary>
	/// Comparer for List.Sort. It returns 0 for the same type or a null entry, 1 when a is a
	/// currency or is equipment facing a non-currency, and otherwise -1. The result is other types,
	/// then Equip, then Capital; List.Sort is not stable, so entries of the same type may change
	/// order.
	/// </summary>
	private static int CompareType(PackDataViewBaseItem a, PackDataViewBaseItem b)
	{
		if (a == null || b == null || a.itemInfo.itemType == b.itemInfo.itemType)
		{
			return 0;
		}
		if (a.itemInfo.itemType == ItemInfoType.Capital || (b.itemInfo.itemType != ItemInfoType.Capital && a.itemInfo.itemType == ItemInfoType.Equip))
		{
			return 1;
		}

		return -1;
	}

	/// <summary>
	/// Accepts both ';' and ',' as separators, uses ratio 1 and keeps input order.
	/// </summary>
	public static List<PackDataViewBaseItem> ActivityToAward(string awards)
	{
		List<PackDataViewBaseItem> list = new List<PackDataViewBaseItem>();
		if (!string.IsNullOrEmpty(awards))
		{
			string[] awardArray = awards.Split(new char[] { ';', ',' });

			for (int i = 0; i < awardArray.Length; i++)
			{
				if (!string.IsNullOrEmpty(awardArray[i]))
				{
					AddAwardItem(awardArray[i], list);
				}
			}
		}

		return list;

	}

	/// <param name="itemsStr"> 物品字符串格式为:1:2 表示为物品Id=1，物品数量=2</param>
	private static void AddAwardItem(string itemsStr, List<PackDataViewBaseItem> list, float ratio = 1)
	{
		// With no role nothing is added, because the role's Job is needed to filter equipment.
		if (string.IsNullOrEmpty(itemsStr))
			return;

		if (ObjectManager.mRole == null)
			return;

		string[] item = itemsStr.Split(new char[] { ',' });
		for (int j = 0; j < item.Length; j++)
		{
			string[] param2 = item[j].Split(new char[] { ':' });
			if (param2.Length >= 2)
			{
				ItemInfo itemInfo = UtilsProp.GetItemInfo(param2[0], UtilTools.IntParse(param2[1], 0));
				if (itemInfo != null)
				{
					RoleInfoTpl roleInfoTpl = TemplateManager.GetTemplateData<RoleInfoData>().GetTemplate(ObjectManager.mRole.mstrModel);
					if (roleInfoTpl == null)
					{ continue; }

					int playerJob = roleInfoTpl.Job;

					// Equipment is kept only if it suits the player's job and counts as one piece,
					// and stones also count as one. Any other item uses the parsed count, so
					// "5001:3" gives a stack of 3.
					if (itemInfo is EquipItemInfo)
					{
						EquipItemInfo equip = itemInfo as EquipItemInfo;

						if (UtilsProp.CheckSuitEquip(playerJob, equip.iClasslimit))
						{
							list.Add(new PackDataViewBaseItem { itemInfo = itemInfo, stackNumber = 1, ratio = ratio });
						}
					}
					else if (itemInfo is BianstoneInfo)
					{
						list.Add(new PackDataViewBaseItem { itemInfo = itemInfo, stackNumber = 1, ratio = ratio });
					}
					else
					{
						list.Add(new PackDataViewBaseItem { itemInfo = itemInfo, stackNumber = UtilTools.IntParse(param2[1], 0), ratio = ratio });
					}
				}
			}
		}
	}
}
