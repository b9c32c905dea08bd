/// <summary>
/// Groups enum types for hit reactions, activity grouping, Bezier choice, client-to-server
/// sub-message codes, compensation results, curve tangents, auction operations, mail deletion, key
/// slots, skill effects and grid cell kinds. Enums without explicit values number from zero in
/// declaration order, and an explicit value restarts the count from that point. Where every value
/// is written out, the numbers stay fixed even if members are reordered. Three enums end in a
/// Count, Max or ALL member whose value sits just past the real entries.
/// </summary>
public enum AttackedEffT
{
    Normal,
    HitBack,
    HitDown,
    HitFly,
    Float,
    Hit_Left,
    Hit_Right,
    /// <summary>
    /// Normal through Hit_Right take 0 to 6 implicitly, while None is pinned to -1 outside that
    /// range.
    /// </summary>
    None = -1
};

public enum BelongType
{
    BELONG_TYPE_SevenDay = 0,// 七日活动
    BELONG_TYPE_LimitActivity = 1,// 限时活动
    BELONG_TYPE_CHARGE = 2,// 充值有礼
    BELONG_TYPE_WanderFulActivity = 3,// 精彩活动
    BELONG_TYPE_ALL = 4,//umeng配置所有活动
};

public enum BezierT
{
    None = -1,
    LinearBezier = 0,//线性
    /// <summary>
    /// Takes 1 after LinearBezier's 0, while None is -1.
    /// </summary>
    QuadraticBezier,//二阶
};

public enum C2S_Border_Sub_Msg
{
    C2S_BORDER_SUB_MSG_USE_BUFF = 0,
    C2S_FRONTIER_MINI_MAP_INFO = 1,
    C2S_FRONTIER_RESCUE_PRISONER = 2,
    C2S_FRONTIER_RESCUE_BREAK = 3,
};

/// <summary>
/// With no access modifier, this top-level enum is internal, unlike the public sub-message enums
/// around it.
/// </summary>
enum C2S_Escort_Sub_Msg
{
    C2S_ESCORT_SUB_MSG_NONE = 0,
    C2S_ESCORT_SUB_MSG_REQ_ESCORT = 1,
    C2S_ESCORT_SUB_MSG_CONFIRM_ESCORT = 2,
    C2S_ESCORT_SUB_MSG_EVENT_RESPOND = 3,
    C2S_ESCORT_SUB_MSG_GET_ON = 4,
    C2S_ESCORT_SUB_MSG_GET_OFF = 5,
    C2S_ESCORT_SUB_MSG_SPEED_UP = 6,
    C2S_ESCORT_SUB_MSG_ESCORT_INFO = 7,
    C2S_ESCORT_SUB_MSG_TRANSMIT = 8,
    C2S_ESCORT_SUB_MSG_TEAM_ESCORT_INVITE = 9,
    C2S_ESCORT_SUB_MSG_TEAM_ESCORT_START = 10,
    C2S_ESCORT_SUB_MSG_TEAM_ESCORT_CONFIRM_RES = 11,
    C2S_ESCORT_SUB_MSG_TEAM_ESCORT_CONFIRM_SUBMIT = 12,
    C2S_ESCORT_SUB_MSG_CANCE_AUTO_GETON = 13,
    C2S_ESCORT_SUB_MSG_CALL = 14,
    C2S_ESCORT_SUB_MSG_SHOW_ESCORT = 15,
    C2S_ESCORT_SUB_MSG_SCAN = 16,
    C2S_ESCORT_SUB_MSG_SCAN_CD = 17
};

public enum C2S_Limit_Time_Scene_Sub_Msg
{
    C2S_LIMIT_TIME_SCENE_OPEN_BOX = 0,
    C2S_LIMIT_TIME_QUIT_SCENE = 1
};

public enum C2S_TeamOffer_Sub_Msg
{
    C2S_TEAMOFFER_SUB_MSG_NONE = 0,
    C2S_TEAMOFFER_SUB_MSG_LAUNCH = 1,
    C2S_TEAMOFFER_SUB_MSG_ENTRY_GROUP = 2,
    C2S_TEAMOFFER_SUB_MSG_LEAVE = 3
};

public enum C2S_Tower_SubMsg
{
    /// <summary>
    /// Numbering starts at 1, so the default value 0 matches no member.
    /// </summary>
    C2S_TOWER_SUBMSG_RESET_FLOOR = 1,
    C2S_TOWER_SUBMSG_START_CHALLENGE = 2,
    C2S_TOWER_SUBMSG_SWEEP = 3,
    C2S_TOWER_SUBMSG_LEAVE = 4,
    C2S_TOWER_SUBMSG_REQUEST_PASS_DATA = 5,
    C2S_TOWER_SUBMSG_RECEIVE_PASS_REWARD = 6
};

public enum CampType
{
    None = 0,
    JIANG = 1,
    CHAO = 2,
};

public enum COMPENSATE_SERVER_CUSTOMMSG
{
    /// <summary>
    /// Tip, Detail and Result take 0, 1 and 2 implicitly.
    /// </summary>
    COMPENSATE_SC_Tip,
    COMPENSATE_SC_Detail,
    COMPENSATE_SC_Result
};

public enum CompensateGetResult
{
    CompensateGetResult_Succ = 0,
    CompensateGetResult_NoThreeStar = 1,
    CompensateGetResult_NoneReward = 2,
    CompensateGetResult_CapitalLack = 3,
    CompensateGetResult_BagSpace = 4,
    CompensateGetResult_UnKnown = 5,
}

public enum CompensateGetType
{
    CompensateGet_Free = 0,
    CompensateGet_Buy = 1,
}


public enum CompensateType
{
    CompensateType_Nation_Task = 0,//国家任务
    CompensateType_Escort = 1,   //国家押镖
    CompensateType_Spy = 2,//国家刺探
    CompensateType_Daily = 3,//日常
    CompensateType_Team_Offer = 4,// 3v3赏金
    CompensateType_Team_Secret = 5,//3v3秘境
    /// <summary>
    /// Max is 6, one past the last real type at 5, so it equals the count of the six types above.
    /// </summary>
    CompensateType_Max = 6,
}

public enum CurveAutoTangentModes
{
    None = 0,
    Smooth = 1,
    Flatten = 2,
    RightLinear = 3,
    RightConstant = 4,
    LeftLinear = 5,
    LeftConstant = 6,
    BothLinear = 7,
    BothConstant = 8,
    /// <summary>
    /// Count is 9, the number of modes from None at 0 to BothConstant at 8.
    /// </summary>
    Count = 9,
}

/// <summary>
/// This enum is internal, and its codes start at 1 and run without gaps to 14.
/// </summary>
internal enum CS_AUCTION
{
    SM_CS_AUCTION_LIST = 1,       //拍卖行物品信息
    SM_CS_AUCTION_BUY = 2,        //购买拍卖物品信息
    SM_CS_AUCTION_PUTON = 3,     //上架
    SM_CS_AUCTION_PUTOUT = 4,    //下架
    SM_CS_AUCTION_QUERY_SELF = 5,   //自己的上架物品列表
    SM_CS_AUCTION_FAVORITE = 6,   //收藏物品
    SM_CS_AUCTION_FAVORITE_LIST = 7,  //收藏列表
    SM_CS_AUCTION_RECORD = 8,       //拍卖记录
    SM_CS_AUCTION_UNLOCK_STALL = 9,  //解锁
    SM_CS_AUCTION_PRE_SALE_LIST = 10,   //转售物品
    SM_CS_AUCTION_STATISTICS_LIST = 11,//统计列表
    SM_CS_AUCTION_PICK_UP_PROFIT =12,//收取利润
    SM_CS_AUCTION_REPUTON = 13,
    SM_CS_AUCTION_DEL_FAVORITE = 14
};

internal enum EmAuctionOP
{
    EM_AUCTION_OP_PUTON = 1,
    EM_AUCTION_OP_PUTOUT = 2
};

public enum EMsgSwitchRole
{
    EMSG_SWITCH_ROLE_REPLY = 0,
    EMSG_SWITCH_STATUS_1 = 1, //看到切换按钮
    EMSG_SWITCH_STATUS_2 = 2  //看到切换动画
};

public enum DeliveryMethod
{
    Instant,
    Projectile
}

public enum DelectMailErrorCode
{         
	/// <summary>
	/// Failure is 0, the enum's default value, so an unset code reads as DelectFailed.
	/// </summary>
	DelectFailed=0, //未知
	DelectSucceed=1, //删除成功
	HasAttachments=2,//含有附件
	ErrorMail=3,//邮件丢失
}

//CustomKeyCode
public enum CustomKeyCode
{
    None = -1,
    SmallMap = 0,
    BitMap = 1,
    Joystick = 2,
    Attack1 = 3,
    Skill1 = 4,
    Skill2 = 5,
    Skill3 = 6,
    Skill4 = 7,
    Skill5 = 8,
    Skill6 = 9,
    Skill7 = 10,
    Skill8 = 11,
    Skill9 = 12,
    Skill10 = 13,
    /// <summary>
    /// Buttons jump to 30, which leaves 14 to 29 unused after Skill10 at 13.
    /// </summary>
    Button1 = 30,
    Button2 = 31,
    Button3 = 32,
}

public enum EffectT
{
    /// <summary>
    /// Min is 0 and is the default value, and real effects start at PointEffect 1.
    /// </summary>
    Min = 0,
    PointEffect = 1,
    CylinderHit = 2,
    RectangularHit = 3,
    TeleportLocation = 4,
    IgnoreCollision = 5,
    CameraShake = 6,
    SkillDisplacement = 7,
    ZoomCamera = 8,
    PlaySound = 9,
    SkillBlink = 10,
    ShootBullet = 11,
    RotateCamera = 12,
};

public enum EGridType
{
    /// <summary>
    /// Values run 0 to 7 in order, so they are sequential indices rather than distinct bit masks.
    /// </summary>
    IsTree = 0,
    IsWalkBlocker,
    IsFlyBlocker,
    IsBuildBlocker,
    IsDynamicWalkBlocker,
    IsBlight,
    IsNoWater,
    IsCliff
}
