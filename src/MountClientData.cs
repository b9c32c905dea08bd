/*
 * Describes the mount table and a checked lookup over it. Each MountClientTpl row, keyed by its
 * id, gives a mount's name, colour level, script, base property package, description, type,
 * default level and step, activation level and use item. It also carries a list of MountSkill
 * entries read from a nested XML array. GetMountClient checks HasTemplate before GetTemplate. An
 * unknown id is logged through LogSystem.LogError and comes back as null rather than throwing, so
 * callers must handle null.
 */
using System;
using CSProtocol;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

public class MountClientData : TemplateDict<string, MountClientTpl>
{
		public override void Init()
		{
				base.Init ();
		}

		/// <summary>
		/// The result is null whenever mountID is not a loaded key, after the error is logged.
		/// </summary>
		public MountClientTpl GetMountClient (string mountID)
		{
				if (this.HasTemplate (mountID)) {
						return this.GetTemplate (mountID);
				} else {
						LogSystem.LogError (new object[]{" Dont have MountClient!   ID：" + mountID});
				}
				return null;
		}
}

[Serializable, XmlType("Property")]
public class MountClientTpl : ITemplate<string>
{

		/// <summary>
		/// The ID attribute is the key that GetMountClient looks up.
		/// </summary>
		public string GetKey ()
		{
				return this.id;
		}

		public void Init ()
		{

		}

		[SerializeField]
		private string _id;

		///<summary>
		/// RideID
		///</summary>
		[XmlAttribute("ID")]
		public string id {
				get {
						return this._id;
				}
				set {
						this._id = value;
				}
		}

		[SerializeField]
		private string _name;

		///<summary>
		/// RideName
		///</summary>
		[XmlAttribute("RideName")]
		public string name {
				get {
						return this._name;
				}
				set {
						this._name = value;
				}
		}

		[SerializeField]
		private int _ColorLevel;
		[XmlAttribute("ColorLevel")]
		public int ColorLevel {
				get {
						return this._ColorLevel;
				}
				set {
						this._ColorLevel = value;
				}
		}

		[SerializeField]
		private string _script;

		///<summary>
		/// Script
		///</summary>
		[XmlAttribute("Script")]
		public string script {
				get {
						return this._script;
				}
				set {
						this._script = value;
				}
		}

		/// <summary>
		/// The package reference is kept as a string and is not resolved here.
		/// </summary>
		[SerializeField]
		private string _baseAddPackge;

		///<summary>
		/// 基础增加属性
		///</summary>
		[XmlAttribute("BaseAddPkg")]
		public string baseAddPackge {
				get {
						return this._baseAddPackge;
				}
				set {
						this._baseAddPackge = value;
				}
		}

		[SerializeField]
		private string _mountDesc;

		///<summary>
		/// 介绍
		///</summary>
		[XmlAttribute("RideDesc")]
		public string mountDesc {
				get {
						return this._mountDesc;
				}
				set {
						this._mountDesc = value;
				}
		}

		/// <summary>
		/// The type is kept as a raw string, with no conversion to an enum or number.
		/// </summary>
		[SerializeField]
		private string _strType;

		[XmlAttribute("Type")]
		public string strType {
				get {
						return this._strType;
				}
				set {
						this._strType = value;
				}
		}

		[SerializeField]
		private int _defaultLevel;

		///<summary>
		/// 默认等级
		///</summary>
		[XmlAttribute("RideLevel")]
		public int defaultLevel {
				get {
						return this._defaultLevel;
				}
				set {
						this._defaultLevel = value;
				}
		}

		[SerializeField]
		private int _defaultStep;

		///<summary>
		/// 默认阶段
		///</summary>
		[XmlAttribute("RideStep")]
		public int defaultStep {
				get {
						return this._defaultStep;
				}
				set {
						this._defaultStep = value;
				}
		}

		/// <summary>
		/// The activation level is read from the attribute spelled "Ridecondition" in lower case,
		/// which must match the XML exactly.
		/// </summary>
		[SerializeField]
		private int _activateCondition;

		///<summary>
		/// 激活的等级
		///</summary>
		[XmlAttribute("Ridecondition")]
		public int activateCondition {
				get {
						return this._activateCondition;
				}
				set {
						this._activateCondition = value;
				}
		}

		#region  提供外部读取

		[SerializeField]
		private string _useItem;

		[XmlAttribute("UseItem")]
		public string useItem {
				get {
						return this._useItem;
				}
				set {
						this._useItem = value;
				}
		}

		/// <summary>
		/// The skills come from a MountSkills child element; the XML serializer reads each entry in
		/// it as a MountSkill whose fields come from that entry's attributes.
		/// </summary>
		[SerializeField]
		private List<MountSkill> _skills;

		[XmlArray("MountSkills")]
		public List<MountSkill> skills {
				get { return _skills; }
				set { _skills = value; }
		}

		#endregion
}

/// <summary>
/// Each skill is a plain set of string attributes for its id, icon, description and name, with no
/// key or Init of its own.
/// </summary>
[Serializable, XmlRoot("MountSkill")]
public class MountSkill
{

		[SerializeField]
		private string _SkillId;

		///<summary>
		/// SkillID
		///</summary>
		[XmlAttribute("SkillID")]
		public string SkillId {
				get {
						return this._SkillId;
				}
				set {
						this._SkillId = value;
				}
		}

		[SerializeField]
		private string _Icon;

		///<summary>
		/// Icon
		///</summary>
		[XmlAttribute("Icon")]
		public string Icon {
				get {
						return this._Icon;
				}
				set {
						this._Icon = value;
				}
		}

		[SerializeField]
		private string _Desc;

		///<summary>
		/// Desc
		///</summary>
		[XmlAttribute("Desc")]
		public string Desc {
				get {
						return this._Desc;
				}
				set {
						this._Desc = value;
				}
		}

		[SerializeField]
		private string _SkillName;

		///<summary>
		/// SkillName
		///</summary>
		[XmlAttribute("SkillName")]
		public string SkillName {
				get {
						return this._SkillName;
				}
				set {
						this._SkillName = value;
				}
		}
}
