/*
 * Describes sound rows loaded from XML, including clip, volume, attenuation distances and string
 * flags. NeedCache and Loop turn those string flags into booleans. After loading, SoundsData
 * splits the rows into two lookups: UI sounds with a real index are keyed by that integer index,
 * and every other row is keyed by its string ID. Callers pick a dictionary by the kind of sound
 * they want.
 */
#region Usings

using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

#endregion Usings

/// <summary>
/// Each row is a Property element whose attributes map onto the properties below.
/// </summary>
[Serializable, XmlType("Property")]
public class SoundTpl : ITemplate<string>
{
    /// <summary>
    /// SoundTpl.Id
    /// </summary>
    [SerializeField]
    string _Id;
    /// <summary>
    /// 表中唯一ID
    /// </summary>
    [XmlAttribute("ID")]
    public string Id
    {
        get { return _Id; }
        set { _Id = value; }
    }

    /// <summary>
    /// SoundTpl.clip
    /// </summary>
    [SerializeField]
    string _clip;
    /// <summary>
    /// The clip is held as a string; it is not resolved to an audio asset here.
    /// </summary>
    [XmlAttribute("clip")]
    public string clip
    {
        get { return _clip; }
        set { _clip = value; }
    }

    /// <summary>
    /// SoundTpl.type
    /// </summary>
    [SerializeField]
    int _type;
    /// <summary>
    /// 播放音效类型 0 普通音效  1 UI音效
    /// </summary>
    [XmlAttribute("type")]
    public int type
    {
        get { return _type; }
        set { _type = value; }
    }

    /// <summary>
    /// SoundTpl.index
    /// </summary>
    [SerializeField]
    int _index;
    /// <summary>
    /// 控件index
    /// </summary>
    [XmlAttribute("index")]
    public int index
    {
        get { return _index; }
        set { _index = value; }
    }

    /// <summary>
    /// SoundTpl.loop
    /// </summary>
    [SerializeField]
    string _loop;
    /// <summary>
    /// 循环TRUE ,FALSE
    /// </summary>
    [XmlAttribute("loop")]
    public string loop
    {
        // Holds the raw text flag; use Loop for the boolean value.
        get { return _loop; }
        set { _loop = value; }
    }

    /// <summary>
    /// SoundTpl.volume
    /// </summary>
    [SerializeField]
    float _volume;
    /// <summary>
    /// 声音大小
    /// </summary>
    [XmlAttribute("volume")]
    public float volume
    {
        get { return _volume; }
        set { _volume = value; }
    }

    /// <summary>
    /// SoundTpl.minDistance
    /// </summary>
    [SerializeField]
    int _minDistance;
    /// <summary>
    /// 衰减起始距离
    /// </summary>
    [XmlAttribute("minDistance")]
    public int minDistance
    {
        get { return _minDistance; }
        set { _minDistance = value; }
    }

    /// <summary>
    /// SoundTpl.maxDistance
    /// </summary>
    [SerializeField]
    int _maxDistance;
    /// <summary>
    /// 衰减结束距离
    /// </summary>
    [XmlAttribute("maxDistance")]
    public int maxDistance
    {
        get { return _maxDistance; }
        set { _maxDistance = value; }
    }

    /// <summary>
    /// SoundTpl.needCache
    /// </summary>
    [SerializeField]
    string _needCache;
    /// <summary>
    /// 声音缓存 TRUE,FALSE
    /// </summary>
    [XmlAttribute("needCache")]
    public string needCache
    {
        // Holds the raw text flag; use NeedCache for the boolean value.
        get { return _needCache; }
        set { _needCache = value; }
    }

    /// <summary>
    /// XmlIgnore keeps this read-only computed property out of XML serialization.
    /// </summary>
    [XmlIgnore]
    public bool NeedCache
    {
        // The comparison is exact and case-sensitive, so "true", "True", an empty value or a
        // missing attribute all give false.
        get { return needCache == "TRUE"; }
    }

    [XmlIgnore]
    public bool Loop
    {
        // Uses the same exact "TRUE" match as NeedCache. For example, loop="FALSE" and loop="true"
        // both give false.
        get { return loop == "TRUE"; }
    }
    public string GetKey()
    {
        return Id;
    }

    public void Init() { }
}

/// <summary>
/// Adds two lookups to the template container, both filled in by Init.
/// </summary>
public class SoundsData : TemplateDict<string, SoundTpl>
{
    //类型1的 音效
    public Dictionary<int, SoundTpl> UISounds = new Dictionary<int, SoundTpl>();
    //类型0的
    public Dictionary<string, SoundTpl> OtherSounds = new Dictionary<string, SoundTpl>();

	/// <summary>
	/// Init must run only once per instance, because the dictionaries are never cleared and a
	/// second pass would add the same keys again.
	/// </summary>
	public override void Init ()
	{
		base.Init ();
		// The rows are walked in the order GetAll returns them, after the base initialization has
		// run.
		SoundTpl[] soundTpls = GetAll ();
		for (int i = 0; i < soundTpls.Length; i++)
		{
			// A row goes to UISounds only when its type is ST_UI and its index is not -1. For
			// example, a UI row with index 3 becomes UISounds[3], while a UI row with index -1
			// falls through to OtherSounds under its Id.
			if (soundTpls[i].type == (int)ENUM_SOUND_TYPE.ST_UI && soundTpls[i].index != -1)
			{
				// Dictionary.Add throws if two UI rows share the same index.
				UISounds.Add(soundTpls[i].index, soundTpls[i]);
			}
			else
			{
				// Dictionary.Add throws if two rows stored here share the same Id.
				OtherSounds.Add(soundTpls[i].Id, soundTpls[i]);
			}
		}
	}
}
