/*
 * Key-value setting read from a Property element, keyed by its string ID, with its text held
 * unchanged in Value.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using UnityEngine;

[Serializable]
[XmlType("Property")]
public class WantedConfigTpl : ITemplate<string>
{
	[SerializeField]
	private string _ID;
	[SerializeField]
	private string _Value;

	[XmlAttribute("ID")]
	public string ID
	{
		set { _ID = value; }
		get { return _ID; }
	}
	[XmlAttribute("Value")]
	public string Value
	{
		set { _Value = value; }
		get { return _Value; }
	}
	public string GetKey() { return ID; }
	public void Init()
	{
	}

}
