/*
 * Holds one XML row that links a scene number to a CG number, with an integer IsLoop value and an
 * intro text. Each XML attribute is stored in a Unity-serialized private field through a plain
 * property. Init does nothing, so the values are used exactly as read.
 */
using System;
using System.Xml.Serialization;

[Serializable]
[XmlType("Property")]
public class SceneCG : ITemplate<int>
{
    [XmlAttribute("SceneId")]
    public int SceneId
    {
        get { return _SceneId;}
        set { this._SceneId = value; }
    }
    
    [XmlAttribute("CG")]
    public int CG
    {
        get { return _CG;}
        set { this._CG = value; }
    }
    
    [XmlAttribute("IsLoop")]
    public int IsLoop
    {
        get { return _IsLoop;}
        set { this._IsLoop = value; }
    }
    
    [XmlAttribute("Introduce")]
    public string Introduce
    {
        get { return _Introduce;}
        set { this._Introduce = value; }
    }
    
	
	/// <summary>
	/// The scene number is also the row key, so two rows with the same SceneId share one key.
	/// </summary>
	public int GetKey()
	{
		return SceneId;
	}
	
	public void Init()
	{
	}
    
	[UnityEngine.SerializeField] private int _SceneId;
	[UnityEngine.SerializeField] private int _CG;
	[UnityEngine.SerializeField] private int _IsLoop;
	[UnityEngine.SerializeField] private string _Introduce;
}
