/*
 * One sign-in reward row whose Init collapses the reward into ItemId and itemCnt, trying Item
 * first, then Copper, then Silver. Init then clears Item, so ItemId and itemCnt are what remain to
 * read. SignInData groups these rows by the month part of their ID.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlTypeAttribute("Property")]
public class TplSignUp : ITemplate<string>
{
	  /// <summary>
      /// ID
      /// </summary>
      [SerializeField]
      private string _ID;

	  [XmlAttributeAttribute("ID")]
	  public string ID
	  {
		    get { return this._ID; }
		    set { this._ID = value; }
	  }


	  /// <summary>
      /// 金币
      /// </summary>
      private int _Copper = 0;

	  [XmlAttributeAttribute("Copper")]
	  public int Copper
	  {
		    get { return this._Copper; }
		    set { this._Copper = value; }
	  }


	  /// <summary>
      /// 声望
      /// </summary>
      private int _Silver;

	  [XmlAttributeAttribute("TradeSilver")]
	  public int Silver
	  {
		    get { return this._Silver; }
		    set { this._Silver = value; }
	  }


	  /// <summary>
      /// 道具
      /// </summary>
      private string _Item;

	  [XmlAttributeAttribute("ItemList")]
	  public string Item
	  {
		    get { return this._Item; }
		    set { this._Item = value; }
	  }
      /// <summary>
      /// 会员倍数
      /// </summary>
      [SerializeField]
      private int _VipMultiLevel;
      [XmlAttributeAttribute("VipMultiLevel")]
      public int VipMultiLevel
      {
          get { return _VipMultiLevel; }
          set { _VipMultiLevel = value; }
      }
      /// <summary>
      /// 签到物品ID
      /// </summary>
      [SerializeField]
      public string ItemId;
      /// <summary>
      /// 物品数量
      /// </summary>
      [SerializeField]
      public int itemCnt;

        public string GetKey()
        {
            return this.ID;
        }

      

        public void Init()
        {
            // An "id:count" Item such as "501:3" gives ItemId "501" and itemCnt 3. Any other
            // number of ':' parts leaves both unset and skips the Copper and Silver branches, and
            // a non-numeric count throws FormatException.
            if(!String.IsNullOrEmpty(Item))
            {
                string[] arr=Item.Split(':');
                if (arr.Length == 2)
                {
                    ItemId = arr[0];
                    itemCnt = int.Parse(arr[1]);
                }
            }
            else if(Copper!=0)
            {
                // Reached only when Item is null or empty. Silver is used only when Copper is also
                // 0, so Copper 0 with Silver 200 gives CapitalTradeSilver with 200.
                ItemId = "CapitalCopper";
                itemCnt = Copper;
            }
            else if (Silver!=0)
            {
                ItemId = "CapitalTradeSilver";
                itemCnt = Silver;
            }
            // Runs on every path, so a second Init call finds Item empty and falls to the Copper
            // or Silver branch.
            Item = string.Empty;
        }
}
