/*
 * Maps an NPC ID to its sound ids. Init splits the comma-separated Sounds attribute into soundId,
 * so "s1,s2" becomes two entries and an empty string becomes one empty entry.
 */
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
[XmlTypeAttribute("Property")]
public class NpcSoundsTpl : ITemplate<string>
{
    [SerializeField]
    private string _Id;
    [XmlAttribute("ID")]
    public string Id
    {
        get { return _Id; }
        set { _Id = value; }
    }
    [SerializeField]
    private string _Sounds;
    [XmlAttribute("Sounds")]
    public string Sounds
    {
        get { return _Sounds; }
        set { _Sounds = value; }
    }
    public string[] soundId;

    public string GetKey()
    {
        return Id;
    }

    public void Init()
    {
        soundId = _Sounds.Split(',');
    }
}

public class NpcSoundsData : TemplateDict<string, NpcSoundsTpl>
{
    
}
