/*
 * Defines guide data: GuideStep rows keyed by integer ID, GuideModel rows keyed by string ID that
 * name a cloth and a weapon, and the two dictionaries that hold them. Each row is read from the
 * attributes of a Property element through XmlSerializer, with private Unity-serialized fields
 * behind public properties. A GuideStep carries its own ID as well as a GuideID and a Step number,
 * so one step row can be found directly by ID, and any grouping or ordering by guide and step is
 * left to callers. Both record Init methods are empty, and both dictionary Init overrides only
 * call base.Init.
 */
using System;
using System.Xml.Serialization;
using SG;
using UnityEngine;

/// <summary>
/// 模板数据
/// </summary>
[System.Serializable]
[XmlTypeAttribute("Property")]
public class GuideStep : ITemplate<int>
{
    [UnityEngine.SerializeField]
    private int _ID;
    [UnityEngine.SerializeField]
    private int _GuideID;
    [UnityEngine.SerializeField]
    private int _Step;
    [UnityEngine.SerializeField]
    private int _Type;
    [UnityEngine.SerializeField]
    private int _Direction;
    [UnityEngine.SerializeField]
    private string _Contant;
    [UnityEngine.SerializeField]
    private string _PanelName;
    [UnityEngine.SerializeField]
    private string _ComponentPath;
    [UnityEngine.SerializeField]
    private string _CallbackArgs;
    [UnityEngine.SerializeField]
    private string _GirlText;
    [UnityEngine.SerializeField]
    private string _BtnEffect;
    /// <summary>
    /// Flag-like values such as NeedAdapt, OverByChangeScene, DontReset, IsIntroduce and
    /// NotLimitPanel are kept as raw strings, and nothing here turns them into bool, so callers
    /// decide which text counts as set.
    /// </summary>
    [UnityEngine.SerializeField]
    private string _NeedAdapt;
    [UnityEngine.SerializeField]
    private string _OverByChangeScene;
    [UnityEngine.SerializeField]
    private string _DontReset;
    [UnityEngine.SerializeField]
    private string _IsIntroduce;
    [UnityEngine.SerializeField]
    private int _Force;
    [UnityEngine.SerializeField]
    private string _NotLimitPanel;
    [UnityEngine.SerializeField]
    private string _Anchors;
    [UnityEngine.SerializeField]
    private string _TextPosi;
    [UnityEngine.SerializeField]
    private string _Sound;
    /// <summary>
    /// Delay, JoyHide and RepeatGuide are floats, and XmlSerializer parses attribute floats in
    /// invariant format, so data must use a dot as the decimal separator, for example 0.5, whatever
    /// the device locale.
    /// </summary>
    [UnityEngine.SerializeField]
    private float _Delay;
    [UnityEngine.SerializeField]
    private float _JoyHide;
    [UnityEngine.SerializeField]
    private float _RepeatGuide;

    [XmlAttributeAttribute("ID")]
    public int ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttributeAttribute("GuideID")]
    public int GuideID
    {
        get { return _GuideID; }
        set { _GuideID = value; }
    }

    [XmlAttributeAttribute("Step")]
    public int Step
    {
        get { return _Step; }
        set { _Step = value; }
    }

    [XmlAttributeAttribute("Type")]
    public int Type
    {
        get { return _Type; }
        set { _Type = value; }
    }

    [XmlAttributeAttribute("Direction")]
    public int Direction
    {
        get { return _Direction; }
        set { _Direction = value; }
    }

    /// <summary>
    /// The attribute name is spelled Contant, so data files must use that exact spelling for this
    /// text to load.
    /// </summary>
    [XmlAttributeAttribute("Contant")]
    public string Contant
    {
        get { return _Contant; }
        set { _Contant = value; }
    }

    /// <summary>
    /// The property is named PanelScript but reads and writes the PanelName attribute and the
    /// _PanelName field, so code uses PanelScript while data files use PanelName.
    /// </summary>
    [XmlAttributeAttribute("PanelName")]
    public string PanelScript
    {
        get { return _PanelName; }
        set { _PanelName = value; }
    }

    [XmlAttributeAttribute("ComponentPath")]
    public string ComponentPath
    {
        get { return _ComponentPath; }
        set { _ComponentPath = value; }
    }

    [XmlAttributeAttribute("CallbackArgs")]
    public string CallbackArgs
    {
        get { return _CallbackArgs; }
        set { _CallbackArgs = value; }
    }

    [XmlAttributeAttribute("GirlText")]
    public string GirlText
    {
        get { return _GirlText; }
        set { _GirlText = value; }
    }

    [XmlAttributeAttribute("BtnEffect")]
    public string BtnEffect
    {
        get { return _BtnEffect; }
        set { _BtnEffect = value; }
    }

    [XmlAttributeAttribute("NeedAdapt")]
    public string NeedAdapt
    {
        get { return _NeedAdapt; }
        set { _NeedAdapt = value; }
    }

    [XmlAttributeAttribute("OverByChangeScene")]
    public string OverByChangeScene
    {
        get { return _OverByChangeScene; }
        set { _OverByChangeScene = value; }
    }

	[XmlAttributeAttribute("DontReset")]
	public string DontReset
	{
        get { return _DontReset; }
        set { _DontReset = value; }
	}

    [XmlAttributeAttribute("IsIntroduce")]
    public string IsIntroduce
    {
        get { return _IsIntroduce; }
        set { _IsIntroduce = value; }
    }

	[XmlAttributeAttribute("Force")]
	public int Force
	{
		get { return _Force; }
		set { _Force = value; }
	}

    [XmlAttributeAttribute("NotLimitPanel")]
    public string NotLimitPanel
    {
        get { return _NotLimitPanel; }
        set { _NotLimitPanel = value; }
    }

	[XmlAttributeAttribute("Anchors")]    
	public string Anchors
	{
		get { return _Anchors; }
		set { _Anchors = value; }
	}

	[XmlAttributeAttribute("TextPosi")]    
	public string TextPosi
	{
		get { return _TextPosi; }
		set { _TextPosi = value; }
	}
	
	[XmlAttributeAttribute("Sound")]    
	public string Sound
	{
		get { return _Sound; }
		set { _Sound = value; }
	}
	
	[XmlAttributeAttribute("Delay")]    
	public float Delay
	{
		get { return _Delay; }
		set { _Delay = value; }
	}

    [XmlAttributeAttribute("JoyHide")]
    public float JoyHide
    {
        get { return _JoyHide; }
        set { _JoyHide = value; }
    }

    [XmlAttributeAttribute("RepeatGuide")]
    public float RepeatGuide
    {
        get { return _RepeatGuide; }
        set { _RepeatGuide = value; }
    }

    /// <summary>
    /// The key is the row's own ID, not GuideID, so the several steps of one guide stay separate
    /// entries.
    /// </summary>
    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}

public class GuideData : TemplateDict<int, GuideStep>
{
    /// <summary>
    /// This override only delegates to base.Init; any work added here should keep that call so that
    /// whatever TemplateDict.Init does still runs.
    /// </summary>
    public override void Init()
    {
        base.Init();
    }
}

public class GuideModelData : TemplateDict<string, GuideModel>
{
    public override void Init()
    {
        base.Init();
    }
}

/// <summary>
/// 模板数据
/// </summary>
[System.Serializable]
[XmlTypeAttribute("Property")]
public class GuideModel : ITemplate<string>
{
    [UnityEngine.SerializeField]
    private string _ID;
    [UnityEngine.SerializeField]
    private string _Cloth;
    [UnityEngine.SerializeField]
    private string _Weapon;

    [XmlAttributeAttribute("ID")]
    public string ID
    {
        get { return _ID; }
        set { _ID = value; }
    }

    [XmlAttributeAttribute("Cloth")]
    public string Cloth
    {
        get { return _Cloth; }
        set { _Cloth = value; }
    }

    [XmlAttributeAttribute("Weapon")]
    public string Weapon
    {
        get { return _Weapon; }
        set { _Weapon = value; }
    }

    /// <summary>
    /// The key is the string ID, so GuideModelData holds one Cloth and Weapon pair per ID.
    /// </summary>
    public string GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}
