/*
 * Client-side records for pack items, whose derived values are computed from BianstoneMain and
 * BianstoneLevel templates on each read, plus per-pack capacity data.
 */
using UnityEngine;
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
/// <summary>
///主数据
/// </summary>
public class PackDataViewBaseItem
{
	public int stackNumber;					//物品数量
	public string uniqueId;					//物品唯一标识符
	public int battleAbility;				//物品战力
	public int endTime;						//限时道具时间
	public int index;						//和【confi】对应索引
	public ItemInfo itemInfo;				//配置表数据
	public bool bLock;						//是否锁定
	public bool bTrade;						//是否交易

	public int level;	//等级
	/// <summary>
	/// Template key joins strID and iColorLevel as text; returns 0 when no template matches.
	/// </summary>
	public int basePackage {
		get {
			TplBianStoneMain bian = TemplateManager.GetTemplateData<BianstoneMainData>().GetTemplate(itemInfo.strID + itemInfo.iColorLevel);
			if (bian != null) {
				return bian.BasePackage + level;
			}
			return 0;
		}
	}

	public int bianStoneExp;
	/// <summary>
	/// Adds the template's AddExp, bianStoneExp and the NeedExp of levels 1 through level. For
	/// example, level 2 with needs 100 and 150, AddExp 50 and bianStoneExp 30 gives 330.
	/// </summary>
	public int totalExp {	//总经验
		get {
			TplBianStoneMain bian = TemplateManager.GetTemplateData<BianstoneMainData>().GetTemplate(itemInfo.strID + itemInfo.iColorLevel);
			BianstoneLevelData bianStoneLevel = TemplateManager.GetTemplateData<BianstoneLevelData>();
			int exp = 0;
			for (int i = 1; i <= level; ++i) {
				exp+=bianStoneLevel.GetTemplate(i).NeedExp;
			}
			return (bian != null ? bian.AddExp : 0) + bianStoneExp + exp;
		}
	}
	public Dictionary<int,List<int>> packageDic = new Dictionary<int, List<int>>();            //key：背包ID , value:背包内ID
	/// <summary>
	/// Falls back to bianStoneExp when no template exists for the next level.
	/// </summary>
	public int NeedExp {		//需要经验
		get {
			TplBainStoneLevel temp = TemplateManager.GetTemplateData<BianstoneLevelData>().GetTemplate(level + 1);
			if (temp!= null) {
				return temp.NeedExp;
			} else {
				return bianStoneExp;
			}
		}
	}

	public int StackNumber {
		get {
			// Rounds half up for a non-negative ratio, so 3 items at 0.5 give (int)2.0 = 2. A
			// negative ratio returns the raw count.
			if(ratio>=0) {
				return (int)(stackNumber*ratio+0.5f); 	
			}else{
				return stackNumber;	
			}
		}
	}
	public float ratio = 1f;
}

public class PackageDataViewItem
{
	public int mLockedGrid;	//背包未解锁前的东西打开，锁住的格子数量。解锁之后每个锁住的格子对应到背包中能放置物品的具体位置
	/// <summary>
	/// Capacity minus locked grids minus items held by the shared PackageDataView, so 60 - 10 - 35
	/// = 15; capacity starts at -1.
	/// </summary>
	public int FreePackBoxCount {get{return mCapactity - mLockedGrid - Instance.Get<PackageDataView>().mPackItems.Count;}}
	public int mCapactity = -1;	//背包容量
}

public class PackDataViewEquipmentItem : PackDataViewBaseItem
{
	public List<ItemInfo> mountInfos;
	public List<int> refineData = new List<int>();
	
	public int strLevel;	//装备强化等级
	public int equipPos;	//	0==背包内  1==玩家身上的装备
	public int enchantBasePack;	//附魔背包ID
	public string enchantId;	//附魔装备ID
}

public class PackDataViewJewelItem : PackDataViewBaseItem
{	
	public int partIndex;
	public int gemIndex;
}
