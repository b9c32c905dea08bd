/*
 * Declares a bind callback that receives a scene object, plus enums for attributes, chat channels,
 * frontier activity states, and a boss event's state and client/server message codes. Most enums
 * rely on implicit numbering from zero, and the boss-event enums assign every value explicitly.
 */
using UnityEngine;

public delegate void BindCallBackDelelage(Galletro.Client.Core.IGameSceneObject sceneObj);

public enum AttrType
{
    /// <summary>
    /// NULL is 0, so default(AttrType) is NULL, and HP through Sta take 1 to 11.
    /// </summary>
    NULL,
    HP,
    ATT,
    DEF,
    CRITICAL,
    DOD,
    HIT,
    THOUGH,
    MISS,
    Str,
    Dex,
    Sta,
}

public enum ChatType
{
    Private,
    Country,
    World,
    System,
    Guild,
    Team,
    Speaker,
    Guild_System,
    Team_System,
    World2,
    Country_SubChannel,
    Guild_SubChannel,
    World_SubChannel,
    Team_SubChannel,
    /// <summary>
    /// Complex and None jump to 99 and 100, which leaves a gap after Team_SubChannel at 13.
    /// </summary>
    Complex = 99,   // 复合频道，通常是队伍+公会+国家了
    None = 100
}

public enum Border_ACTIV_STATE
{
    /// <summary>
    /// The four states take 0 to 3 implicitly, in declaration order.
    /// </summary>
    FROTIER_BE_HEAD_BEFORE,//活动开始前
    FROTIER_BE_HEAD_OPENINT,//活动开启中
    FROTIER_TOWER_BEGIN,  //玩家进入2分钟倒计时
    FROTIER_TOWER_END,  // 玩家进入呢2分钟
};

public enum BossInvadeState
{
    BOSS_INVADE_READY = 0,
    BOSS_INVADE_START = 1,
    BOSS_INVADE_END = 2,
}

public enum BICampaignC2SMsg
{
    CS_BOSS_INVADE_QUERY_STATUS = 0, //请求boss来袭信息
                              // 领取排名奖励
    CS_BOSS_INVADE_TAKE_REWARD = 1,
    // 请求排行信息
    CS_BOSS_INVADE_QUERY_RANK_INFO = 2,
    // 请求训练馆信息 所有的信息
    CS_BOSS_INVADE_QUERY_TRAIN_INFO = 3,
    // 训练boss
    CS_BOSS_INVADE_TRAIN_BOSS = 4,
    // 请求副本 怪物信息
    CS_BOSS_INVADE_QUERY_STAGE_NPC_INFO = 5,
}

// boss来袭服务器发往客户端消息类型
public enum BICampaignS2CMsg
{
    // 同步boss来袭信息
    SC_SYNC_BOSS_INVADE_INFO = 0,
    // 结算奖励
    SC_ACTIVE_SETTLE_AWARD = 1,
    // 同步状态 玩家激活状态信息
    SC_ACTIVE_STATE_INFO = 2,
    // 是否有领取奖励
    SC_ACTIVE_HAVE_REWARD = 3,
    // 排行信息
    SC_ACTIVE_RANK_INFO = 4,
    // 领取奖励成功
    SC_ACTIVE_TAKE_REWARD_SUC = 5,
    // 训练馆数据
    SC_ACTIVE_BOSS_TRAIN_INFO = 6,
    // 训练bosss成功
    SC_ACTIVE_BOSS_TRAIN_SUC = 7,
    // 副本怪物信息
    SC_ACTIVE_STAGE_NPC_INFO = 8,
    // 活动开启
    SC_ACTIVE_NOTIFY_SCENE_START = 9,
    // 活动结果
    SC_ACTIVE_OVER = 10,
}
