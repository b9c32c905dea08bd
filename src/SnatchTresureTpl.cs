/*
 * Holds one draw configuration row parsed from XML attributes: integer settings for type, costs
 * and free or Super counts, plus strings naming packages, preview items and a model. Every
 * property passes straight through to a Unity-serialized private field, so nothing is validated,
 * parsed or combined here, and package and item strings stay as written in the data. GetKey
 * returns ID, and Init does nothing.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlTypeAttribute("Property")]
public class SnatchTresureTpl : ITemplate<int>
{
	  /// <summary>
      /// ID
      /// </summary>
      [SerializeField]
      private int _ID = 0;

	  [XmlAttributeAttribute("ID")]
	  public int ID
	  {
		    get { return this._ID; }
		    set { this._ID = value; }
	  }


	  /// <summary>
      /// type 元宝 碧玉
      /// </summary>
      [SerializeField]
      private int _Type = 0;

	  /// <summary>
	  /// Type and SpendType are separate integers, and this class neither links nor checks them
	  /// against each other.
	  /// </summary>
	  [XmlAttributeAttribute("Type")]
	  public int Type
	  {
		    get { return this._Type; }
		    set { this._Type = value; }
	  }


	  /// <summary>
      /// spendType 0 免费 1 元宝 2 碧玉
      /// </summary>
      [SerializeField]
      private int _SpendType = 0;

	  /// <summary>
	  /// Only stored; no branch here reads SpendType, and the setter takes whatever integer it is
	  /// given.
	  /// </summary>
	  [XmlAttributeAttribute("SpendType")]
	  public int SpendType
	  {
		    get { return this._SpendType; }
		    set { this._SpendType = value; }
	  }


	  /// <summary>
      /// 一次花费
      /// </summary>
      [SerializeField]
      private int _OneSpendValue = 0;

	  [XmlAttributeAttribute("OneSpendValue")]
	  public int OneSpendValue
	  {
		    get { return this._OneSpendValue; }
		    set { this._OneSpendValue = value; }
	  }


	  /// <summary>
      /// 十次花费
      /// </summary>
      [SerializeField]
      private int _TenSpendValue = 0;

	  /// <summary>
	  /// Set independently, not derived as ten times OneSpendValue; 100 and 900 are both valid
	  /// together.
	  /// </summary>
	  [XmlAttributeAttribute("TenSpendValue")]
	  public int TenSpendValue
	  {
		    get { return this._TenSpendValue; }
		    set { this._TenSpendValue = value; }
	  }


	  /// <summary>
      /// 每日免费次数
      /// </summary>
      [SerializeField]
      private int _DailyFreeTimes = 0;

	  [XmlAttributeAttribute("DailyFreeTimes")]
	  public int DailyFreeTimes
	  {
		    get { return this._DailyFreeTimes; }
		    set { this._DailyFreeTimes = value; }
	  }


	  /// <summary>
      /// 单抽概率包
      /// </summary>
      [SerializeField]
      private string _OnePackage;

	  /// <summary>
	  /// The package strings have no initializer, so a missing attribute leaves them null rather
	  /// than empty, while the integer fields stay 0.
	  /// </summary>
	  [XmlAttributeAttribute("OnePackage")]
	  public string OnePackage
	  {
		    get { return this._OnePackage; }
		    set { this._OnePackage = value; }
	  }


	  /// <summary>
      /// 十抽概率包
      /// </summary>
      [SerializeField]
      private string _TenPackage;

	  [XmlAttributeAttribute("TenPackage")]
	  public string TenPackage
	  {
		    get { return this._TenPackage; }
		    set { this._TenPackage = value; }
	  }


	  /// <summary>
      /// SuperOnePackage
      /// </summary>
      [SerializeField]
      private string _SuperOnePackage;

	  [XmlAttributeAttribute("SuperOnePackage")]
	  public string SuperOnePackage
	  {
		    get { return this._SuperOnePackage; }
		    set { this._SuperOnePackage = value; }
	  }


	  /// <summary>
      /// SuperTenPackage
      /// </summary>
      [SerializeField]
      private string _SuperTenPackage;

	  [XmlAttributeAttribute("SuperTenPackage")]
	  public string SuperTenPackage
	  {
		    get { return this._SuperTenPackage; }
		    set { this._SuperTenPackage = value; }
	  }


	  /// <summary>
      /// SuperTimes
      /// </summary>
      [SerializeField]
      private int _SuperTimes = 0;

	  [XmlAttributeAttribute("SuperTimes")]
	  public int SuperTimes
	  {
		    get { return this._SuperTimes; }
		    set { this._SuperTimes = value; }
	  }


	  /// <summary>
      /// 触发crit时增加的概率包
      /// </summary>
      [SerializeField]
      private string _WillFallItem;

	  /// <summary>
	  /// Kept as a single raw string; nothing in this class splits or parses it.
	  /// </summary>
	  [XmlAttributeAttribute("WillFallItem")]
	  public string WillFallItem
	  {
		    get { return this._WillFallItem; }
		    set { this._WillFallItem = value; }
	  }


	  /// <summary>
      /// 预览奖品用 crit道具
      /// </summary>
      [SerializeField]
      private string _PreviewItems;

	  /// <summary>
	  /// Also a raw string, stored exactly as read.
	  /// </summary>
	  [XmlAttributeAttribute("PreviewItems")]
	  public string PreviewItems
	  {
		    get { return this._PreviewItems; }
		    set { this._PreviewItems = value; }
	  }


	  /// <summary>
      /// 模型
      /// </summary>
      [SerializeField]
      private string _Model;

	  /// <summary>
	  /// Model name string, stored as is and null when absent.
	  /// </summary>
	  [XmlAttributeAttribute("Model")]
	  public string Model
	  {
		    get { return this._Model; }
		    set { this._Model = value; }
	  }



        /// <summary>
        /// Returns ID unchanged; this class does not check that IDs are unique.
        /// </summary>
        public int GetKey()
        {
            return this.ID;
        }

        public void Init()
        {
           
        }

}
