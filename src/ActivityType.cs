/// <summary>
/// No member is 0, so default(ActivityType) matches no named kind.
/// </summary>
public enum ActivityType
{
    EquipEnhance = 1,//装备强化
    GemMount = 2, // 宝石镶嵌
    EquipClear = 3,//装备清洗
    EquipMelt = 4, // 装备熔炼
    Ride = 5,//羽翼激活
    Mark = 6,// 铭文开通
    Skill = 7,//技能升级
    Pet = 8,//宠物
    Rank = 11,//排行榜达标
    GuildSkill=12,//公会技能
    MeridianLevel=10,//经脉等级
    EquipMagic = 9,//装备附魔
    BianStone = 13,
    MysticalBook = 14,//武学
}
