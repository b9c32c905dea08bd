/*
 * Shows one guild shop entry as a pooled sub panel. OnOpen takes the unit, an initial selected
 * flag and a mode flag, and RefreshUI fills border, icon, name, cost and limit from the item info
 * and its template. Whether the entry can be clicked depends on the role's guild level against the
 * template's unlock level. In guild-shop mode a click sets the owning panel's current item;
 * otherwise it toggles the item in the panel's selection. OnClose returns the object to the shop
 * item pool.
 */
using System.Text;
using Galletro.Client.Core.Util;
using Galletro.Client.Core;
using UnityEngine.UI;
using UnityEngine;



public class GuildShopItem : SubPanelLogic
{
    UGUISprite imageBorder;
    Image imageIcon;
    Text textName;
    Text textCost;
    Text textLevel;
    Text textLimit;
    GameObject selectedGo;
    Button btnClickSelf;

    /// <summary>
    /// Must be set before OnOpen in guild-shop mode, because RefreshUI reads its current item
    /// there. The click handlers in both modes call into it.
    /// </summary>
    public GuildInfoPanel guildInfoPanel;
    GuildShopUnit data;
    /// <summary>
    /// Toggle state for the non-shop mode; only RefreshUI and OnClickIcon change it.
    /// </summary>
    bool isSelected;

    public bool isGuildShop = true;

    public GuildShopItem() : base() { }

    protected override void OnInit()
    {
        base.OnInit();
        imageBorder = this.gameObject.FindChild<UGUISprite>("Border");
        imageIcon = this.gameObject.FindChild<Image>("Image");
        textName = this.gameObject.FindChild<Text>("textName");
        textCost = this.gameObject.FindChild<Text>("textCost");
        textLevel = this.gameObject.FindChild<Text>("textLevel");
        textLimit = this.gameObject.FindChild<Text>("textLimit");
        selectedGo = this.gameObject.FindChild("Selected");
        btnClickSelf = this.gameObject.GetComponent<Button>();
        selectedGo.SetActive(false);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // Expects exactly three args: the GuildShopUnit, the initial selected flag and the
        // guild-shop flag. Anything else is logged and the entry is hidden.
        if (args.Length != 3)
        {
            LogSystem.Log("GuildShopItem OpenParam Error");
            Hide();
            return;
        }
        data = (GuildShopUnit)args[0];
        isGuildShop = (bool)args[2];
        RefreshUI((bool)args[1]);
    }

    protected override void OnClose()
    {
        base.OnClose();
        // The object goes back to the pool on close, so every later OnOpen must set data and flags
        // again.
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GuildShopItem, this.gameObject);
    }

    void RefreshUI(bool bSelect)
    {
        if (data == null)
        {
            Hide();
            return;
        }
        ItemInfo itemInfo = UtilsProp.GetItemInfo(data.itemID);
        // Colour levels outside 0..4 fall back to 0, and the number becomes the border sprite
        // name; for example, level 3 picks sprite "3".
        int color = (itemInfo.iColorLevel < 0 || itemInfo.iColorLevel > 4) ? 0 : itemInfo.iColorLevel;
        imageBorder.spriteName = color.ToString();

        BindImage(imageIcon, UtilsProp.GetItemIconPath(itemInfo));
        BindText(textName, ObjectManager.mRole.GetName(itemInfo));       //名字
        BindText(textCost, UtilTools.StringBuilder(TextManager.GetUIString("GuildInfoPanel_BuyCostText"), data.GeTpl().NeedContrib.ToString()));       //购买花费
        if (ObjectManager.mRole != null && ObjectManager.mRole.guildInfo.level >= data.GeTpl().UnlockLevel)
        {
            textLimit.gameObject.SetActive(true);
            textLevel.gameObject.SetActive(false);
            if (!isGuildShop)
            {
                isSelected = bSelect;
                selectedGo.SetActive(isSelected);
                BindButton(btnClickSelf, OnClickIcon, UIBase.ButtonAniType.shake);
                BindText(textLimit, UtilTools.StringBuilder(TextManager.GetUIString("GuildInfoPanel_BuyLimit"), data.GeTpl().MemberLimit));     //最多可领取
                btnClickSelf.interactable = ObjectManager.mRole.miGuildPosition > 1 ? false : true;             //只有会长和副会长才可以兑换该物品
            }
            else
            {
                BindButton(btnClickSelf, OnClickBG, UIBase.ButtonAniType.shake);
                // In this mode the highlight follows the panel's current item, matched by itemID,
                // not isSelected.
                selectedGo.SetActive(guildInfoPanel.curSelectShopItem != null && guildInfoPanel.curSelectShopItem.itemID == data.itemID);
                BindText(textLimit, UtilTools.StringBuilder(TextManager.GetUIString("GuildInfoPanel_BuyLimit"), data.num, "/", data.GeTpl().MemberLimit));          //玩家已领取数量/最大领取数量
                btnClickSelf.interactable = true;
            }

        }
        else
        {
            textLimit.gameObject.SetActive(false);
            textLevel.gameObject.SetActive(true);
            BindText(textLevel, string.Format(TextManager.GetUIString("GuildInfoPanel_BuyLevel"), data.GeTpl().UnlockLevel));      //行会等级够不到
            btnClickSelf.interactable = false;
            // Clearing listeners keeps a reused pooled button from keeping a handler bound for an
            // earlier item.
            btnClickSelf.onClick.RemoveAllListeners();
        }
    }
    /// <summary>
    /// 点击图标
    /// </summary>
    void OnClickIcon()
    {
        if (isSelected)
        {
            // The highlight and flag change only when the panel accepts the removal or addition,
            // so a refusal leaves the entry as it was.
            if (guildInfoPanel.RemoveShopSelectItem(data.itemID))
            {
                selectedGo.SetActive(false);
                isSelected = false;

            }
        }
        else
        {
            if (guildInfoPanel.AddShopSelectItem(data.itemID))
            {
                selectedGo.SetActive(true);
                isSelected = true;
            }
        }
    }
    /// <summary>
    /// 点击外边框
    /// </summary>
    void OnClickBG()
    {
        guildInfoPanel.SetCurSelectShopItem(data);
    }



}
