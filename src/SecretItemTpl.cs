/*
 * Describes one entry read from XML. An entry holds an ID, its scene as a string, level and task
 * requirements, star conditions, images, drops, a limit time and a fighting value. Several
 * properties read attributes with different names, and three runtime-only values are kept out of
 * XML. SecretItemData adds lookups over the inherited table. One looks up by key through the base
 * HasTemplate and GetTemplate, and two scan the data array by SceneID.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlType("Property")]
public class SecretItemTpl : ITemplate<string>
{
    [XmlAttribute("ID")]
    public string ID
    {
        get { return id;}
        set { this.id = value; }
    }
    
    [XmlAttribute("SceneID")]
    public string SceneID
    {
        get { return sceneID;}
        set { this.sceneID = value; }
    }
    
    [XmlAttribute("BaseAward")]
    public string BaseAward
    {
        get { return _BaseAward;}
        set { this._BaseAward = value; }
    }
    
    [XmlAttribute("Name")]
    public string Name
    {
        get { return name;}
        set { this.name = value; }
    }
    
    /// <summary>
    /// The property and attribute names differ here, and also for Chapter, SearchDis and StarHP.
    /// The XML always uses the attribute names.
    /// </summary>
    [XmlAttribute("Catalog")]
    public int CloneCatalog
    {
        get { return clonecatalog;}
        set { this.clonecatalog = value; }
    }
    
    [XmlAttribute("Chapter")]
    public int MixedCloneChapter
    {
        get { return mixedclonechapter;}
        set { this.mixedclonechapter = value; }
    }
    
    [XmlAttribute("Type")]
    public int Type
    {
        get { return type;}
        set { this.type = value; }
    }
    
    [XmlAttribute("SubType")]
    public int SubType
    {
        get { return subtype;}
        set { this.subtype = value; }
    }
    
    [XmlAttribute("NeedScene")]
    public string NeedScene
    {
        get { return needscene;}
        set { this.needscene = value; }
    }
    
    [XmlAttribute("NeedTask_JH")]
    public int NeedTask_JH
    {
        get { return needtask_jh;}
        set { this.needtask_jh = value; }
    }
    
    [XmlAttribute("NeedTask_CT")]
    public int NeedTask_CT
    {
        get { return needtask_ct;}
        set { this.needtask_ct = value; }
    }
    
    [XmlAttribute("SearchDis")]
    public float Search
    {
        get { return search;}
        set { this.search = value; }
    }
    
    [XmlAttribute("MinLevel")]
    public int MinLevel
    {
        get { return minlevel;}
        set { this.minlevel = value; }
    }
    
    [XmlAttribute("MaxLevel")]
    public int MaxLevel
    {
        get { return maxlevel;}
        set { this.maxlevel = value; }
    }
    
    /// <summary>
    /// 等级要求显示库
    /// </summary>
    [XmlIgnoreAttribute]
    public int ShowMinLevel
    {
        // This value is not read from XML, and as an auto-property Unity does not store it either.
        // It stays 0 until other code sets it at runtime. The same holds for ShowMaxLevel and
        // Nation.
        get;
        set;
    }
    
    /// <summary>
    /// 等级要求显示库
    /// </summary>
    [XmlIgnoreAttribute]
    public int ShowMaxLevel
    {
        get;
        set;
    }
    
    [XmlAttribute("StarTime")]
    public int StarTime
    {
        get { return startime;}
        set { this.startime = value; }
    }
    
    [XmlAttribute("StarsContent")]
    public string StarsContent
    {
        get { return starscontent;}
        set { this.starscontent = value; }
    }
    
    [XmlAttribute("StarHP")]
    public float StarHp
    {
        get { return starhp;}
        set { this.starhp = value; }
    }
    
    [XmlAttribute("StarFound")]
    public int StarFound
    {
        get { return starfound;}
        set { this.starfound = value; }
    }
    
    [XmlAttribute("FirstStarPass")]
    public string FirstStarPass
    {
        get { return firststarpass;}
        set { this.firststarpass = value; }
    }
    
    [XmlAttribute("Photo")]
    public string Photo
    {
        get { return photo;}
        set { this.photo = value; }
    }
    
    [XmlAttribute("Photo2")]
    public string Photo2
    {
        get { return photo2;}
        set { this.photo2 = value; }
    }
    
    [XmlIgnoreAttribute]
    public int Nation
    {
        get;
        set;
    }
    
    [XmlAttribute("DropItems")]
    public string dropItems
    {
        get { return dropitems;}
        set { this.dropitems = value; }
    }
    
    [XmlAttribute("LimitTime")]
    public int LimitTime
    {
        get { return limittime;}
        set { this.limittime = value; }
    }
    
    [XmlAttribute("Fighting")]
    public int Fighting
    {
        get { return fighting;}
        set { this.fighting = value; }
    }
    
	
	public string GetKey()
	{
		return ID;
	}
	
	/// <summary>
	/// Nothing is derived at load time; every value is used as read.
	/// </summary>
	public void Init()
	{
	}
    
	[UnityEngine.SerializeField] private string id;
	[UnityEngine.SerializeField] private string sceneID;
	[UnityEngine.SerializeField] private string _BaseAward;
	[UnityEngine.SerializeField] private string name;
	[UnityEngine.SerializeField] private int clonecatalog;
	[UnityEngine.SerializeField] private int mixedclonechapter;
	[UnityEngine.SerializeField] private int type;
	[UnityEngine.SerializeField] private int subtype;
	[UnityEngine.SerializeField] private string needscene;
	[UnityEngine.SerializeField] private int needtask_jh;
	[UnityEngine.SerializeField] private int needtask_ct;
	[UnityEngine.SerializeField] private float search;
	[UnityEngine.SerializeField] private int minlevel;
	[UnityEngine.SerializeField] private int maxlevel;
	[UnityEngine.SerializeField] private int startime;
	[UnityEngine.SerializeField] private string starscontent;
	[UnityEngine.SerializeField] private float starhp;
	[UnityEngine.SerializeField] private int starfound;
	[UnityEngine.SerializeField] private string firststarpass;
	[UnityEngine.SerializeField] private string photo;
	[UnityEngine.SerializeField] private string photo2;
	[UnityEngine.SerializeField] private string dropitems;
	[UnityEngine.SerializeField] private int limittime;
	[UnityEngine.SerializeField] private int fighting;
}
public class SecretItemData : TemplateDict<string, SecretItemTpl>
{
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// Returns the row's MixedCloneChapter, or -1 when no row has this key. A row whose Chapter
    /// attribute is missing yields 0, not -1.
    /// </summary>
    public int GetChapterIndex(string id)
    {
        if (base.HasTemplate(id))
        {
            return base.GetTemplate(id).MixedCloneChapter;
        }
        return -1;
    }

    /// <summary>
    /// Scans the rows in data order and returns the ID of the first row whose SceneID matches by
    /// exact, case-sensitive comparison. It returns string.Empty when no row matches. Example: if
    /// two rows both have scene "s1", the earlier row's ID is returned.
    /// </summary>
    public string GetIDBySceneID(string id)
    {
        for (int i = 0; i < data.Length; ++i)
        {
            if (data[i].SceneID == id)
            {
                return data[i].ID;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Performs the same scan as GetIDBySceneID but returns the whole first matching row, or null
    /// when none matches. A null sceneid matches any row whose SceneID is also null.
    /// </summary>
    public SecretItemTpl GetTplDataBySceneID(string sceneid)
    {
        for (int index = 0; index < data.Length; ++index)
        {
            if (data[index].SceneID == sceneid)
            {
                return data[index];
            }
        }

        return null;
    }
}
