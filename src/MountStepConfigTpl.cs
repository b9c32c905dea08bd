/*
 * One row of mount step requirements read from XML: the star count needed and the UpgradeFeeding
 * string, which stays unparsed because Init is empty.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;


[Serializable]
[XmlType("Property")]
public class MountStepConfigTpl : ITemplate<int>
{
	[SerializeField]
	private int _ID;

	[SerializeField]
	private int _Step;

	[SerializeField]
	private int _NeedStar;

	[SerializeField]
	private string _UpgradeFeeding;

	[XmlAttribute("ID")]
	public int ID
	{
		get { return _ID; }
		set { _ID = value; }
	}

	[XmlAttribute("Step")]
	public int Step
	{
		get { return _Step; }
		set { _Step = value; }
	}

	[XmlAttribute("NeedStar")]
	public int NeedStar
	{
		get { return _NeedStar; }
		set { _NeedStar = value; }
	}

	[XmlAttribute("UpgradeFeeding")]
	public string UpgradeFeeding
	{
		get { return _UpgradeFeeding; }
		set { _UpgradeFeeding = value; }
	}

	/// <summary>
	/// The key is Step, not ID, so MountStepConfigData.GetMountStepConfig is queried with a step
	/// number.
	/// </summary>
	public int GetKey()
	{
		return Step;
	}

    public void Init()
    {
        
    }
}
