/*
 * Plain data holders for the client's chat, guild, group-battle, map-object and partner screens,
 * most of them bare fields filled by callers. A few carry logic. ChatInfo cleans message text,
 * stamps a time lazily and checks the sender's name against the current player. ChatUrl builds
 * link markup from a UI format string. FashionInfo and GuildShopUnit look up their templates
 * through TemplateManager. GroupData keeps a running battle-value average, and GCFMapObject turns
 * a relative countdown into an absolute deadline and back.
 */
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Logic;
using System;

/// <summary>
/// One chat message plus the sender details shown with it; IsMainPlayer can only become true,
/// through the name setter.
/// </summary>
public class ChatInfo
{
    private bool m_isMainPlayer = false;

    public bool IsMainPlayer { get { return m_isMainPlayer; } }
    private String voiceID = string.Empty;
	private int level;
    private int m_vip;
    private int m_GuildTitle;
    private string mModelId;
    public string VoiceID { get { return voiceID; } set { voiceID = value; } }
    private int voiceDate;
    private int rCount;
	public int Level { get { return level; } set { level=value; } }
    public int vip { get { return m_vip; } set { m_vip = value; } }
    public int GuildTitle { get { return m_GuildTitle; } set { m_GuildTitle = value; } }
    public string modelId { get { return mModelId; } set { mModelId = value; } }
    public int VoiceDate { get { return voiceDate; } set { voiceDate = value; } }
    /// <summary>
    /// Each read increments before returning, so it works as a counter and not a plain value: after
    /// RCount = 0, reads give 1, then 2, then 3. A debugger watch or logging that reads it also
    /// advances it.
    /// </summary>
    public int RCount { get { rCount++; return rCount; } set { rCount = value; } }
    private int m_CountryTitle;
    public int CountryTitle { get { return m_CountryTitle; } set { m_CountryTitle = value; } }

    private string m_guildName;
    public string guildName
    {
        get { return m_guildName; }
        set { m_guildName = value; }
    }

    private int m_nation;
    public int nation
    {
        get { return m_nation; }
        set { m_nation = value; }
    }

    private string m_targetName;
    public string targetName
    {
        get { return m_targetName; }
        set { m_targetName = value; }
    }

    private string m_text;
    public string text
    {
        get { return m_text; }
        // Removes every "\n" so a message stays on one line: "hi\nthere" is stored as "hithere".
        // "\r" is kept. The value must not be null, because IndexOf on null throws
        // NullReferenceException.
        set
        {
            if (value.IndexOf("\n") > -1)
                m_text = value.Replace("\n", string.Empty);
            else
                m_text = value;
        }
    }

    private ChatType m_type;
    public ChatType type
    {
        get { return m_type; }
        set { m_type = value; }
    }

    private long m_time = 0;
    public long time
    {
        // The first read while the field is still 0 stamps the current seconds from
        // UtilTools.GetTotleSeconds and keeps them, so an unsent message gets its time when first
        // asked. Later reads return the same value.
        get { if (m_time == 0) { m_time = UtilTools.GetTotleSeconds(); } return m_time; }
        set { m_time = value; }
    }

    public string showTime
    {
        // Unlike time, this does not stamp. It returns an empty string until time has been set or
        // read once, so the order of reads changes what is shown.
        get { if (m_time == 0) { return string.Empty; } return UtilTools.ConverLocSecsToTime(m_time); }
    }

    private string m_name;
    public string name
    {
        get { return m_name; }
        // Besides storing the name, this compares it with the current player's "Name" property to
        // mark the player's own messages. It only ever sets the flag to true, so assigning a
        // different name later leaves an earlier true in place. If there is no current player, the
        // flag is left unchanged.
        set
        {
            m_name = value;

            IGameObject player = Instance.Get<Game>().GetCore().GetCurrentPlayer();
            if (player != null)
            {
                string cmpName = string.Empty;
                player.QueryPropWideStr("Name", ref cmpName);

                if (cmpName.Equals(m_name))
                {
                    this.m_isMainPlayer = true;
                }
            }
        }
    }

    public bool hasVoiceTextShow = false;

    public ChatInfo()
    {

    }

    /// <summary>
    /// Text is assigned before name, and the name setter queries the current player, so the game
    /// core must be reachable when this constructor runs.
    /// </summary>
    public ChatInfo(ChatType type, string name, string text, string modelId, string targetName, byte[] b = null)
    {
        this.type = type;
        this.text = text;
        this.name = name;
        this.modelId = modelId;
    }
}


/// <summary>
/// One clickable link inside a chat line: content is an optional wrapping format, urlContent is the
/// shown text, and url with urlColor feed the link markup.
/// </summary>
public class ChatUrl
{
    public UrlType mType;
    public string content = string.Empty;
    public string urlContent = string.Empty;
    public string url = string.Empty;
    public string urlColor = string.Empty;

    public enum UrlType
    {
        /// <summary>
        /// 玩家名字
        /// </summary>
        Name,
        /// <summary>
        /// 装备
        /// </summary>
        Equip,
        /// <summary>
        /// 道具
        /// </summary>
        Item,
        /// <summary>
        /// 队伍
        /// </summary>
        Team,
        /// <summary>
        /// 链接
        /// </summary>
        Link,
        /// <summary>
        /// 公会红包
        /// </summary>
        GuildRedPacket,
        /// <summary>
        /// 变身卡
        /// </summary>
        BianStone,
        /// <summary>
        /// 护送
        /// </summary>
        Escort,
    }

    public ChatUrl(UrlType type, string content, string urlContent, string url, string urlColor)
    {
        mType = type;
        this.urlContent = urlContent;
        this.content = content;
        this.url = url;
        this.urlColor = urlColor;
    }

    public string mText
    {
        get
        {
            return WarpName();
        }
    }

    public override string ToString()
    {
        return Format();
    }

    /// <summary>
    /// Fills the UI string "ChatUrlFormat" with {0}=urlColor, {1}=url, {2}=urlContent. With an
    /// empty content the bare link is returned. Otherwise content is itself used as a format string
    /// with the link as {0}, so content "Join {0} now" wraps the link. Content with unbalanced
    /// braces makes string.Format throw FormatException.
    /// </summary>
    public string Format()
    {
        string urlstr = string.Format(TextManager.GetUIString("ChatUrlFormat"), urlColor, url, urlContent);
        if (string.IsNullOrEmpty(content))
        {
            return urlstr;
        }
        else
        {
            return string.Format(content, urlstr);
        }
    }

    /// <summary>
    /// Passes content, "[", urlContent and "]" in that order to UtilTools.StringBuilder. Unlike
    /// Format, it adds no colour or url markup.
    /// </summary>
    public string WarpName()
    {
        return UtilTools.StringBuilder(this.content,"[", urlContent, "]");
    }
}

/// <summary>
/// Notice record whose fields are fixed by the constructor; only BLoop can be changed afterwards.
/// </summary>
public class GMCCInfo
{
    private long noticeID;
    private string content;
    private int bLoop;
    private int dTime;
    private int type;
    private int startDTime;

    public long NoticeID { get { return noticeID; } }
    public string Content { get { return content; } }
    public int BLoop { get { return bLoop; } set { bLoop = value; } }
    public int DTime { get { return dTime; } }
    public int Type { get { return type; } }
    public int StartDTime { get { return startDTime; } }

    /// <summary>
    /// The parameter order is id, content, bLoop, dTime, type, startDTime, so type comes before
    /// startDTime even though it is assigned last.
    /// </summary>
    public GMCCInfo(long _id, string _content, int _bLoop, int _dTime,int type ,int _startDTime)
    {
        this.noticeID = _id;
        this.content = _content;
        this.bLoop = _bLoop;
        this.dTime = _dTime;
        this.startDTime = _startDTime;
        this.type = type;
    }
}

public class FashionInfo
{
    public string baseID = string.Empty;
    public string id = string.Empty;
    public int defaultColor;
    private FashionMainTpl tpl;

    /// <summary>
    /// The template key is baseID with the colour number appended as text: id "F10" with color 2
    /// gives "F102". tpl stays null when FashionMainData is missing or has no such key, so GetTpl
    /// callers must handle null.
    /// </summary>
    public FashionInfo(string id, int color)
    {
        this.baseID = id;
        this.defaultColor = color;

        this.id = this.baseID + this.defaultColor;

        FashionMainData data = TemplateManager.GetTemplateData<FashionMainData>();

        if (data != null && data.HasTemplate(this.id))
        {
            this.tpl = data.GetTemplate(this.id);
        }
    }

    public FashionMainTpl GetTpl()
    {
        return this.tpl;
    }
}

public class GuildInfo
{
    public string guildName;
    public int level;
    public string captainName;
    public int num;
    public int maxNum;
    public int exp;
    public int maxExp;
    public int contribution;
    public int maxContribution;
    public int applyNum;
    public int rank;
    public string Announcement = string.Empty;
    public string declaration;
    public int impeachState;
    public int impeachNum;
    public int guildPower;
    public int selfGuildPosition = 10;
    public string bossID;
    public int bossExp;
    public int guildCapital;
    public int danceDestine;
    public int autoAgree;
    public DictionaryEx<GuildActivityMode, GuildActivitysState> dicGuildActivityState;

    /// <summary>
    /// Seeds the activity map with BOSS, DINNER and Break all set to NonMeet, so lookups for these
    /// three modes find an entry before any server update.
    /// </summary>
    public GuildInfo()
    {
        if (this.dicGuildActivityState == null)
        {
            this.dicGuildActivityState = new DictionaryEx<GuildActivityMode, GuildActivitysState>();
            this.dicGuildActivityState.Add(GuildActivityMode.BOSS, GuildActivitysState.NonMeet);
            this.dicGuildActivityState.Add(GuildActivityMode.DINNER, GuildActivitysState.NonMeet);
            this.dicGuildActivityState.Add(GuildActivityMode.Break, GuildActivitysState.NonMeet);
        }
    }
}

public class GuildMemberUnit : System.IComparable
{
    public int guildPosition;
    public string name;
    public int level;
    public int jobPosition;
    public int sex;
    public int contribution;
    public int maxContribution;
    public int fight;
    public int offlinehours;
    public int online;

    /// <summary>
    /// Sort order: guildPosition ascending, then level, fight and maxContribution descending, with
    /// 0 only when all four match. Example: positions 1 and 2 put the position-1 member first
    /// whatever the levels. At equal position, level 60 sorts before level 50. The argument must be
    /// a GuildMemberUnit: another type throws InvalidCastException, and null throws
    /// NullReferenceException.
    /// </summary>
    public int CompareTo(System.Object other)
    {
        int nOtherguildPosition = ((GuildMemberUnit)other).guildPosition;
        if (this.guildPosition > nOtherguildPosition)
        {
            return 1;
        }
        else if (this.guildPosition < nOtherguildPosition)
        {
            return -1;
        }
        else
        {

            int nOtherlevel = ((GuildMemberUnit)other).level;
            if (this.level > nOtherlevel)
            {
                return -1;
            }
            else if (this.level < nOtherlevel)
            {
                return 1;
            }
            else
            {
                int nOtherfight = ((GuildMemberUnit)other).fight;
                if (this.fight > nOtherfight)
                {
                    return -1;
                }
                else if (this.fight < nOtherfight)
                {
                    return 1;
                }
                else
                {
                    int nOthermaxContribution = ((GuildMemberUnit)other).maxContribution;
                    if (this.maxContribution > nOthermaxContribution)
                    {
                        return -1;
                    }
                    else if (this.maxContribution < nOthermaxContribution)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }
    }
}

public class GuildApplyMemberUnit
{
    public string name;
    public int level;
    public int jobPosition;
    public int sex;
    public int fight;
}

public class GuildListUnit
{
    public int rank;
    public string guildName;
    public int level;
    public int num;
    public int maxNum;
    public string captainName;
    public int captainLevel;
    public int apply;
    public string declaration;
    public float clickPoint;
    public int guildPower;
}

public class GuildImpeachUnit
{
    public string captainName;
    public string initiator;
    public int impeachNum;
    public int impeachMaxNum;
    public int impeachLastTimer;
    public bool bImpeached;
}

public class GuildLogUnit
{
    public long time;
    public GuildLogType type;
    public string content;
}

public class GuildShopUnit
{
    public int index;
    public string itemID;
    public int num;

    /// <summary>
    /// Looks up GuildShopData twice, once to test and once to fetch, and returns null for an itemID
    /// with no template.
    /// </summary>
    public GuildShopTpl GeTpl()
    {
        if (TemplateManager.GetTemplateData<GuildShopData>().HasTemplate(this.itemID))
        {
            return TemplateManager.GetTemplateData<GuildShopData>().GetTemplate(this.itemID);
        }
        return null;
    }
}

public class GuildAssistInfo
{
    public int index;
    public int position;
    public string playerName = string.Empty;
    public string itemID = string.Empty;
    public int curGetCount;
    public int maxGetCount;
}

public class GloryRankBlock
{
    public int rankPos;
    public string rankName;
}

public class CrossKillPrompt
{
    public MessageDefine.GVGKillPrompts type;
    public CrossKillPromptObject killObject;
    public CrossKillPromptObject killedObject;
    /// <summary>
    /// Both sides are created up front, so fillers can set killObject and killedObject fields
    /// without null checks.
    /// </summary>
    public CrossKillPrompt()
    {
        this.killObject = new CrossKillPromptObject();
        this.killedObject = new CrossKillPromptObject();
    }
}

public class CrossKillPromptObject
{
    public GCFObjTypes type;
    public int camp;
    public string name;
}

public class GuildMatchData
{
    public string guildName;
    public int rank;
    public int totalMatchCount;
    public int totalWinCount;
    public int totalFailCount;
    public int totalDrawCount;
    public int totalIntegration;
    public int ownIntegration;
}

public class GuildMemberData
{
    public int thisWeekCount;
    public int assistCount;
    public int enrollmentStatus;
    public long remainSeconds;
    public long saveTime;
}

public class GroupMemberData
{
    public bool isEmpty;
    public string playerName;
    public int sex;
    public int guildPos;
    public int playerLevel;
    public int playerJob;
    public int battleValue;
    public int assistType;

    /// <summary>
    /// Copies every field from otherMemberData into this existing instance instead of returning a
    /// new one. A null argument throws NullReferenceException.
    /// </summary>
    public void Clone(GroupMemberData otherMemberData)
    {
        this.isEmpty = otherMemberData.isEmpty;
        this.playerName = otherMemberData.playerName;
        this.sex = otherMemberData.sex;
        this.guildPos = otherMemberData.guildPos;
        this.playerLevel = otherMemberData.playerLevel;
        this.playerJob = otherMemberData.playerJob;
        this.battleValue = otherMemberData.battleValue;
        this.assistType = otherMemberData.assistType;
    }
}

public class GroupData
{
    public int groupType;
    public int groupIndex;
    public bool openStatus;
    public int avaBattle;
    public int memberCount;
    private int totalBattleValue;
    public List<GroupMemberData> memberList = new List<GroupMemberData>();

    /// <summary>
    /// memberCount must be above zero before calling, since it is the divisor. Integer division
    /// truncates: total 250 over 3 members gives avaBattle 83.
    /// </summary>
    public void AddBattleValue(int battleValue)
    {
        this.totalBattleValue += battleValue;
        this.avaBattle = this.totalBattleValue / this.memberCount;
    }

    /// <summary>
    /// Clamps the total at 0 so an over-subtraction cannot give a negative average. It guards
    /// memberCount, so an empty group gets avaBattle 0.
    /// </summary>
    public void MinusBattleValue(int battleValue)
    {
        this.totalBattleValue -= battleValue;
        if (this.totalBattleValue < 0)
        {
            this.totalBattleValue = 0;
        }
        if (this.memberCount > 0)
        {
            this.avaBattle = this.totalBattleValue / this.memberCount;
        }
        else
        {
            this.avaBattle = 0;
        }
    }
}


public class GuildCallMemberInfo
{
    public int id;
    public int job;
    public string Name;
    public int Lv;
    public int BattleAbility;
    public int GameTimes;
    public int HelpTimes;
    public bool isSelect;
    public int sex;
    public int GuildJob;
}

public class GCFBufferData
{
    public GCFObjTypes type;
    public string objectID;
    public string config;
    public int dead;
    public int countDown;
    public float x;
    public float z;
    public GCFBufferData()
    {
        this.type = GCFObjTypes.GVG_OBJ_TYPE_BUFF;
    }
    /// <summary>
    /// Copies only the changing state: dead, countDown and position. type, objectID and config are
    /// kept, and a null source leaves everything as it was.
    /// </summary>
    public void Copy(GCFBufferData data)
    {
        if (data == null)
        {
            return;
        }
        this.dead = data.dead;
        this.countDown = data.countDown;
        this.x = data.x;
        this.z = data.z;
    }
}

/// <summary>
/// Map object state in which countDown holds an absolute deadline in seconds, measured from
/// DateTime ticks, rather than the time remaining.
/// </summary>
public class GCFMapObject
{
    public string objectID;
    public GCFObjTypes type;
    public int camp = -1;
    public string config;
    public int dead = -1;
    private long countDown;
    public float x = -999;
    public float z = -999;
    
    /// <summary>
    /// Stores now plus the given seconds. Example: SetCountDown(30) at second N stores N+30, so
    /// CountDown reads 20 ten seconds later. It uses the local clock from DateTime.Now, so a change
    /// to the device clock shifts the result.
    /// </summary>
    public void SetCountDown(long time)
    {
        System.TimeSpan ts = new System.TimeSpan(System.DateTime.Now.Ticks);
        this.countDown = time + (long)ts.TotalSeconds;
    }

    /// <summary>
    /// Returns the seconds left until the stored deadline, truncated to int. It goes negative once
    /// the deadline has passed instead of stopping at 0.
    /// </summary>
    public int CountDown
    {
        get
        {
            System.TimeSpan ts = new System.TimeSpan(System.DateTime.Now.Ticks);
            return (int)(this.countDown - (long)ts.TotalSeconds);
        }
    }
}

public class PartnerBondAddProperty
{
    public enum PartnerProperty
    {
        MaxHP,
        MinAttack,
        Defend,
        Hit,
        Miss,
        Crit,
        Toug,
        Dex,
        Str,
        Sta,
        None,
    }

    /// <summary>
    /// Defaults to None, the last enum member, until a real property is assigned.
    /// </summary>
    public PartnerProperty type = PartnerProperty.None;
    public string propertyName = string.Empty;
    public float propertyValue;
}

public class RedPacketInfo
{
    public string uid = string.Empty;
    public string playerName = string.Empty;
    public string passwordStr = string.Empty;
    public string messageStr = string.Empty;
    public int residualCount = 0;
}

public class MAApplyMemberInfo
{
    /// <summary>
    /// 角色uid
    /// </summary>
    public string uid = string.Empty;
    /// <summary>
    /// 角色名字
    /// </summary>
    public string name = string.Empty;
    /// <summary>
    /// 性别
    /// </summary>
    public int sex;
    /// <summary>
    /// 职业
    /// </summary>
    public int job;
    /// <summary>
    /// 等级
    /// </summary>
    public int lv;
    /// <summary>
    /// 国家
    /// </summary>
    public int nation;
    /// <summary>
    /// 战力
    /// </summary>
    public int fight;
    /// <summary>
    /// 宣言
    /// </summary>
    public string content = string.Empty;
    /// <summary>
    /// 军团
    /// </summary>
    public string guildName = string.Empty;
}
