/*
 * Builds one auction listing from server values: the item ID is resolved to an ItemInfo, bianstone
 * items get a PackDataViewBaseItem wrapper, and ChangeProp then parses the package JSON into that
 * info. ChangeProp must run after both itemInfo and bianStoneItem are set, since it writes into
 * each. It ends by storing the color level, which for equipment is also written into the tenth
 * character of strID.
 */
using System;
using System.Collections.Generic;
using GameDataEditor;
/// <summary>
/// 上架的物品信息
/// </summary>
public class AuctionItem
{
    public ItemInfo itemInfo;
    public long auctionID = 0;
    public string itemID = string.Empty;
    public long canBuyTime = 0;
    public int price = 0;
    public int totleNum = 0;
    public int sellNum = 0;
    public string package = string.Empty;
    public int putOnIndex = 0;
    public long putOnTime = 0;
    public long putOffTime = 0;

    /// <summary>
    /// Non-null only when itemInfo is a BianstoneInfo; the records branch of ChangeProp reads it
    /// only under the same test.
    /// </summary>
    public PackDataViewBaseItem bianStoneItem;

    public AuctionItem(long _auctionID, string _itemID, int _price,int _totleNum, int _sellNum,string _package,long _putOnTime =0,long _putOffTime = 0)
    {
        auctionID = _auctionID;
        itemID = _itemID;
        price = _price;
        totleNum = _totleNum;
        sellNum = _sellNum;
        package = _package;
        putOnTime = _putOnTime;
        putOffTime = _putOffTime;
        itemInfo = UtilsProp.GetItemInfo(_itemID,0);
        if (itemInfo is BianstoneInfo)
        {
            bianStoneItem = new PackDataViewBaseItem();
            bianStoneItem.itemInfo = itemInfo;
            bianStoneItem.level = 0;
        }
        ChangeProp();
    }

    /// <summary>
    /// An empty package returns at once, leaving iColorLevel and strID as the lookup gave them;
    /// otherwise iColorLevel is set even when no ColorLevel key appears, and then it is 0.
    /// </summary>
    private void ChangeProp()
    {
        if (string.IsNullOrEmpty(package))
            return;
        // MiniJSON yields integers as long, hence the (int)(long) casts below.
        Dictionary<string, object> dic = GameDataEditor.MiniJSON.Json.Deserialize(package) as Dictionary<string, object>;
        int colorLevel = 0;
        foreach(var item in dic)
        {
            if(item.Key.Equals("props"))
            {
                Dictionary<string, object> dicBag = (Dictionary<string, object>)item.Value;
                foreach(var  dicitem in dicBag)
                {
                    switch(dicitem.Key)
                    {
                        // These two keys cast itemInfo to EquipItemInfo, so they only work on
                        // equipment items; any other item type throws InvalidCastException here.
                        case "AddPackage":
                            ((EquipItemInfo)itemInfo).strAddPackage = (int)((long)dicitem.Value);
                            break;
                        case "ModifyAddPackage":
                            ((EquipItemInfo)itemInfo).strModifyPackage = (string)dicitem.Value;
                            break;
                        case "ColorLevel":
                            colorLevel = (int)((long)dicitem.Value);
                            break;
                    }

                }
            }
            else if(item.Key.Equals("records"))
            {
                if(itemInfo is BianstoneInfo && item.Value!=null)
                {
                    Dictionary<string, object> dicBag = (Dictionary<string, object>)item.Value;
                    foreach (var dicitem in dicBag)
                    {
                        if(dicitem.Key.Equals("random_pak_rec"))
                        {
                            // Each entry is a two-number list: element 1 is the dictionary key and
                            // element 0 is appended under it, so [[3,7],[5,7]] gives packageDic[7]
                            // = [3,5].
                            List<object> propInfo = (List<object>)dicitem.Value;
                            for (int i = 0; i < propInfo.Count; i++)
                            {
                                object tempObject = propInfo[i];
                                List<object> tempList = tempObject as List<object>;
                                List<int> outGrilds;
                                if(bianStoneItem.packageDic.TryGetValue((int)((long)tempList[1]),out outGrilds))
                                {
                                    // A key already mapped to null keeps null, and the value is
                                    // dropped.
                                    if (outGrilds!=null)
                                    {
                                        outGrilds.Add((int)((long)tempList[0]));
                                    }
                                }
                                else
                                {
                                    outGrilds = new List<int>();
                                    outGrilds.Add((int)((long)tempList[0]));
                                    bianStoneItem.packageDic[(int)((long)tempList[1])] = outGrilds;
                                }
                            }
                        }
                    }
                }
            }
        }
        itemInfo.iColorLevel = colorLevel;
        if(itemInfo is EquipItemInfo)
        {
            // Equipment IDs longer than nine characters get index 9 replaced by the first
            // character of colorLevel's text, so with colorLevel 12 only '1' is written; shorter
            // IDs leave strID untouched.
            char[] itemIDList = itemID.ToCharArray();
            if(itemIDList.Length > 9)
            {
               char[] colorLvChar = colorLevel.ToString().ToCharArray();
               if(colorLvChar.Length > 0)
               {
                  itemIDList[9] = colorLvChar[0];
               }
               itemInfo.strID = new string(itemIDList);
            }
        }
    }
}
