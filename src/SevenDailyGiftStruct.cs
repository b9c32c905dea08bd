/*
 * Describes one daily gift row read from XML attributes: ID, Day, Title, ChargeLevel and Award as
 * in the charge structs, plus the Count and Price integers. Each public property passes straight
 * through to a Unity-serialized private field. Integers start at 0 and strings at null. GetKey
 * returns the ID, and Init leaves the row untouched, so values stay as deserialized.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlTypeAttribute("Property")]
public class SevenDailyGiftStruct : ITemplate<int>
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
      private int _Count = 0;

	  /// <summary>
	  /// Bound to the attribute name "Count", not "ChargeCount" as in the charge structs, so this
	  /// table's data must use that name.
	  /// </summary>
	  [XmlAttributeAttribute("Count")]
	  public int Count
	  {
		    get { return this._Count; }
		    set { this._Count = value; }
	  }


	  /// <summary>
      /// 道具售价
      /// </summary>
      [SerializeField]
      private int _Price = 0;

	  /// <summary>
	  /// Integer only; an attribute holding a fractional value fails to parse.
	  /// </summary>
	  [XmlAttributeAttribute("Price")]
	  public int Price
	  {
		    get { return this._Price; }
		    set { this._Price = value; }
	  }



        public int GetKey()
        {
            return this._id;
        }

        public void Init()
        {
           
        }

}
