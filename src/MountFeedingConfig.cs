/*
 * Describes mount feeding rows keyed by id: the material item ID, the feeding value, the total
 * weight and a weight growth rate string. Init is empty, so rateWeight is kept unparsed.
 */
using System;
using CSProtocol;
using UnityEngine;
using System.Xml.Serialization;

[Serializable, System.Xml.Serialization.XmlType("Property")]
public class MountFeedingConfig : ITemplate<string>
{
		[SerializeField]
		private string _id;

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
		private string _itemId;

		///<summary>
		/// 素材ID
		///</summary>
		[XmlAttribute("ItemID")]
		public string itemId {
				get {
						return this._itemId;
				}
				set {
						this._itemId = value;
				}
		}

		[SerializeField]
		private int _feed;

		///<summary>
		/// 喂食果实
		///</summary>
		[XmlAttribute("Feeding")]
		public int feed {
				get {
						return this._feed;
				}
				set {
						this._feed = value;
				}
		}


		/// <summary>
		/// The total weight is stored as given and is not checked against rateWeight here.
		/// </summary>
		[SerializeField]
		private int _sumWeight;

		///<summary>
		/// 总权值
		///</summary>
		[XmlAttribute("SumWeight")]
		public int sumWeight {
				get {
						return this._sumWeight;
				}
				set {
						this._sumWeight = value;
				}
		}

		[SerializeField]
		private string _rateWeight;

		///<summary>
		/// 权值比例成长
		///</summary>
		[XmlAttribute("RateWeight")]
		public string rateWeight {
				get {
						return this._rateWeight;
				}
				set {
						this._rateWeight = value;
				}
		}

        /// <summary>
        /// Rows are stored and looked up by the ID attribute, not by itemId.
        /// </summary>
        public string GetKey()
        {
            return this.id;
        }

        public void Init()
        {
            
        }
}
