/*
 * One star-reward row read from XML attributes: an integer ID and Stars, plus raw ItemList and
 * RankType strings. SevenDayAwardData.GetMaxStars scans these rows for the highest Stars. GetKey
 * returns ID, and Init does nothing.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlTypeAttribute("Property")]
public class TplSevenDayAward : ITemplate<int>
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
      /// 星数
      /// </summary>
      [SerializeField]
      private int _Stars = 0;

	  /// <summary>
	  /// Stays 0 when the attribute is missing, which is also GetMaxStars' starting value.
	  /// </summary>
	  [XmlAttributeAttribute("Stars")]
	  public int Stars
	  {
		    get { return this._Stars; }
		    set { this._Stars = value; }
	  }


	  /// <summary>
      /// 道具
      /// </summary>
      [SerializeField]
      private string _ItemList;

	  [XmlAttributeAttribute("ItemList")]
	  public string ItemList
	  {
		    get { return this._ItemList; }
		    set { this._ItemList = value; }
	  }


	  /// <summary>
      /// 领取类型
      /// </summary>
      [SerializeField]
      private string _RankType;

	  /// <summary>
	  /// Held as text and not parsed into a number here.
	  /// </summary>
	  [XmlAttributeAttribute("RankType")]
	  public string RankType
	  {
		    get { return this._RankType; }
		    set { this._RankType = value; }
	  }



        public int GetKey()
        {
            return ID;
        }

        public void Init()
        {
           
        }

}
