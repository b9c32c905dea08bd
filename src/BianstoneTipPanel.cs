/*
 * Shows a tooltip for a bianstone item. It fills the name, type, level, description and sell
 * price, places an item icon, and lists attribute rows in three groups: base (white), random
 * (green) and special (yellow). OnOpen picks one of two modes from its first parameter. A
 * PackDataViewBaseItem shows an owned stone with its level, experience and rolled packages. A bare
 * ItemInfo shows the template's base package, with "????" placeholders for random slots. Every
 * attribute row goes into objList, and the icon goes into curItem, so OnClose can destroy or pool
 * them. LateUpdate closes the panel one frame after a touch lands on UI outside the tooltip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BianstoneTipPanel : PanelLogic
{
    Text itemName;
    Text itemType;
    Text itemLv;
    Text bianstoneLv;
    Text bianstoneExp;
    Text itemDes;
    Text price;
    GameObject sourceBtn;
    GameObject mask;
    Transform btnGrid;
    /// <summary>
    /// Pooled icon from UIManager.CreateNormalItem; OnClose returns it to the Prefab_NormalItem
    /// pool.
    /// </summary>
    NormalItem curItem;
    Transform m_itemPoint;
    GameObject randomPackageObj;
    GameObject specialPackageObj;
    Transform basePackageContainer;
    Transform randomPackageContainer;
    Transform specialPackageContainer;

    RectTransform m_bg;
    GameObject attrPrefab;
    GameObject sellObj;

    GameObject bianstoneDes;

    /// <summary>
    /// Every attribute row and placeholder instantiated while open; RecycleAttr destroys them all
    /// and empties the list on close.
    /// </summary>
    List<GameObject> objList;
    /// <summary>
    /// Once true, LateUpdate stops reacting to touches. SetLeftHideBG sets it, and so does the
    /// first touch that schedules a hide.
    /// </summary>
    bool willHide;

    public BianstoneTipPanel(string name) : base("BianstoneTipPanel")
    {
    }

    protected override void OnInit()
    {
        objList = new List<GameObject>();
        base.OnInit();
        mask = gameObject.FindChild("Mask");
        m_bg = gameObject.FindChild<RectTransform>("BG");
        itemName = gameObject.FindChild<Text>("Title");
        itemType = gameObject.FindChild<Text>("Type");
        itemLv = gameObject.FindChild<Text>("UseLv");
        bianstoneLv = gameObject.FindChild<Text>("BianstoneLv");
        bianstoneExp = gameObject.FindChild<Text>("BianstoneExp");
        itemDes = gameObject.FindChild<Text>("Des");
        price = gameObject.FindChild<Text>("price");
        sellObj = gameObject.FindChild("TipBG/BG/Sell");
        sourceBtn = gameObject.FindChild("TipBG/Tab/SourceBtn");
        btnGrid = gameObject.FindChild<Transform>("TipBG/Tab/Grid");
        m_itemPoint = gameObject.FindChild<Transform>("TipBG/BG/ItemPoint");
        randomPackageObj = gameObject.FindChild("randomPackage");
        specialPackageObj = gameObject.FindChild("spcialPackage");
        basePackageContainer = gameObject.FindChild<Transform>("basePackageContainer");
        randomPackageContainer = gameObject.FindChild<Transform>("randomPackageContainer");
        specialPackageContainer = gameObject.FindChild<Transform>("spcialPackageContainer");
        attrPrefab = gameObject.FindChild("attrPrefab");
        bianstoneDes = gameObject.FindChild("bianstoneAttrDes");
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // An empty parameter array leaves the previous texts untouched and only updates the button
        // grid visibility below.
        if (showParams.Length > 0)
        {
            if (showParams[0] is PackDataViewBaseItem)
            {
                bianstoneDes.SetActive(false);
                PackDataViewBaseItem item = (PackDataViewBaseItem) showParams[0];
                bianstoneLv.gameObject.SetActive(true);
                bianstoneExp.gameObject.SetActive(true);
                bianstoneLv.text = string.Format(TextManager.GetUIString("BianstonePanel_BianLv"), "Lv." + item.level);
                bianstoneExp.text = string.Format(TextManager.GetUIString("BianstonePanel_Exp"), item.bianStoneExp + "/" + item.NeedExp);
                SetItemInfo(item.itemInfo);
                // Source/action buttons are built only when exactly one parameter is passed; any
                // extra parameter suppresses them.
                if (showParams.Length == 1)
                {
                    Instance.Get<ShowTip>().SetItemBtns(item, sourceBtn, btnGrid);
                }
                ShowBianstonePackage(item);
            }
            else if (showParams[0] is ItemInfo)
            {
                bianstoneDes.SetActive(true);
                bianstoneLv.gameObject.SetActive(false);
                bianstoneExp.gameObject.SetActive(false);
                ItemInfo item = (ItemInfo) showParams[0];
                SetItemInfo(item);
                ShowBianstoneBasePackage(item);
            }
            else
            {
                HideSelf();
            }
        }
        // Runs in every mode. The button grid is hidden whenever an AuctionPanel is open.
        btnGrid.gameObject.SetActive(!UIManager.HasPanel<AuctionPanel>());
    }

    /// <summary>
    /// Removes the dimming mask and shifts the background left by half its width. For example, a
    /// sizeDelta of (600, 400) gives an anchoredPosition of (-300, 0). It also hides the price row
    /// and turns off touch-to-close.
    /// </summary>
    public void SetLeftHideBG()
    {
        willHide = true;
        mask.gameObject.SetActive(false);
        Vector2 pos = m_bg.sizeDelta;
        pos.x = pos.x/2;
        pos.y = 0;
        m_bg.anchoredPosition = -pos;
        price.transform.parent.gameObject.SetActive(false);
    } 

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        // Attribute rows are destroyed before the icon goes back to the pool, so no row outlives
        // the open that created it.
        RecycleAttr();
        if (curItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, curItem.gameObject);
        }
    }

    void RecycleAttr()
    {
        for (int i = 0; i < objList.Count; i++)
        {
            DestroyUtils.GameDestory(objList[i]);
        }
        objList.Clear();
    }

    void SetItemInfo(ItemInfo itemInfo)
    {
        // The colour name is requested before the null check below, so itemInfo reaches
        // GetColorName even when null.
        itemName.text = ObjectManager.mRole.GetColorName(itemInfo);

        curItem = UIManager.CreateNormalItem(itemInfo, 0);
        curItem.transform.AttachTo(m_itemPoint);
        if (itemInfo != null)
        {
            // The sell row is shown only for a non-zero price, though the price text is written
            // either way.
            sellObj.gameObject.SetActive(itemInfo.iSellPrice != 0);
            price.text = itemInfo.iSellPrice.ToString();
            itemType.text = string.Format(TextManager.GetUIString("BianstonePanel_Type"), TextManager.GetUIString("BianStoneType"));
            // The limit level is divided by ten with integer division, so 35 becomes 3. That value
            // goes through ConvertNumToChar and then has the fixed suffix appended.
            itemLv.text = string.Format(TextManager.GetUIString("BianstonePanel_Level"), UtilTools.ConvertNumToChar((itemInfo.iLimitLevel/10)) + "重");
            // The description key is the item's strID plus "_desc". The looked-up text then passes
            // through string.Format with no arguments.
            itemDes.text = string.Format(TextManager.GetUIString(itemInfo.strID + "_desc"));
        }
    }


    void ShowBianstoneBasePackage(ItemInfo info)
    {
        randomPackageObj.SetActive(info.iColorLevel > 0); //如果没有变异，不现实变异
        specialPackageObj.SetActive(false);
        // The template key is strID concatenated with the colour level, so strID "A" with colour
        // level 2 looks up "A2". If no template is found, no base rows are shown.
        TplBianStoneMain tbn = TemplateManager.GetTemplateData<BianstoneMainData>().GetTemplate(info.strID + info.iColorLevel);
        if (tbn != null)
        {
            //从表中直接取寻找基础属性包
            PropPackNew newPack = PropManager.GetMeridianPack(tbn.BasePackage);
            List<object> newList = UtilsProp.GetPropList(newPack);
            ShowBianStoneProp(newList, 0);
        }
        // One "????" row per colour level goes into the random container. A colour level of 0 adds
        // none, and that section is hidden above.
        for (int i = 0; i < info.iColorLevel; i++)
        {
            GameObject randomPackage = CacheObjects.Instantiate(attrPrefab) as GameObject;
            randomPackage.SetActive(true);
            randomPackage.transform.AttachTo(randomPackageContainer);
            Text randomText = randomPackage.GetComponent<Text>();
            randomText.text = "????";
            objList.Add(randomPackage);
        }
    }


    void ShowBianstonePackage(PackDataViewBaseItem item)
    {
        //动态根据数据填充属性包UI
        randomPackageObj.SetActive(item.packageDic.ContainsKey(0));
        specialPackageObj.SetActive(item.packageDic.ContainsKey(1));

        // The base package ID is the base ID plus the stone's level, so base 1000 at level 3 reads
        // pack 1003.
        PropPackNew newPack = PropManager.GetMeridianPack(item.basePackage + item.level);
        List<object> newList = UtilsProp.GetPropList(newPack);
        ShowBianStoneProp(newList, 0);

        foreach (KeyValuePair<int, List<int>> kvPair in item.packageDic)
        {
            // Key 0 rows become green random rows. Every other key, not only 1, is rendered as
            // yellow special rows.
            if (kvPair.Key == 0)
            {
                for (int i = 0; i < kvPair.Value.Count; i++)
                {
                    // IDs of zero or below are treated as empty slots and skipped without logging.
                    if (kvPair.Value[i] > 0)
                    {
                        BasePackInfo info = PropManager.GetBaseInfo(kvPair.Value[i]);
                        // A missing ID is logged and skipped.
                        if (info == null)
                        {
                            LogSystem.LogError(new object[] {"客户端与服务器的属性包ID不一致:" + kvPair.Value[i]});
                            continue;
                        }
                        // Each pack is wrapped in a one-element list so ShowBianStoneProp can
                        // colour and place it like a full list.
                        List<object> myList = new List<object>();
                        myList.Add(info);
                        ShowBianStoneProp(myList, 1);
                    }
                }
            }
            else
            {
                for (int i = 0; i < kvPair.Value.Count; i++)
                {
                    if (kvPair.Value[i] > 0)
                    {
                        BasePackInfo info = PropManager.GetBaseInfo(kvPair.Value[i]);
                        if (info == null)
                        {
                            LogSystem.LogError(new object[] {"客户端与服务器的属性包ID不一致:" + kvPair.Value[i]});
                            continue;
                        }
                        List<object> myList = new List<object>();
                        myList.Add(info);
                        ShowBianStoneProp(myList, 2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds one row per entry as the localized name, ":+", then the value. A ValueName containing
    /// "Rate" gets a "%" suffix, so "AtkRate" with 5 shows "+5%". The type 0, 1 or 2 picks the
    /// colour and container; any other type leaves the row uncoloured and unparented.
    /// </summary>
    void ShowBianStoneProp(List<object> propList, int type)
    {
        for (int i = 0; i < propList.Count; i++)
        {
            GameObject go = CacheObjects.Instantiate(attrPrefab) as GameObject;
            go.SetActive(true);
            Text propText = go.GetComponent<Text>();
            BasePackInfo bi = propList[i] as BasePackInfo;

            propText.text = TextManager.GetUIString(bi.ValueName) + ":+" +
                        (bi.ValueName.Contains("Rate") ? bi.ValueNum + "%" : bi.ValueNum);
            switch (type)
            {
                case 0:
                    propText.text = LabelTool.WhiteString(propText.text);
                    go.transform.AttachTo(basePackageContainer);
                    break;
                case 1:
                    //绿色：可变异
                    propText.text = LabelTool.GreenString(propText.text);
                    go.transform.AttachTo(randomPackageContainer);
                    break;
                case 2:
                    //黄色:专属
                    propText.text = LabelTool.YellowString(propText.text);
                    go.transform.AttachTo(specialPackageContainer);
                    break;
            }
            // Tracked in every case, including unplaced rows, so OnClose destroys them all.
            objList.Add(go);
        }
    }

    /// <summary>
    /// Only the first touch is checked. A touch that is not over any UI object never closes the
    /// panel.
    /// </summary>
    void LateUpdate()
    {
        if (Input.touchCount > 0)
        {
            if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                if (willHide)
                {
                    return;
                }
                // The background itself and spawned "SourceBtn(Clone)" buttons are the only
                // selections that keep the tooltip open.
                if (EventSystem.current.currentSelectedGameObject == null ||
                    (!EventSystem.current.currentSelectedGameObject.Equals(m_bg.gameObject) &&
                     EventSystem.current.currentSelectedGameObject.name != "SourceBtn(Clone)"))
                {
                    // Set before the coroutine starts so later frames in the same touch don't
                    // schedule a second hide.
                    willHide = true;
                    StartCoroutine(WaitForHide());
                }
            }
        }
    }

    IEnumerator WaitForHide()
    {
        // Waiting until end of frame lets the current touch finish its UI handling before the
        // panel is hidden.
        yield return new WaitForEndOfFrame();
        HideSelf();
    }
}
