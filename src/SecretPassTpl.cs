/*
 * Describes one pass entry keyed by a string ID. Most of it is raw attribute text for effect, CG,
 * door and arrow layout, plus CG, collision and boss settings. Init turns the semicolon-separated
 * Pass text into the Pass array and the two-part MoveToPos text into the moveToPos vector, then
 * blanks both source strings. Those two results are public fields kept out of XML, so code must
 * read them only after Init.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlType("Property")]
public class SecretPassTpl : ITemplate<string>
{
    [XmlAttribute("ID")]
    public string ID
    {
        get { return id;}
        set { this.id = value; }
    }
    
    [XmlAttribute("Pass")]
    public string oriPass
    {
        get { return oripass;}
        set { this.oripass = value; }
    }
    
    /// <summary>
    /// Filled only by Init. It is unset before Init and stays unset when the Pass attribute is
    /// empty.
    /// </summary>
    [XmlIgnoreAttribute]
    public string[] Pass;
    
    [XmlAttribute("EffectPath")]
    public string EffectPath
    {
        get { return effectpath;}
        set { this.effectpath = value; }
    }
    
    [XmlAttribute("CGRectPos")]
    public string CGRectPos
    {
        get { return cgrectpos;}
        set { this.cgrectpos = value; }
    }
    
    [XmlAttribute("CGRectSize")]
    public string CGRectSize
    {
        get { return cgrectsize;}
        set { this.cgrectsize = value; }
    }
    
    [XmlAttribute("MoveToPos")]
    public string oriMoveToPos
    {
        get { return orimovetopos;}
        set { this.orimovetopos = value; }
    }
    
    /// <summary>
    /// Unlike MoveToPos, EffectPos is kept as text and is not parsed here.
    /// </summary>
    [XmlAttribute("EffectPos")]
    public string oriEffectPos
    {
        get { return orieffectpos;}
        set { this.orieffectpos = value; }
    }
    
    [XmlAttribute("DoorRectPos")]
    public string DoorRectPos
    {
        get { return doorrectpos;}
        set { this.doorrectpos = value; }
    }
    
    [XmlIgnoreAttribute]
    public UnityEngine.Vector3 moveToPos;

    [XmlAttribute("DoorRectSize")]
    public string DoorRectSize
    {
        get { return doorrectsize;}
        set { this.doorrectsize = value; }
    }
    
    /// <summary>
    /// EffectYRot reads the EffectRot attribute, and MapCollisionId reads MapCollision.
    /// </summary>
    [XmlAttribute("EffectRot")]
    public float EffectYRot
    {
        get { return effectyrot;}
        set { this.effectyrot = value; }
    }
    
    [XmlAttribute("EffectXScale")]
    public float EffectXScale
    {
        get { return effectxscale;}
        set { this.effectxscale = value; }
    }
    
    [XmlAttribute("ArrowRectSize")]
    public string ArrowRectSize
    {
        get { return arrowrectsize;}
        set { this.arrowrectsize = value; }
    }
    
    [XmlAttribute("ArrowGuide")]
    public string ArrowGuide
    {
        get { return arrowguide;}
        set { this.arrowguide = value; }
    }
    
    [XmlAttribute("MapCollision")]
    public int MapCollisionId
    {
        get { return mapcollisionid;}
        set { this.mapcollisionid = value; }
    }
    
    [XmlAttribute("CGQue")]
    public int CGQue
    {
        get { return cgque;}
        set { this.cgque = value; }
    }
    
    [XmlAttribute("NpcID")]
    public string NpcID
    {
        get { return npcid;}
        set { this.npcid = value; }
    }
    
    [XmlAttribute("CGDelay")]
    public int CGDelay
    {
        get { return cgdelay;}
        set { this.cgdelay = value; }
    }
    
    [XmlAttribute("SecretGuideID")]
    public string SecretGuideID
    {
        get { return secretguideid;}
        set { this.secretguideid = value; }
    }
    
    [XmlAttribute("BossCG")]
    public int BossCG
    {
        get { return bosscg;}
        set { this.bosscg = value; }
    }
    
    [XmlAttribute("BossDeadCG")]
    public int BossDeadCG
    {
        get { return bossDeadCG;}
        set { this.bossDeadCG = value; }
    }
    
	
	public string GetKey()
	{
		return ID;
	}
	
	public void Init()
	{
		// Example: "a;b;c" gives Pass ["a", "b", "c"]. Empty parts are kept, so "a;;b" gives three
		// entries with an empty middle one.
		if (!string.IsNullOrEmpty(oriPass))
		{
			Pass = oriPass.Split(';');
		}
		if (!string.IsNullOrEmpty(oriMoveToPos))
		{
			// At least two comma parts are required, or the indexing throws; parts after the
			// second are ignored. "12.5,-3" gives moveToPos (12.5, 0, -3): the second number goes
			// to z, and y is always 0.
			string[] strings = oriMoveToPos.Split(',');
			moveToPos = new UnityEngine.Vector3(
				float.Parse(strings[0]),
				0f,
				float.Parse(strings[1]));
		}
			
		// Once the raw text is blanked, a later Init skips both branches and leaves Pass and
		// moveToPos as they are.
		oriMoveToPos = string.Empty;
		oriPass = string.Empty;

	}
    
	[UnityEngine.SerializeField] private string id;
	/// <summary>
	/// This raw-text field and orimovetopos have no SerializeField, so Unity does not store them;
	/// only the parsed results survive.
	/// </summary>
	private string oripass;
	[UnityEngine.SerializeField] private string effectpath;
	[UnityEngine.SerializeField] private string cgrectpos;
	[UnityEngine.SerializeField] private string cgrectsize;
	private string orimovetopos;
	[UnityEngine.SerializeField] private string orieffectpos;
	[UnityEngine.SerializeField] private string doorrectpos;
	[UnityEngine.SerializeField] private string doorrectsize;
	[UnityEngine.SerializeField] private float effectyrot;
	[UnityEngine.SerializeField] private float effectxscale;
	[UnityEngine.SerializeField] private string arrowrectsize;
	[UnityEngine.SerializeField] private string arrowguide;
	[UnityEngine.SerializeField] private int mapcollisionid;
	[UnityEngine.SerializeField] private int cgque;
	[UnityEngine.SerializeField] private string npcid;
	[UnityEngine.SerializeField] private int cgdelay;
	[UnityEngine.SerializeField] private string secretguideid;
	[UnityEngine.SerializeField] private int bosscg;
	[UnityEngine.SerializeField] private int bossDeadCG;
}

public class SecretPassData : TemplateDict<string, SecretPassTpl>
{
    public override void Init()
    {
        base.Init();
    }
}
