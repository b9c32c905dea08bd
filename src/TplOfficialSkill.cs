/*
 * A skill row read from XML, with an ID, a NatioinPostLevel, one Skills value and a sprite name.
 */
using System.Xml.Serialization;
using System.Xml;
using UnityEngine;
[System.Serializable]
[XmlTypeAttribute("Property")]
public class TplOfficialSkill : ITemplate<int> {
    [SerializeField]
    private int _ID;
    [XmlAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    [SerializeField]
    private int _NatioinPostLevel;
    [XmlAttribute("NatioinPostLevel")]
    public int NatioinPostLevel
    {
        get { return _NatioinPostLevel; }
        set { _NatioinPostLevel = value; }
    }
    [SerializeField]
    private int _Skills;
    [XmlAttribute("Skills")]
    public int Skills
    {
        get { return _Skills; }
        set { _Skills = value; }
    }
    [SerializeField]
    private string _SpriteName;
    [XmlAttribute("SpriteName")]
    public string SpriteName {
        get { return _SpriteName; }
        set { _SpriteName = value; }
    }
	/// <summary>
	/// The table key is NatioinPostLevel, not ID, so OfficiaSkillData lookups go by that level, and
	/// two rows with the same level share a key.
	/// </summary>
	public int GetKey()
    {
        return NatioinPostLevel;
    }

    public void Init()
    {
    }

}
