 /*
  * Defines red-packet rule rows keyed by int ID, each holding NumList as raw text and an integer
  * Step, with RedPacketRuleData as their table; Init parses nothing, so NumList stays an unsplit
  * string for callers to interpret.
  */
 using System;
using System.Xml.Serialization;
using UnityEngine;


[XmlTypeAttribute("Property")]
[Serializable]
public class RedPacketRuleTpl : ITemplate<int>
{
	[SerializeField]
    int id;
    [XmlAttribute("ID")]
    public int ID
    {
        get { return id; }
        set { id = value; }
	}
	[SerializeField]
    string numList;
    [XmlAttribute("NumList")]
    public string NumList
    {
        get { return numList; }
        set { numList = value; }
	}
	[SerializeField]
    int step;
    [XmlAttribute("Step")]
    public int Step
    {
        get { return step; }
        set { step = value; }
	}
    public int GetKey()
    {
        return ID;
    }

    public void Init()
    {
    }
}

public class RedPacketRuleData : TemplateDict<int, RedPacketRuleTpl>
{
	// Functions
	public RedPacketRuleData() : base()
	{
	}

	public override void Init()
	{
		base.Init();
	}
}
