/// <summary>
/// Names the integer ids of custom messages as public constants, so code that sends or handles
/// these messages can use an id by name instead of a bare number. The class holds only const
/// fields, with no methods and no state, and each name is simply bound to its value. The ids fall
/// into numeric bands such as 1–32, 201–212, 401–495, 601–616, 1001–1004, 1401–1410 and 2001–2004.
/// The declarations are not sorted by value, and four pairs of names share a value.
/// </summary>
public class CallbackDefine
{
    /// <summary>
    /// These are const fields, so C# compiles each value into every assembly that uses it. After
    /// changing a number here, rebuild all referencing code, or that code keeps the old value.
    /// </summary>
    public const int SERVER_CUSTOMMSG_SYSINFO = 1;
    public const int SERVER_CUSTOMMSG_SPEECH = 2;
    public const int SERVER_CUSTOMMSG_VIRTUALREC_ADD = 3;
    public const int SERVER_CUSTOMMSG_VIRTUALREC_CLEAR = 4;
    public const int SERVER_CUSTOMMSG_VIRTUALREC_UPDATE = 5;
    public const int SERVER_CUSTOMMSG_VIRTUALREC_UPDATE_ROW = 6;
    /// <summary>
    /// At 32, SWITCH_ROLE is the top of the low 1–32 band, even though it is written here next to
    /// ids in the 480s.
    /// </summary>
    public const int SERVER_CUSTOMMSG_SWITCH_ROLE = 32;
    public const int SERVER_CUSTOMMSG_TEAMOFFER = 482;
    public const int SERVER_CUSTOMMSG_SWITCH_GROUP_EFFECT = 483;
    /// <summary>
    /// Declared out of numeric order: 7 follows 482 and 483 here. Reading the list top to bottom is
    /// not a reliable way to tell whether an id is taken, so search by value.
    /// </summary>
    public const int SERVER_CUSTOMMSG_VIRTUALREC_REMOVE_ROW = 7;
    public const int SERVER_CUSTOMMSG_BOSS_INVADE = 484;
    public const int SERVER_CUSTOMMSG_SNATCH_TREASURE = 488;
    public const int SERVER_CUSTOMMSG_FRIEND = 485;
    public const int SERVER_CUSTOMMSG_SHOWMESSAGEBOX = 8;
    public const int SERVER_CUSTOMMSG_SHOWINPUTBOX = 9;
    public const int SERVER_CUSTOMMSG_EFFECT = 10;
    public const int SERVER_CUSTOMMSG_DISPLAY = 11;
    public const int SERVER_CUSTOMMSG_ESCAPE_LOCK = 22;
    public const int SERVER_CUSTOMMSG_QUERY_PUSH_CONFIG = 23;
    public const int SERVER_CUSTOMMSG_SNS_DATA = 24;
    public const int SERVER_CUSTOMMSG_SNS_PUSH_MODULE = 25;
    public const int SERVER_CUSTOMMSG_HISTORY_SPEECH = 26;
    public const int SERVER_CUSTOMMSG_CONNECT_CLOSE = 28;
    public const int SERVER_CUSTOMMSG_BACKGROUND = 29;
    public const int SERVER_CUSTOMMSG_GMCC = 30;
    public const int SERVER_CUSTOMMSG_ADD_FORCE_VISUAL_OBJ = 31;
    public const int SERVER_CUSTOMMSG_RANKING = 201;
    public const int SERVER_CUSTOMMSG_ITEM_DROP = 202;
    public const int SERVER_CUSTOMMSG_VOICE_INFO = 203;
    public const int SERVER_CUSTOMMSG_SHOP_INFO = 204;
    public const int SERVER_CUSTOMMSG_DYNAMIC_ACTIVITY = 205;
    public const int SERVER_CUSTOMMSG_LIMIT_GIFT = 287;
    public const int SERVER_CUSTOMMSG_FUND = 288;
    public const int SERVER_CUSTOMMSG_LIMIT_PET = 206;
    public const int SERVER_CUSTOMMSG_BLACK_SHOP_OPEN = 207;
    public const int SERVER_CUSTOMMSG_BLACK_SHOP_CLOSE = 208;
    public const int SERVER_CUSTOMMSG_QUERY_BLACK_SHOP_INFO = 209;
    public const int SERVER_CUSTOMMSG_GLOBAL_RANK_LIST = 210;
    public const int SERVER_CUSTOMMSG_CAPITAL_EXCHANGE_SUC = 211;
    public const int SERVER_CUSTOMMSG_ADDFRIEND_CONFIRM = 401;
    public const int SERVER_CUSTOMMSG_LOOKUP_FRIEND_INFO = 402;
    public const int SERVER_CUSTOMMSG_GUILD = 403;
    /// <summary>
    /// Shares 404 with SERVER_CUSTOMMSG_SELECT_CAMP further down, so the number alone does not tell
    /// the two names apart. A C# switch cannot list both as separate case labels, because duplicate
    /// case values do not compile.
    /// </summary>
    public const int SERVER_CUSTOMMSG_ADD_NATION_CONFIRM = 404;
    public const int SERVER_CUSTOMMSG_LOOK_ITEM_ECHO = 405;
    public const int SERVER_CUSTOMMSG_LOOK_EQUIPS_ECHO = 406;
    public const int SERVER_CUSTOMMSG_CAMP_BATTLE = 407;
    public const int SERVER_CUSTOMMSG_CAMP_BATTLE_LOGIC = 408;
    public const int SERVER_CUSTOMMSG_INVINCIBLE_EFFECT = 409;
    public const int SERVER_CUSTOMMSG_OFFLINE_INFO = 410;
    public const int SERVER_CUSTOMMSG_OFFLINE_REQUEST = 411;
    public const int SERVER_CUSTOMMSG_REQUEST = 412;
    public const int SERVER_CUSTOMMSG_SHOW_TEAM_DISCRIPTION = 413;
    public const int SERVER_CUSTOMMSG_CHANGE_CLONE = 414;
    public const int SERVER_CUSTOMMSG_AWARD_GET = 415;
    public const int SERVER_CUSTOMMSG_NEW_NOTIFY = 416;
    public const int SERVER_CUSTOMMSG_AWARD_MEET = 417;
    public const int SERVER_CUSTOMMSG_DEAD_MANAGER = 419;
    /// <summary>
    /// 418 is declared after 419. The 400 band has numbers that no name here uses, such as 422,
    /// 428, 429, 436, 444, 445 and 455.
    /// </summary>
    public const int SERVER_CUSTOMMSG_SECRET_SCENE = 418;
    public const int SERVER_CUSTOMMSG_GUILD_BONUS = 453;
    public const int SERVER_CUSTOMMSG_RELIVE_TIPS = 420;
    public const int SERVER_CUSTOMMSG_RIDE = 421;
    public const int SERVER_CUSTOMMSG_PUBLIC_OFFICE = 423;
    /// <summary>
    /// The prefix is spelled SERVER_COSTOMMSG_ here and on the next line, so a search for
    /// SERVER_CUSTOMMSG_ skips ids 424 and 425.
    /// </summary>
    public const int SERVER_COSTOMMSG_FACADE = 424;
    public const int SERVER_COSTOMMSG_GETINFO = 425;
    public const int SERVER_CUSTOMMSG_LOOK_SHOWOFF_ITEM_ECHO = 426;
    public const int SERVER_CUSTOMMSG_DAILY_ACTIVITY = 427;
    public const int SERVER_CUSTOMMSG_MAP = 430;
    public const int SERVER_CUSTOMMSG_INSTANCE_ZONES = 431;
    public const int SERVER_CUSTOMMSG_DEAD_MANAGER_POSI = 432;
    public const int SERVER_CUSTOMMSG_NATION_OFFICIAL_MODULE = 433;
    public const int SERVER_CUSTOMMSG_PET = 434;
    public const int SERVER_CUSTOMMSG_GUILD_ACTIVITY = 435;
    public const int SERVER_CUSTOMMSG_WORLD_BOSS_ACTIVE = 437;
    public const int SERVER_CUSTOMMSG_RED_PACKET_MODULE = 438;
    public const int SERVER_CUSTOMMSG_COMPENSATE_REWARD = 439;
    public const int SERVER_CUSTOMMSG_POPULAR = 441;
    public const int SERVER_CUSTOMMSG_INVEST = 442;
    public const int SERVER_CUSTOMMSG_DRINK = 443;
    public const int SERVER_CUSTOMMSG_LOAT_AWARD = 446;
    public const int SERVER_CUSTOMMSG_TEAM_SCENE = 447;
    public const int SERVER_CUSTOMMSG_SYSTEM_MAIL = 448;
    public const int SERVER_CUSTOMMSG_TEAM = 449;
    public const int SERVER_CUSTOMMSG_CHASE = 450;
    public const int SERVER_CUSTOMMSG_SEVEN_DAYS = 451;
    public const int SERVER_CUSTOMMSG_OFFICER_WORSHIP = 452;
    public const int SERVER_CUSTOMMSG_ANSWER = 454;
    public const int SERVER_CUSTOMMSG_GUILD_DINE = 456;
    public const int SERVER_CUSTOMMSG_REQUEST_NEW_NOTIFY = 457;
    public const int SERVER_CUSTOMMSG_GUILD_PRESENT = 458;
    public const int SERVER_CUSTOMMSG_WORLD_TOWER = 459;
    public const int SERVER_CUSTOMMSG_FIRE_MODULE = 460;
    /// <summary>
    /// Has the same value, 464, as SERVER_CUSTOMMSG_LOVER below, so the number alone does not say
    /// which of the two names was meant.
    /// </summary>
    public const int SERVER_CUSTOMMSG_OFFER_REWARD = 464;
    public const int SERVER_CUSTOMMSG_MASTER_APRTC = 479;
    /// <summary>
    /// Has the same value, 466, as SERVER_CUSTOMMSG_MARRY declared below.
    /// </summary>
    public const int SERVER_CUSTOMMSG_STATE_BANQUET = 466;
    /// <summary>
    /// Has the same value, 461, as SERVER_CUSTOMMSG_REVENGE_ARENA declared below.
    /// </summary>
    public const int SERVER_CUSTOMMSG_DIG_TREASURE = 461;
    public const int SERVER_CUSTOMMSG_GVG_BATTLE = 462;
    public const int SERVER_CUSTOMMSG_LEVEL_LOCK = 463;
    public const int SERVER_CUSTOMMSG_LOVER = 464;
    public const int SERVER_CUSTOMMSG_ACT_PRINCESS_BLESS = 486;
    public const int SERVER_CUSTOMMSG_PRACTICE_SCENE = 489;
    public const int SERVER_CUSTOMMSG_SCENES_BOX = 490;
    public const int SERVER_CUSTOMMSG_SEVEN_DAY_OBJ = 491;
    public const int SERVER_CUSTOMMSG_EQUIP_STRENTHEN = 601;
    public const int SERVER_CUSTOMMSG_EQUIP_SMELT = 602;
    public const int SERVER_CUSTOMMSG_JEWEL_INLAY = 603;
    public const int SERVER_CUSTOMMSG_SOUL_INLAY = 604;
    public const int SERVER_CUSTOMMSG_CONTAINER = 605;
    public const int SERVER_CUSTOMMSG_CALLHELP = 606;
    public const int SERVER_CUSTOMMSG_ITEM_REMIND = 607;
    public const int SERVER_CUSTOMMSG_EQUIP_FORGING = 608;
    public const int SERVER_CUSTOMMSG_EQUIP_BAPTISE_RESULT = 609;
    public const int SERVER_CUSTOMMSG_WING_SYSTEM = 613;
    public const int SERVER_CUSTOMMSG_FUWEN_LOTTERY_SUCCESS = 614;
    public const int SERVER_CUSTOMMSG_FUWEN_LOTTERY_VIP_NUMS = 615;
    public const int SERVER_CUSTOMMSG_ITEM_COMPOSE = 616;
    /// <summary>
    /// 802, 803 and 804 (LOCATION_CONVOY, declared further down) form a small band of their own.
    /// </summary>
    public const int SERVER_CUSTOMMSG_BOSS_INFO = 802;
    public const int SERVER_CUSTOMMSG_WAR_WEAPONS = 803;
    public const int SERVER_CUSTOMMSG_SKILL_UPGRADE = 1001;
    public const int SERVER_CUSTOMMSG_SKILL_SHORTCUT = 1002;
    public const int SERVER_CUSTOMMSG_SERVER_TIME = 1003;
    public const int SERVER_CUSTOMMSG_CHECK_STRENGTH = 1004;
    public const int SERVER_CUSTOMMSG_SIGN_IN = 1100;
    public const int SERVER_CUSTOMMSG_MONTH_CARD = 1101;
    public const int SERVER_CUSTOMMSG_EAI_GET_GIFT_SUCCUSS = 1102;
    public const int SERVER_CUSTOMMSG_NATION = 1104;
    public const int SERVER_CUSTOMMSG_GUIDE_BATTLE = 1201;
    public const int SERVER_CUSTOMMSG_SKILL = 1401;
    public const int SERVER_CUSTOMMSG_SKILL_REQUEST_TARGET_POS = 1402;
    public const int SERVER_CUSTOMMSG_SKILL_LOCATE_OBJECT = 1403;
    public const int SERVER_CUSTOMMSG_SKILL_RANDOM_MULTI_ATTACK = 1404;
    public const int SERVER_CUSTOMMSG_SKILL_DEAD_EFFECT = 1405;
    public const int SERVER_CUSTOMMSG_SKILL_HIT_FAILED = 1406;
    /// <summary>
    /// 1407 is unused, and 1409 (START_SCENE) is declared further down, so the 1401–1410 band is
    /// split across two places.
    /// </summary>
    public const int SERVER_CUSTOMMSG_TRANSLATE_CONFIRM = 1408;
    public const int SERVER_CUSTOMMSG_MERIDIAN = 1410;
    public const int SERVER_CUSTOMMSG_SHOWAWARD_MSG = 1601;
    public const int SERVER_CUSTOMMSG_QUEST_MSG = 1602;
    public const int SERVER_CUSTOMMSG_ARENA_MSG = 1801;
    public const int SERVER_CUSTOMMSG_PAY = 1901;
    public const int SERVER_CUSTOMMSG_SHOP = 1902;
    public const int SERVER_CUSTOMMSG_BUY_INFO = 1903;
    /// <summary>
    /// 440 is declared here, away from its neighbours 439 and 441 near the top of the 400 band.
    /// </summary>
    public const int SERVER_CUSTOMMSG_ACHIEVEMENT = 440;
    /// <summary>
    /// 1103 fills the gap between 1102 and 1104 declared above.
    /// </summary>
    public const int SERVER_CUSTOMMSG_CHANGE_NAME = 1103;
    /// <summary>
    /// 510 stands alone between the 400 and 600 bands.
    /// </summary>
    public const int SERVER_CUSTOMMSG_ACTIVATE_FUNCTION = 510;
    public const int SERVER_CUSTOMMSG_BATTLE_WAR = 2001;
    public const int SERVER_CUSTOMMSG_PVP_WAR = 2002;
    public const int SERVER_CUSTOMMSG_DA_YAN_WU = 2003;
    public const int SERVER_CUSTOMMSG_BATTLE_GVG_LOGIC = 2004;
    public const int SERVER_CUSTOMMSG_WANTED = 2222;
    public const int SERVER_CUSTOMMSG_AUCTION = 480;
    /// <summary>
    /// Neither this constant nor the next has the SERVER_CUSTOMMSG_ prefix, though both are plain
    /// ints in the same class. 200 lies just below the 201–212 band.
    /// </summary>
    public const int GUILD = 200;
    public const int UPDATE_REGIONMAP_UNITS = 952;
    /// <summary>
    /// 2000 sits directly below the 2001–2004 band. 2222, above, is the highest id in the class.
    /// </summary>
    public const int SERVER_CUSTOMMSG_MARKER = 2000;
    public const int SERVER_CUSTOMMSG_REVENGE_ARENA = 461;
    public const int SERVER_CUSTOMMSG_ESCORT = 465;
    public const int SERVER_CUSTOMMSG_BORDER = 477;
    public const int SERVER_CUSTOMMSG_TIME_LIMIT_SCENE = 481;
    public const int SERVER_CUSTOMMSG_SELECT_CAMP = 404;
    public const int SERVER_CUSTOMMSG_LOCATION_CONVOY = 804;
    public const int SERVER_CUSTOMMSG_PRISONER = 478;
    public const int SERVER_CUSTOMMSG_START_SCENE = 1409;
    public const int SERVER_CUSTOMMSG_ACT_WISH = 487;
    public const int SERVER_CUSTOMMSG_INFORMAL_PVP = 493;
    public const int SERVER_CUSTOMMSG_MARRY = 466;
    public const int SERVER_CUSTOMMSG_SEVEN_DAILY_CHARGE = 494;
    public const int SERVER_CUSTOMMSG_SEVEN_DIVINE_WEAPON = 495;
    /// <summary>
    /// 212 extends the 201–211 band, which otherwise ends with CAPITAL_EXCHANGE_SUC at 211.
    /// </summary>
    public const int SERVER_CUSTOMMSG_LOTTERY = 212;
}
