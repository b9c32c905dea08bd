/*
 * Builds an item detail popup with two halves: a tip half showing the item's name, icon, sell
 * price, level, type and description plus action buttons, and a link half listing where the item
 * can be obtained, built from the LinkData, FuncRec and FuncActivity templates. RefreshTipPanel is
 * the entry point from OnOpen and may be called again while the panel is open. It first tears down
 * the previous icons and link rows, then fills both halves from a PackDataViewBaseItem or an
 * ItemInfo. An optional second parameter chooses the layout. Pooled icons are recycled on close,
 * while instantiated link rows are destroyed.
 */
using System;
using System.Collections.Generic;
using static GameLoader;
//using GameLoader.Defines.ConfigData;
//using GameLoader.Templates.Yoyo;
//using GameLoader.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
//using ItemInfo = GameLoader.Config.ItemInfo;
//using ProtobufCProp = GameLoader.Templates.Yoyo.ProtobufCProp;

public class ItemTipPanel : PanelLogic
{
    private GameObject sourceItem;
    private ScrollRect scrollRect;
    private Transform itemPoint;
    private Text title;

    private Button closedBtn;
    /// <summary>
    /// The strID of the item currently shown. Every link button passes it to GoToEvent when
    /// clicked.
    /// </summary>
    private string itemID = string.Empty;
    private NormalItem curLinkItem;
    /// <summary>
    /// Every row instantiated from sourceItem, including hidden ones, so OnCloseLink can destroy
    /// them all.
    /// </summary>
    private List<GameObject> linkObjList = new List<GameObject>();

    public ItemTipPanel() : base("ItemTipPanel")
    {
    }

    #region link

    private void OnInitLink()
    {
        sourceItem = gameObject.FindChild("BG/Item");
        scrollRect = gameObject.FindChild<ScrollRect>("BG/Scroll View");
        itemPoint = gameObject.FindChild<Transform>("BG/ItemPoint");
        title = gameObject.FindChild<Text>("BG/Title");
        closedBtn = gameObject.FindChild<Button>("ClosedBtn");
        BindButton(closedBtn, HideSelf);
    }

    private void OnOpenLink(ItemInfo itemInfo)
    {
        // The field is set before the rows are built, and the button closures read it at click
        // time.
        itemID = itemInfo.strID;
        ShowInfoInfo(itemInfo);
        ShowLinkInfo(itemInfo.strID);
    }

    private void OnCloseLink()
    {
        if (curLinkItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, curLinkItem.gameObject);
            curLinkItem = null;
        }

        // The link rows are instantiated copies rather than pooled objects, so they are
        // destroyed here. They are not recycled.
        for (int i = 0; i < linkObjList.Count; i++)
        {
            UnityEngine.Object.Destroy(linkObjList[i].gameObject);
        }

        linkObjList.Clear();
    }

    private void ShowInfoInfo(ItemInfo itemInfo)
    {
        curLinkItem = UIManager.CreateNormalItem(itemInfo, 1, null);
        curLinkItem.transform.AttachTo(itemPoint);
        // Wraps the item name in brackets inside a rich-text color tag and appends a localized
        // suffix. For example, a nameColor of "#ff0" gives "<color=#ff0>[Name]</color>" followed
        // by the suffix.
        title.text = $"<color={itemInfo.nameColor}>[{ObjectManager.mRole.GetName(itemInfo)}]</color>" +
                     TextManager.GetString("LinkPanel_Title");
    }

    private void ShowLinkInfo(string id)
    {
        // Looks up the link template whose ConfigID equals the item id. With no match, no rows are
        // built.
        var linkData = TemplateManager.GetTemplateData<LinkData>().Query((LinkTpl tempData) => tempData.ConfigID.Equals(id));
        if (linkData != null)
        {
            // Des, UIPanel and Params are parallel comma-separated lists, where entry i of each
            // describes row i. Des and UIPanel must have the same count. Params may be shorter,
            // and its missing entries become empty. For example, Des "a,b", UIPanel "10,20" and
            // Params "5" give row 0 param "5" and row 1 an empty param.
            var things = linkData.Des.Split(',');
            var funcIds = linkData.UIPanel.Split(',');
            var ps = linkData.Params.Split(',');
            // On a count mismatch, an error is logged and no rows are built at all.
            if (things.Length != funcIds.Length)
            {
                LogSystem.LogError("Link.xml is error");
                return;
            }

            for (int i = 0; i < things.Length; i++)
            {
                // The row is attached to the scroll view before its FuncRec lookup, so a row with
                // an unknown id stays in the content as an inactive object until the panel closes.
                var obj = UnityEngine.Object.Instantiate(sourceItem);
                obj.transform.AttachTo(scrollRect.content);
                obj.FindChild<UIText>("Title").text = TextManager.GetString(things[i]);
                var funcRecTpl = TemplateManager.GetTemplateData<FuncRecData>().GetTemplate(funcIds[i]);
                if (funcRecTpl == null)
                {
                    obj.SetActive(false);
                    linkObjList.Add(obj);
                    continue;
                }

                // A row is available unless one of the two checks below turns it off.
                bool canDo = true;
//                Functionactivity的id和FuncRec的id是两套不同的系统,暂时只能判断这两个活动系统了
                string funcId = funcIds[i];
                // The availability check applies only to ids that some FuncActivity template uses
                // as its _spriteName. Other ids stay available.
                if (TemplateManager.GetTemplateData<FuncActivityData>().Query((FuncActivityTpl activityTpl) => activityTpl._spriteName.Equals(funcId)) != null)
                {
                    canDo = ObjectManager.mRole.CheckFuncActivity(funcIds[i]);
                }

                // For these two panels, the row's param is parsed as a scene id, and the row is
                // available only when the role has a clone scene record for it. This replaces any
                // result from the activity check.
                if (funcRecTpl.UIPanel.Equals("SecretCloneEnterPanel") || funcRecTpl.UIPanel.Equals("DailyZonePanel"))
                {
                    canDo = ObjectManager.mRole.cloneSceneRecordData.QueryCloneSceneDataBySceneID(
                                UtilTools.IntParse(i < ps.Length ? ps[i] : string.Empty)) !=
                            null;
                }
                // Locked rows show the Closed marker instead of the button, but the button is
                // still bound below.
                obj.FindChild("Closed").SetActive(!canDo);
                obj.FindChild("Button").SetActive(canDo);
                // The param, obj and funcRecTpl are all per-iteration locals, so each button's
                // closure navigates with its own row's values.
                var param = i < ps.Length ? ps[i] : string.Empty;
                BindButton(obj.FindChild<Button>("Button"), () =>
                {
                    // After GoToEvent starts the navigation, the whole popup hides.
                    ObjectManager.mRole.GoToEvent(obj, funcRecTpl.UIPanel, itemID, param);
                    HideSelf();
                }, UIBase.ButtonAniType.none);
                obj.SetActive(true);
                linkObjList.Add(obj);
            }
        }
    }

    #endregion

    #region tip

    private Text m_lblItemName;
    private Text m_lblSell;
    private Text m_lblItemPrice;
    private Text m_lbllevelLimit;
    private Text m_lblItemType;
    private Text m_lblDes;
    private RectTransform m_bg;
    private Transform m_itemPoint;
    private Transform btnGrid;
    private GameObject sourceBtn;
    /// <summary>
    /// The pooled icon in the tip half, which OnCloseTip returns to the pool.
    /// </summary>
    private NormalItem curTipItem;


    private void OnInitTip()
    {
        m_lblItemName = gameObject.FindChild<Text>("TipBG/BG/Title");
        m_lblSell = gameObject.FindChild<Text>("TipBG/BG/Sell");
        m_lblItemPrice = gameObject.FindChild<Text>("TipBG/BG/Sell/Text");
        m_itemPoint = gameObject.FindChild<Transform>("TipBG/BG/ItemPoint");
        m_lblItemType = gameObject.FindChild<Text>("TipBG/BG/Type/Text");
        m_lbllevelLimit = gameObject.FindChild<Text>("TipBG/BG/UseLv/Text");
        m_lblDes = gameObject.FindChild<Text>("TipBG/BG/Des");
        m_bg = gameObject.FindChild<RectTransform>("TipBG/BG");
        btnGrid = gameObject.FindChild<Transform>("TipBG/Tab/Grid");
        sourceBtn = gameObject.FindChild("TipBG/Tab/SourceBtn");
    }

    /// <summary>
    /// The pack-entry overload also builds action buttons into btnGrid through ShowTip, using
    /// sourceBtn as the template. The ItemInfo overload fills only the info labels.
    /// </summary>
    private void OnOpenTip(PackDataViewBaseItem curBaseItem)
    {
        SetItemInfo(curBaseItem.itemInfo);
        Instance.Get<ShowTip>().SetItemBtns(curBaseItem, sourceBtn, btnGrid);
    }

    private void OnOpenTip(ItemInfo curBaseItem)
    {
        SetItemInfo(curBaseItem);
    }

    private void OnCloseTip()
    {
        if (curTipItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, curTipItem.gameObject);
            curTipItem = null;
        }
    }

    private void SetItemInfo(ItemInfo itemInfo)
    {
        UIHelp.ShowOtherLevel(m_lblItemName, itemInfo.iLimitLevel, false,
            ObjectManager.mRole.GetColorName(itemInfo));
        // Each call creates a fresh pooled icon, which is why RefreshTipPanel recycles the
        // previous one first.
        curTipItem = UIManager.CreateNormalItem(itemInfo, 0, null);
        curTipItem.transform.AttachTo(m_itemPoint);
        // The config is re-fetched by id. If it is missing, only the name and icon are updated,
        // and the other labels keep their earlier text.
        var itemData = UtilsProp.GetItemInfo(itemInfo.strID, 0);
        if (itemData != null)
        {
            // Visibility follows the sell price on the passed itemInfo, while the shown number
            // comes from itemData.
            m_lblSell.gameObject.SetActive(itemInfo.iSellPrice != 0);
            if (m_lblSell.gameObject.activeSelf)
            {
                m_lblItemPrice.text = itemData.iSellPrice.ToString();
            }

            UIHelp.ShowLimitLevel(m_lbllevelLimit, itemData.iLimitLevel, false, "ItemTipPanel_Level", true);
            // The "Exp" id gets its own type label ahead of the script lookup.
            if (itemInfo.strID == "Exp")
            {
                m_lblItemType.text = TextManager.GetUIString("ItemTipPanel_Exp");
            }
            else
            {
                string itemType = string.Empty;
                // Maps the item's script name to a localized type label. "Soul" uses the Enchant
                // key, and any unlisted script falls back to "Other".
                switch (itemData.strScript)
                {
                    case "Jewel":
                        itemType = TextManager.GetUIString("ItemTipPanel_Jewel");
                        break;
                    case "StrengthenStone":
                        itemType = TextManager.GetUIString("ItemTipPanel_StrengthenStone");
                        break;
                    case "PolishedStone":
                        itemType = TextManager.GetUIString("ItemTipPanel_PolishedStone");
                        break;
                    case "Material":
                        itemType = TextManager.GetUIString("ItemTipPanel_Material");
                        break;
                    case "ToolItem":
                        itemType = TextManager.GetUIString("ItemTipPanel_ToolItem");
                        break;
                    case "BoxItem":
                        itemType = TextManager.GetUIString("ItemTipPanel_BoxItem");
                        break;
                    case "Key":
                        itemType = TextManager.GetUIString("ItemTipPanel_Key");
                        break;
                    case "TaskItem":
                        itemType = TextManager.GetUIString("ItemTipPanel_TaskItem");
                        break;
                    case "MoneyItem":
                        itemType = TextManager.GetUIString("ItemTipPanel_MoneyItem");
                        break;
                    case "Soul":
                        itemType = TextManager.GetUIString("ItemTipPanel_Enchant");
                        break;
                    case "Bianstone":
                        itemType = TextManager.GetUIString("ItemTipPanel_BianStone");
                        break;
                    default:
                        itemType = TextManager.GetUIString("ItemTipPanel_Other");
                        break;
                }

                m_lblItemType.text = itemType;
            }


            // The description key is strID plus "_desc", so id "A1" reads "A1_desc".
            UIHelp.ShowOtherLevel(m_lblDes, itemInfo.iLimitLevel, false,
                TextManager.GetItemDesc(itemInfo.strID + "_desc"));
        }
    }

    /// <summary>
    /// Shows or hides the mask, then shifts the tip background left by half its width with y set to
    /// 0. For example, a width of 400 gives anchoredPosition (-200, 0). The sell label is always
    /// hidden.
    /// </summary>
    public void SetLeftHideBG(bool showBG)
    {
        btnMask.gameObject.SetActive(showBG);
        Vector2 pos = m_bg.sizeDelta;
        pos.x = pos.x / 2;
        pos.y = 0;
        m_bg.anchoredPosition = -pos;
        m_lblSell.gameObject.SetActive(false);
    }

    #endregion

    protected override void OnInit()
    {
        base.OnInit();
        // The layout anchors and the mask are found before the halves initialize, and clicking the
        // mask hides the popup.
        linkLeftPoint = gameObject.FindChild<Transform>("LinkLeftMovePoint");
        linkRightPoint = gameObject.FindChild<Transform>("LinkRightMovePoint");
        linkBg = gameObject.FindChild("BG");
        tipBg = gameObject.FindChild("TipBG");
        btnMask = gameObject.FindChild<Button>("Mask");
        OnInitTip();
        OnInitLink();
        BindButton(btnMask, HideSelf);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        RefreshTipPanel(showParams);
    }

    protected override void OnClose(bool pushSelf)
    {
        // Both halves release their icons and rows when the panel closes.
        base.OnClose(pushSelf);
        OnCloseTip();
        OnCloseLink();
    }

    /// <summary>
    /// Public so callers can swap the shown item while the panel stays open. The teardown first
    /// keeps earlier icons and rows from piling up.
    /// </summary>
    public void RefreshTipPanel(object[] showParams)
    {
        OnCloseTip();
        OnCloseLink();
        if (showParams.Length > 0)
        {
            // A pack entry is checked before a bare ItemInfo, and only a pack entry gets action
            // buttons.
            if (showParams[0] is PackDataViewBaseItem)
            {
                PackDataViewBaseItem item = (PackDataViewBaseItem) showParams[0];
                OnOpenTip(item);
                OnOpenLink(item.itemInfo);
            }
            else if (showParams[0] is ItemInfo)
            {
                ItemInfo item = (ItemInfo) showParams[0];
                OnOpenTip(item);
                OnOpenLink(item);
            }

            // The second parameter must be a bool. True shows both halves, with the tip half
            // reparented to the left point and the link half to the right point. False shows only
            // the link half. Without it, the active states are left as they were.
            if (showParams.Length > 1)
            {
                if ((bool) showParams[1])
                {
                    linkBg.SetActive(true);
                    tipBg.SetActive(true);
                    tipBg.transform.AttachTo(linkLeftPoint);
                    linkBg.transform.AttachTo(linkRightPoint);
                }
                else
                {
                    linkBg.SetActive(true);
                    tipBg.SetActive(false);
                }
            }
        }
    }

    #region showLinkGo

    /// <summary>
    /// These are declared last but are assigned in OnInit before either half is built.
    /// </summary>
    private Transform linkLeftPoint, linkRightPoint;
    private GameObject linkBg, tipBg;
    private Button btnMask;

    #endregion
}
