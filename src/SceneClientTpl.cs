/*
 * Maps one XML row per scene to a client-side record holding a resource, a script, two level
 * bounds and a spawn position, and wraps a table of these records. The spawn position arrives as
 * comma-separated BornPos text, which Init converts into the bornPos vector and then clears. Init
 * must therefore run before bornPos is read. SceneClientData adds one query over its inherited
 * data array.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
[XmlType("Property")]
public class SceneClient : ITemplate<int>
{
    [XmlAttribute("ID")]
    public int id
    {
        get { return _ID;}
        set { this._ID = value; }
    }
    
    [XmlAttribute("Resource")]
    public string resource
    {
        get { return _resource;}
        set { this._resource = value; }
    }
    
    [XmlAttribute("Script")]
    public string script
    {
        get { return _script;}
        set { this._script = value; }
    }
    
    [XmlAttribute("LowLevel")]
    public int LowLevel
    {
        get { return _LowLevel;}
        set { this._LowLevel = value; }
    }
    
    [XmlAttribute("HighLevel")]
    public int HighLevel
    {
        get { return _HighLevel;}
        set { this._HighLevel = value; }
    }
    
    /// <summary>
    /// 角色出生坐标
    /// </summary>
    [UnityEngine.SerializeField] public UnityEngine.Vector3 bornPos = new UnityEngine.Vector3(0f, 0f, 0f);
    
    [XmlAttribute("BornPos")]
    public string BornPos
    {
        get { return _BornPos;}
        set { this._BornPos = value; }
    }
	
	public int GetKey()
	{
		return id;
	}
	
	public void Init()
	{
		// BornPos must be non-null, since it is split without a check. Only a four-part string is
		// used, and only its first three parts: "1.5,0,-3,90" gives bornPos (1.5, 0, -3), while
		// "1.5,0,-3" leaves bornPos at zero. float.Parse follows the current culture's decimal
		// separator.
		string[] split = BornPos.Split(',');
		if (split.Length == 4)
		{
			bornPos.x = float.Parse(split[0]);
			bornPos.y = float.Parse(split[1]);
			bornPos.z = float.Parse(split[2]);
		}
        // With the text cleared, a later Init splits an empty string into one part and leaves
        // bornPos unchanged.
        _BornPos = string.Empty;
	}
    
	[UnityEngine.SerializeField] private int _ID;
	[UnityEngine.SerializeField] private string _resource;
	[UnityEngine.SerializeField] private string _script;
	[UnityEngine.SerializeField] private int _LowLevel;
	[UnityEngine.SerializeField] private int _HighLevel;
	[UnityEngine.SerializeField] private string _BornPos;
}

public class SceneClientData : TemplateDict<int, SceneClient>
{
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// 关卡资源列表
    /// </summary>
    public List<string> GetSceneResList()
    {
        // Keeps the resource names in first-seen order and drops repeats. Contains scans the whole
        // list, so the cost grows with the square of the row count.
        List<string> list = new List<string>();
        for (int i = 0; i < data.Length; ++i)
        {
            if (!list.Contains(data[i].resource))
            {
                list.Add(data[i].resource);
            }
        }

        return list;
    }
}
