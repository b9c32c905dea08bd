/*
 * Carries the same six XML attributes as SevenContinuousChargeStruct (ID, Day, Title, ChargeLevel,
 * Award and ChargeCount), with the same types, defaults and pass-through accessors, so rows from
 * either table read the same way field by field. Integer fields stay 0 and the two strings stay
 * null when their attribute is missing. SevenDailyChargeData holds these rows as its int-keyed
 * value type.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlTypeAttribute("Property")]
public class SevenDailyChargeStruct : ITemplate<int>
{
	  /// <summary>
      /// ID
      /// </summary>
      [SerializeField]
      private int _id = 0;

	  [XmlAttributeAttribute("ID")]
	  public int ID
	  {
		    get { return this._id; }
		    set { this._id = value; }
	  }


	  /// <summary>
      /// 天数
      /// </summary>
      [SerializeField]
      private int _Day = 0;

	  [XmlAttributeAttribute("Day")]
	  public int Day
	  {
		    get { return this._Day; }
		    set { this._Day = value; }
	  }


	  /// <summary>
      /// 需求累计充值
      /// </summary>
      [SerializeField]
      private string _Title;

	  [XmlAttributeAttribute("Title")]
	  public string Title
	  {
		    get { return this._Title; }
		    set { this._Title = value; }
	  }


	  /// <summary>
      /// 档次
      /// </summary>
      [SerializeField]
      private int _ChargeLevel = 0;

	  [XmlAttributeAttribute("ChargeLevel")]
	  public int ChargeLevel
	  {
		    get { return this._ChargeLevel; }
		    set { this._ChargeLevel = value; }
	  }


	  /// <summary>
      ///  可领奖励
      /// </summary>
      [SerializeField]
      private string _Award;

	  [XmlAttributeAttribute("Award")]
	  public string Award
	  {
		    get { return this._Award; }
		    set { this._Award = value; }
	  }


	  /// <summary>
      /// 购买次数限制
      /// </summary>
      [SerializeField]
      private int _ChargeCount = 0;

	  [XmlAttributeAttribute("ChargeCount")]
	  public int ChargeCount
	  {
		    get { return this._ChargeCount; }
		    set { this._ChargeCount = value; }
	  }



        /// <summary>
        /// Hands back _id unchanged, so the ID attribute alone identifies a row; Init beneath it is
        /// empty.
        /// </summary>
        public int GetKey()
        {
            return this._id;
        }

        public void Init()
        {
           
        }

}
