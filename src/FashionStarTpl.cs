/*
 * Describes one star level of a config entry, read from the attributes of a Property element and
 * kept in Unity through its private serialized fields. Its key joins ConfigID and Star as text,
 * the same form FashionStarData.GetFashionTpl builds when it looks up a level.
 */
using System.Xml.Serialization;
using UnityEngine;

[global::System.Xml.Serialization.XmlTypeAttribute("Property")]
[global::System.Serializable]
public class FashionStarTpl : ITemplate<string>
{
	[SerializeField]
	private string configID;

	[SerializeField]
	private int star;

	[SerializeField]
	private string package;

	[SerializeField]
	private string upgradeCost;

	[SerializeField]
	private string upgradeItems;

	[global::System.Xml.Serialization.XmlAttributeAttribute("ConfigID")]
	public string ConfigID
	{
		get
		{
			return this.configID;
		}
		set
		{
			this.configID = value;
		}
	}

	[global::System.Xml.Serialization.XmlAttributeAttribute("Star")]
	public int Star
	{
		get
		{
			return this.star;
		}
		set
		{
			this.star = value;
		}
	}

	[global::System.Xml.Serialization.XmlAttributeAttribute("Package")]
	public string Package
	{
		get
		{
			return this.package;
		}
		set
		{
			this.package = value;
		}
	}

	[global::System.Xml.Serialization.XmlAttributeAttribute("UpgradeCost")]
	public string UpgradeCost
	{
		get
		{
			return this.upgradeCost;
		}
		set
		{
			this.upgradeCost = value;
		}
	}

	[XmlAttribute("UpgradeItems")]
	public string UpgradeItems
	{
		get
		{
			return this.upgradeItems;
		}
		set
		{
			this.upgradeItems = value;
		}
	}

	/// <summary>
	/// String concatenation turns ConfigID "x" and Star 2 into "x2", so this must stay in step with
	/// the key that FashionStarData builds.
	/// </summary>
	public string GetKey()
	{
		return this.ConfigID + this.Star;
	}

	public void Init()
	{
	}
}
