/*
 * Describes one seven-day activity entry read from XML attributes. The Name attribute is stored
 * raw but returned through TextManager.GetUIString on every read. IsServerDay turns the integer
 * flag into a bool, and GetAwards passes the raw AwardItem string to AwardManager.ConvertToList.
 * SevenDayData filters these rows by IndexDay, IsServerDay and Condition.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlTypeAttribute("Property")]
public class TplSevenDay : ITemplate<string>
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
      /// 名字
      /// </summary>
      [SerializeField]
      private string _ConditionDes;

	  [XmlAttributeAttribute("Name")]
	  public string ConditionDes
	  {
		    // Translates on each get, so reading back after a set gives TextManager's result for
		    // the stored value, not the value itself.
		    get {
                return TextManager.GetUIString(_ConditionDes); }
		    set { this._ConditionDes = value; }
	  }


	  /// <summary>
      /// 星数
      /// </summary>
      [SerializeField]
      private int _AwardStar = 0;

	  [XmlAttributeAttribute("AwardStar")]
	  public int AwardStar
	  {
		    get { return this._AwardStar; }
		    set { this._AwardStar = value; }
	  }


	  /// <summary>
      /// Awartable 用于处理活动奖励
      /// </summary>
      [SerializeField]
      private string _AwardItem;

	  [XmlAttributeAttribute("AwardItem")]
	  public string AwardItem
	  {
		    get { return this._AwardItem; }
		    set { this._AwardItem = value; }
	  }


	  /// <summary>
      /// 天数填几 活动第几天
      /// </summary>
      [SerializeField]
      private int _IndexDay = 0;

	  [XmlAttributeAttribute("IndexDay")]
	  public int IndexDay
	  {
		    get { return this._IndexDay; }
		    set { this._IndexDay = value; }
	  }


	  /// <summary>
      /// 特性参数
      /// </summary>
      [SerializeField]
      private string _Param;

	  [XmlAttributeAttribute("Param")]
	  public string Param
	  {
		    get { return this._Param; }
		    set { this._Param = value; }
	  }


	  /// <summary>
      /// 是否玩家独有 1 时是独有
      /// </summary>
      [SerializeField]
      private int _IsServerDay = 0;

	  [XmlAttributeAttribute("IsServerDay")]
	  public int IsServerDayInt
	  {
		    get { return this._IsServerDay; }
		    set { this._IsServerDay = value; }
	  }
      /// <summary>
      /// Only exactly 1 counts as true; 0, 2 or -1 all give false.
      /// </summary>
      public bool IsServerDay
      {
          get
          {
              return (_IsServerDay==1);
          }
      }
	  /// <summary>
      /// 条件
      /// </summary>
      [SerializeField]
      private int _Condition = 0;

	  /// <summary>
	  /// SevenDayData.GetNextRankInfo compares this strictly (Condition &gt; value), and only on
	  /// server-day rows.
	  /// </summary>
	  [XmlAttributeAttribute("Condition")]
	  public int Condition
	  {
		    get { return this._Condition; }
		    set { this._Condition = value; }
	  }


	  /// <summary>
      /// 同模块活动
      /// </summary>
      [SerializeField]
      private int _FuncType = 0;

	  [XmlAttributeAttribute("FuncType")]
	  public int FuncType
	  {
		    get { return this._FuncType; }
		    set { this._FuncType = value; }
	  }


	  /// <summary>
      /// 类型
      /// </summary>
      [SerializeField]
      private int _Type = 0;

	  [XmlAttributeAttribute("Type")]
	  public int Type
	  {
		    get { return this._Type; }
		    set { this._Type = value; }
	  }


    /// <summary>
    /// Combines IndexDay and Type, so day 3 with type 2 gives "3_2". ID plays no part, so two rows
    /// sharing day and type share a key even when their IDs differ.
    /// </summary>
    public string GetKey()
        {
            return IndexDay + "_" + Type;
        }

    public void Init()
        {
           
        }
    /// <summary>
    /// Passes the private _AwardItem string straight to AwardManager.ConvertToList and returns its
    /// list unchanged.
    /// </summary>
    public List<PackDataViewBaseItem> GetAwards()
    {
        return AwardManager.ConvertToList(_AwardItem);
    }
}
