/*
 * Holds client-side NPC definitions read from XML Property rows, one NpcClientTpl per ID, with
 * display, combat and spawn settings. Init turns the two integer flags ImmediatelyCreate and
 * AttackDontRotation into booleans, so those booleans mean nothing until Init has run on the row.
 * NpcClientData and NpcFuncClientData both use this row type, each as its own table keyed by ID.
 */
using System.Xml.Serialization;
using System.Xml;
using ProtoBuf;
using UnityEngine;


/// <summary>
/// The private fields carry SerializeField so Unity can store them, while XmlSerializer maps the
/// public properties through their XmlAttribute names.
/// </summary>
[System.Serializable]
[XmlTypeAttribute("Property")]
public class NpcClientTpl : ITemplate<string>
{
    //Unit Attribute
    /// <summary>
    /// ID
    /// </summary>
    [SerializeField]
    private string id;
    [XmlAttribute("ID")]
    public string ID
    {
        get { return id; }
        set { id = value; }
    }

    /// <summary>
    /// Script
    /// </summary>
    [SerializeField]
    private string script;
    [XmlAttribute("Script")]
    public string Script
    {
        get { return script; }
        set { script = value; }
    }

    /// <summary>
    /// Res
    /// </summary>
    [SerializeField]
    private string resource;
    [XmlAttribute("Resource")]
    public string Resource
    {
        get { return resource; }
        set { resource = value; }
    }

    /// <summary>
    /// NpcType
    /// </summary>
    [SerializeField]
    private int npctype;
    [XmlAttribute("NpcType")]
    public int NpcType
    {
        get { return npctype; }
        set { npctype = value; }
    }

    /// <summary>
    /// Level
    /// </summary>
    [SerializeField]
    private int level;
    [XmlAttribute("Level")]
    public int Level
    {
        get { return level; }
        set { level = value; }
    }

    /// <summary>
    /// SpringRange
    /// </summary>
    [SerializeField]
    private int springrange;
    [XmlAttribute("SpringRange")]
    public int SpringRange
    {
        get { return springrange; }
        set { springrange = value; }
    }

    /// <summary>
    /// AITemplate
    /// </summary>
    [SerializeField]
    private int aitemplate;
    [XmlAttribute("AITemplate")]
    public int AITemplate
    {
        get { return aitemplate; }
        set { aitemplate = value; }
    }

    /// <summary>
    /// Collider
    /// </summary>
    [SerializeField]
    private int collideradius;
    [XmlAttribute("CollideRadius")]
    public int CollideRadius
    {
        get { return collideradius; }
        set { collideradius = value; }
    }

    /// <summary>
    /// Radius
    /// </summary>
    [SerializeField]
    private int radius;
    [XmlAttribute("Radius")]
    public int Radius
    {
        get { return radius; }
        set { radius = value; }
    }

    /// <summary>
    /// BornEffect
    /// </summary>
    [SerializeField]
    private string borneffect;
    [XmlAttribute("BornEffect")]
    public string BornEffect
    {
        get { return borneffect; }
        set { borneffect = value; }
    }

    /// <summary>
    /// 任务类随机npc 生成类型
    /// </summary>
    [SerializeField]
    private int immediatelycreate;
    [XmlAttribute("ImmediatelyCreate")]
    public int ImmediatelyCreate
    {
        get { return immediatelycreate; }
        set { immediatelycreate = value; }
    }
    /// <summary>
    /// Init fills this from ImmediatelyCreate, and it is true only when the raw value is exactly 1.
    /// Until Init runs it stays false, whatever the XML says.
    /// </summary>
    [SerializeField]
    public bool bImmediatelyCreate;

    [SerializeField]
    private string buttonname;
    [XmlAttribute("ButtonName")]
    public string ButtonName
    {
        get { return buttonname; }
        set { buttonname = value; }
    }

    [SerializeField]
    private int callBtnDis;
    [XmlAttribute("CallBtnDis")]
    public int CallBtnDis
    {
        get { return callBtnDis; }
        set { callBtnDis = value; }
    }

	/// <summary>
	/// Angle
	/// </summary>
	[SerializeField]
	private int warningareaangle;
	/// <summary>
	/// The XML attribute is named "Angle", not WarningAreaAngle, so data files must use that name.
	/// </summary>
	[XmlAttribute("Angle")]
	public int WarningAreaAngle
	{
		get { return warningareaangle; }
		set { warningareaangle = value; }
	}
	
	[SerializeField]
	private int attackdontrotation;
	[XmlAttribute("AttackDontRotation")]
	public int AttackDontRotation
	{
		get{ return attackdontrotation; }
		set{ attackdontrotation = value; }
	}
	/// <summary>
	/// Init sets this from AttackDontRotation, true only for exactly 1; a value such as 2 or -1
	/// gives false.
	/// </summary>
	[SerializeField]
	public bool bAttackDontRotation;
	
	[SerializeField]
    private int frontierscore;
    [XmlAttribute("FrontierScore")]
    public int FrontierScore
    {
        get { return frontierscore; }
        set { frontierscore = value; }
    }

    [SerializeField]
    private string fightpower;
    /// <summary>
    /// Kept as the raw string from the FightPower attribute rather than as a number, unlike the
    /// other stats.
    /// </summary>
    [XmlAttribute("FightPower")]
    public string FightPower
    {
        get { return fightpower; }
        set { fightpower = value; }
    }

    /// <summary>
    /// Picture
    /// </summary>
    [SerializeField]
    private string picture;
    [XmlAttribute("Picture")]
    public string Picture
    {
        get { return picture; }
        set { picture = value; }
    }

    [SerializeField]
    private int nation;
    [XmlAttribute("Nation")]
    public int Nation
    {
        get { return nation; }
        set { nation = value; }
    }

    /// <summary>
    /// VIP等级
    /// </summary>
    [SerializeField]
    private int vip;
    [XmlAttribute("VIP")]
    public int VIP
    {
        get { return vip; }
        set { vip = value; }
    }

    [SerializeField]
    private int sex;
    [XmlAttribute("Sex")]
    public int Sex
    {
        get { return sex; }
        set { sex = value; }
    }


    /// <summary>
    /// The table key is the ID string exactly as read from XML.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }

    /// <summary>
    /// Converts the two integer flags into booleans. The property setters do not update the
    /// booleans, so Init must run after XML loading and again after any change to ImmediatelyCreate
    /// or AttackDontRotation.
    /// </summary>
    public void Init()
    {
        bImmediatelyCreate = ImmediatelyCreate == 1 ? true : false;
	    bAttackDontRotation = AttackDontRotation == 1 ? true : false;
    }
}

/// <summary>
/// Table of NpcClientTpl rows keyed by ID; its Init only defers to the base.
/// </summary>
public class NpcClientData : TemplateDict<string, NpcClientTpl>
{
    public override void Init()
    {
        base.Init();
    }
}

/// <summary>
/// Uses the same row type as NpcClientData but is loaded as a separate table, so its rows are held
/// apart from that one.
/// </summary>
public class NpcFuncClientData : TemplateDict<string, NpcClientTpl>
{
    public override void Init()
    {
        base.Init();
    }
}
