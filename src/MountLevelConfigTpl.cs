/*
 * Gives, for each mount level, the item consumed and the amount needed. The level itself is the
 * row key, so the table holds one row per level.
 */
using System;
using CSProtocol;
using UnityEngine;
using System.Xml.Serialization;

[Serializable, XmlType("Property")]
public class MountLevelConfigTpl : ITemplate<int>
{

		/// <summary>
		/// MountLevelConfigData.GetMountLevelConfig looks up rows by this level value.
		/// </summary>
		public int GetKey ()
		{
				return this.level;
		}

		public void Init ()
		{

		}

		[SerializeField]
		private int _level;

		///<summary>
		/// 坐骑等级
		///</summary>
		[XmlAttribute("Level")]
		public int level {
				get {
						return this._level;
				}
				set {
						this._level = value;
				}
		}

		[SerializeField]
		private string _consumeItem;

		///<summary>
		/// 消耗的物品
		///</summary>
		[XmlAttribute("ConsumeItem")]
		public string consumeItem {
				get {
						return this._consumeItem;
				}
				set {
						this._consumeItem = value;
				}
		}

		[SerializeField]
		private int _needNum;

		///<summary>
		/// 需要的量
		///</summary>
		[XmlAttribute("NeedNum")]
		public int needNum {
				get {
						return this._needNum;
				}
				set {
						this._needNum = value;
				}
		}
}
