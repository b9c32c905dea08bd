/*
 * Opens the matching tip panel for an item and fills that panel with action buttons. ShowItemTip
 * chooses EquipTipPanel, BianstoneTipPanel or ItemTipPanel from the item's kind and from where it
 * was clicked. Package opens read the item from the role's package by index instead of using the
 * passed item. SetItemBtns clones a template button once per entry in the item type's button list
 * and hands each clone to SetTipButton. SetTipButton either routes to another panel through the
 * link and function-record templates or binds a built-in action. Most actions (use, sell, dress,
 * undress, show in chat, teleport) close the tip with HideTip(true), then send a custom message or
 * open a further panel.
 */
using GameFramework;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShowTip:UIBase
{
    /// <summary>
    /// tips 的打开方式
    /// None - 不确定
    /// Package - 包裹道具 
    /// ChatDisplay - 链接道具方式
    /// Others - 其它界面道具 如 拍卖
    /// </summary>
    public enum OpenType
    {
        None = 0,
        Package = 1,
        ChatDisplay = 2,
        Others = 3,
    }
    
    private static UIManager.OnCallView m_updateForSave;
    private static UIManager.OnCallView m_updateForTake;
    private static Dictionary<string, int> m_saveSafeLockUidDic;
    private static Dictionary<string, int> m_takeSafeLockUidDic;

    private static System.Action m_cancleCallback;
    /// <summary>
    /// 打开显示道具TIP界面
    /// </summary>
    /// <param name="item">道具</param>
    /// <param name="openType">点击道具的方式</param>
    public void ShowItemTip(ItemInfo item, OpenType openType = OpenType.None, int index = 0, bool setLeft = false, bool showBG = true)
    {
        // A null item opens nothing and also skips the setLeft adjustment.
        if (item == null)
        { 
            return;
        }
        if (item.IsEquip)
        {
            // For equipment only Package and Others open a panel; None and ChatDisplay fall
            // through and show nothing.
            if (openType == OpenType.Package)
            {
                if (!UIManager.HasPanel<ItemTipPanel>() )
                {
                    // With MountPanel open the tip opens in mount-bag mode, otherwise in
                    // pack-panel mode; both read the item at index from the role rather than using
                    // item.
                    if (UIManager.HasPanel<MountPanel>())
                    {
                        UIManager.CreatePanel<EquipTipPanel>(true, new object[] { ObjectManager.mRole.GetItemByIndex(index), EquipTipPanel.OPENTYPE.MOUNTBAG, true });
                    }
                    else
                    {
                        UIManager.CreatePanel<EquipTipPanel>(true, new object[] { ObjectManager.mRole.GetItemByIndex(index), EquipTipPanel.OPENTYPE.PACKPANEL, true });
                    }
                }
            }
            else if ( openType == OpenType.Others)
            {
                // The auction tip takes a package view wrapper rather than the raw item, so one is
                // built around item here.
                if (UIManager.HasPanel<AuctionPanel>())
                {
                    PackDataViewEquipmentItem packDataViewItem = new PackDataViewEquipmentItem();
                    packDataViewItem.itemInfo = item;
                    UIManager.CreatePanel<EquipTipPanel>(true, new object[] { packDataViewItem ,EquipTipPanel.OPENTYPE.AUCTION, true });
                }
                else
                {
                    UIManager.CreatePanel<EquipTipPanel>(true, new object[] { item, EquipTipPanel.OPENTYPE.NORMALTIP });
                }

                // Only this Others branch applies setLeft for equipment; a Package equip tip
                // ignores it.
                if (setLeft)
                {
                    UIManager.CallPanelFunc<EquipTipPanel>((PanelLogic panel, object[] args) => { (panel as EquipTipPanel).SetLeftHideBG(); });
                }
            }
        }
        else if (item.itemType == ItemInfoType.BianStone)
        {
            // For bian stones, None and ChatDisplay open no panel, but the setLeft call below
            // still runs against whatever BianstoneTipPanel exists.
            if (openType == OpenType.Package)
            {
                UIManager.CreatePanel<BianstoneTipPanel>(true, new object[] { ObjectManager.mRole.GetItemByIndex(index) });
            }
            else if (openType == OpenType.Others)
            {
                UIManager.CreatePanel<BianstoneTipPanel>(true, new object[] { item});
            }

            if (setLeft)
            {
                UIManager.CallPanelFunc<BianstoneTipPanel>((PanelLogic panel, object[] args) => { (panel as BianstoneTipPanel).SetLeftHideBG(); });
            }
        }
        else
        {      
            // Every other item type opens ItemTipPanel unless one is already open; any openType
            // other than Package, including None and ChatDisplay, shows the passed item.
            if (openType == OpenType.Package)
            {
                if (!UIManager.HasPanel<ItemTipPanel>())
                {
                    UIManager.CreatePanel<ItemTipPanel>(true, new object[] { ObjectManager.mRole.GetItemByIndex(index) });
                }
            }
            else
            {
                if (!UIManager.HasPanel<ItemTipPanel>())
                {
                    UIManager.CreatePanel<ItemTipPanel>(true, new object[] { item });
                }
            }

            if (setLeft)
            {
                // Only the plain item tip forwards showBG; the equip and bian stone versions take
                // no argument.
                UIManager.CallPanelFunc<ItemTipPanel>((PanelLogic panel, object[] args) => { (panel as ItemTipPanel).SetLeftHideBG(showBG); });
            }
        }
    }

    /// <summary>
    /// 生成道具 tip 上面的按钮
    /// </summary>
    /// <param name="itemInfo"></param>
    public void SetItemBtns(PackDataViewBaseItem itemInfo, GameObject sourceBtn, Transform btnParent)
    {
        //根据 btn String 来处理按钮事件
        ItemBtn btnData = TemplateManager.GetTemplateData<ItemBtnData>().GetTemplate(itemInfo.itemInfo.iItemType);
        // Item types with no button template get no buttons at all.
        if (btnData != null)
        {
            for (int i = 0; i < btnData.btnTypeList.Length; i++)
            {
                //生成按钮
                GameObject go = GameObject.Instantiate(sourceBtn) as GameObject;
                go.transform.AttachTo(btnParent);
                // Clones are created in list order and activated here, but SetTipButton hides each
                // one again and decides its final visibility.
                go.SetActive(true);

                Text btnText = go.FindChild<Text>("Text");
                string btnStr = btnData.btnTypeList[i];
                // The call goes through the instance returned by Instance.Get<ShowTip>() rather
                // than through this.
                Instance.Get<ShowTip>().SetTipButton(go.GetComponent<Button>(), btnText, btnStr, itemInfo);
            }
        }
    }


    /// <summary>
    /// 设置显示道具 TIP 按钮
    /// </summary>
    /// <param name="btn">按钮</param>
    /// <param name="text">文本框</param>
    /// <param name="btnStr">link表中给的类型</param>
    /// <param name="itemInfo">传进来的道具数据</param>
    public void SetTipButton(Button btn, Text text, string btnStr, PackDataViewBaseItem itemInfo)
    {
        // The button starts hidden, so any path that returns early or matches no case leaves it
        // invisible.
        btn.gameObject.SetActive(false);

        LinkTpl linkTpl = null;
        LinkTpl[] links = TemplateManager.GetTemplateData<LinkData>().GetAll();
        // Linear search for the first link template whose ID equals btnStr; a string with no link
        // entry falls back to the built-in actions in the else branch.
        for (int i = 0; i < links.Length; i++)
        {
            if (links[i].ID == btnStr)
            {
                linkTpl = links[i];
                break;
            }
        }

        if (linkTpl != null)
        {
            FuncRecTpl funcRecTpl = TemplateManager.GetTemplateData<FuncRecData>().GetTemplate(linkTpl.UIPanel);
            // A link whose panel has no function record leaves the button hidden, without text or
            // handler.
            if (funcRecTpl == null)
            {
                return;
            }
            //判断是否需要显示
            bool bShow = ObjectManager.mRole.CheckFuncActivity(funcRecTpl.ID,false);
            // For these two panels the clone-scene record replaces the function activity result:
            // the button shows only if a record exists for the scene id parsed from the link's
            // Params.
            if (funcRecTpl.UIPanel.Equals("SecretCloneEnterPanel") || funcRecTpl.UIPanel.Equals("DailyZonePanel"))
            {
                bShow = ObjectManager.mRole.cloneSceneRecordData.QueryCloneSceneDataBySceneID(UtilTools.IntParse(linkTpl.Params)) != null;
            }

            // An item for which GetRidOfItem returns true gets no compose button.
            if (funcRecTpl.UIPanel.Equals("ComposePanel"))
            {
                if(ObjectManager.mRole.GetRidOfItem(itemInfo))
                {
                    bShow = false;
                }
            }

            switch (funcRecTpl.UIPanel)
            {
                case "AuctionPanel":
                    // Items that cannot be traded hide the auction button.
                    if (!itemInfo.bTrade)
                    {
                        bShow = false;
                    }
                    break;
            }

            text.text = TextManager.GetString(linkTpl.Des);
            // LinkPanel and the default branch make the same GoToEvent call. ComposePanel repeats
            // the GetRidOfItem check at click time, so the jump is skipped if that result has
            // changed since the button was shown.
            BindButton(btn, () =>
            {
                if (funcRecTpl.UIPanel.Equals("LinkPanel"))
                {
                    ObjectManager.mRole.GoToEvent(null, funcRecTpl.UIPanel, itemInfo.itemInfo.strID, linkTpl.Params);
                }
                else if (funcRecTpl.UIPanel.Equals("ComposePanel"))
                {
                    if (!ObjectManager.mRole.GetRidOfItem(itemInfo))
                    {
                        ObjectManager.mRole.GoToEvent(null, funcRecTpl.UIPanel, itemInfo.itemInfo.strID, linkTpl.Params);
                    }
                }
                else
                {
                    ObjectManager.mRole.GoToEvent(null, funcRecTpl.UIPanel, itemInfo.itemInfo.strID, linkTpl.Params);
                }

            },ButtonAniType.none);
            
            // Visibility is applied after binding, so even a hidden button has its text and
            // handler set.
            btn.gameObject.SetActive(bShow);
        }
        else
        {
            //根据按钮类型显示对应的功能
            switch (btnStr)
            {
                // Unrecognised strings hit default, and the button stays hidden from the first
                // step.
                case "use":
                    BindText(text, TextManager.GetString("ItemTipPanel_Use"));
                    BindButton(btn, () => { UseItem(itemInfo); }, ButtonAniType.shake, true, 0f, 0);
                    btn.gameObject.SetActive(true);
                    break;
                // Multi-use closes the tip and opens MUsePanel in Use mode instead of sending a
                // request directly.
                case "muse":
                    BindText(text, TextManager.GetString("ItemTipPanel_Muse"));
                    BindButton(btn, () =>
                    {
                        ObjectManager.mRole.HideTip(true);
                        UIManager.CreatePanel<MUsePanel>(true, new object[] { itemInfo, MUsePanel.ActionType.Use});
                    });
                    btn.gameObject.SetActive(true);
                    break;
                case "sell":
                    BindText(text, TextManager.GetString("ItemTipPanel_Sell2"));
                    BindButton(btn, () => { SellItem(itemInfo); }, ButtonAniType.shake, true, 0f, 0);
                    btn.gameObject.SetActive(true);
                    break;
                case "show":
                    BindText(text, TextManager.GetString("ItemTipPanel_Show"));
                    BindButton(btn, () => { ShowItem(itemInfo); });
                    btn.gameObject.SetActive(true);
                    break;  
                case "dress":
                    BindText(text, TextManager.GetString("EquipTipPanel_Dress"));
                    BindButton(btn, () => { DressEquipment(itemInfo); });
                    btn.gameObject.SetActive(true);
                    break;
                case "undress":
                    BindText(text, TextManager.GetString("EquipTipPanel_Undress"));
                    BindButton(btn, () => { UndressEquipment(itemInfo); });
                    btn.gameObject.SetActive(true);
                    break;
                case "teleport":
                    BindText(text, TextManager.GetString("ItemTipPanel_teleport"));
                    BindButton(btn, () => { Teleport(MessageDefine.EmClientMoveType.EM_CLEINT_MOVE_LOVERS); });
                    btn.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }
    }

    void ShowItem(PackDataViewBaseItem itemInfo)
    {
        // Equipment links carry battleAbility as the extra value. Bian stones carry their package
        // index, which AddItemUrl uses to read the stone's data back from PackageDataView.
        if (itemInfo.itemInfo.IsEquip)
        {
            AddItemUrl(ChatUrl.UrlType.Equip, itemInfo.itemInfo.strID, itemInfo.battleAbility);
        }
        else if (itemInfo.itemInfo.IsBianStone)
        {
            AddItemUrl(ChatUrl.UrlType.BianStone, itemInfo.itemInfo.strID, itemInfo.index);
        }
        else
        {
            AddItemUrl(ChatUrl.UrlType.Item, itemInfo.itemInfo.strID);
        }

        //关闭 背包界面。
        if (UIManager.HasPanel<CharacterMainPanel>())
        {
            UIManager.GetPanelScript<CharacterMainPanel>().HideSelf();
        }
        if(UIManager.HasPanel<PlayerMainPanel>())
        {
            ObjectManager.mRole.mPlayerMainPanel.gameObject.SetActive(false);
        }
        ObjectManager.mRole.HideTip(true);
    }

    void UseItem(PackDataViewBaseItem itemInfo)
    {
        // A level at or above the limit sends the use request; for example, level 30 with limit 30
        // uses the item, while level 29 only shows the level message. Both paths close the tip.
        if (ObjectManager.mRole.mLevel >= itemInfo.itemInfo.iLimitLevel)
        {
            SoundControl.PlayUIAudio(140);
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TOOL_BOX, new object[] { 6, itemInfo.uniqueId, 1, 17 });    //请求使用道具
            ObjectManager.mRole.HideTip(true);
        }
        else
        {
            SoundControl.PlayUIAudio(118);
            SystemText.ShowNoneSystemText(TextManager.GetString("ItemTipPanel_UseTip"), true);
            ObjectManager.mRole.HideTip(true);
        }
    }
    void SellItem(PackDataViewBaseItem itemInfo)
    {
        ObjectManager.mRole.HideTip(true);
        // A single item is sold at once with a count of 1; larger stacks open MUsePanel in Sell
        // mode to choose an amount.
        if (itemInfo.StackNumber == 1)
        {
            MUsePanel.StartSellItem(itemInfo,1);
        }
        else
        {
            UIManager.CreatePanel<MUsePanel>(true, new object[] { itemInfo, MUsePanel.ActionType.Sell });
        }
        
    }
	
    void DressEquipment(PackDataViewBaseItem itemInfo)
    {
        EquipItemInfo equipInfo = (EquipItemInfo)(itemInfo.itemInfo);
        if (equipInfo == null)
            return;

        //需要等级不够不能装备
        if (equipInfo.iLimitLevel > ObjectManager.mRole.mLevel)
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("EquipTipPanel_tip1"), true);
            return;
        }

        // The target equipment slot is derived from the item's equip type string.
        int equipIndex = UtilsProp.GetEquipPosition(equipInfo.strEquipType);
        if (ObjectManager.mRole != null)
        {
            //根据uid获取包裹中装备信息
            var packItemInfo = ObjectManager.mRole.GetItemByUID(itemInfo.uniqueId);
            // The package copy is looked up by unique id. If it is missing nothing is sent, but
            // the tip still closes.
            if (packItemInfo != null)
            {
                //未锁定且橙色时提示 锁定不提示
                if (!itemInfo.bLock && itemInfo.itemInfo.quality == ItemQuality.Orange)
                {
                    // Unlocked orange equipment needs confirmation, and dressing then runs only
                    // from the OK callback.
                    SystemPrompt.ShowMsgBox(string.Empty, TextManager.GetUIString("Tip_tip1"), PromptType.Style.CANCEL_OK, (PromptType data) =>
                    {
                        MessageHandler.OnLogicDressEquip(packItemInfo, equipIndex);
                    }, null, null, null, string.Empty, string.Empty, true, 0, null, PromptType.LimitTimeType.Sure);
                }
                else
                {
                    MessageHandler.OnLogicDressEquip(packItemInfo, equipIndex);
                }
            }
            ObjectManager.mRole.HideTip(true);
        }
    }

    void UndressEquipment(PackDataViewBaseItem itemInfo)
    {
        EquipItemInfo equipInfo = (EquipItemInfo)(itemInfo.itemInfo);
        if (equipInfo == null)
            return;
       // The slot index is derived from the equip type, the same way as in DressEquipment.
       int equipIndex = UtilsProp.GetEquipPosition(equipInfo.strEquipType);

        if (ObjectManager.mRole != null)
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CONTAINER, new object[]{5,1,equipIndex,17,0});   //5:装备卸载  1：装备容器 equipIndex：3:装备编号1：装备栏位index	4：容器类型	5：装备栏位：-1：任意装备栏位
            ObjectManager.mRole.HideTip(true);
        }
    }

    #region link

    /// <summary>
    /// 向聊天面板添加链接
    /// </summary>
    /// <param name="type">链接类型</param>
    /// <param name="itemID">道具id</param>
    public  void AddItemUrl(ChatUrl.UrlType type, string itemID, int intParam = 0)
    {
        // id stays empty for url types other than the three handled below.
        string id = string.Empty;
        ItemInfo item = UtilsProp.GetItemInfo(itemID);
        //装备部分
        if (type == ChatUrl.UrlType.Equip)
        {
            // Gems and enchantment are read from the role's equipment at the slot matching this
            // item's equip type, not from the item itself.
            EquipItemInfo itemInfo = item as EquipItemInfo;
            int index = UtilsProp.GetEquipPosition(itemInfo.strEquipType);
            List<string> boxGemList = Instance.Get<RoleEquipmentInfo>().GetBoxGemList(index);
            string enchantingID = Instance.Get<RoleEquipmentInfo>().GetEnchantingIdByIndex(index);
            EnchantingInfo enchantingInfo = TemplateManager.GetTemplateData<EnchantingData>().GetTemplate(enchantingID);
            int enchanting = 0;
            if (enchantingInfo != null)
            {
                // Without a template, enchanting stays 0; otherwise strBasePackage goes through
                // int.Parse, which throws if it is not an integer.
                enchanting = int.Parse(enchantingInfo.strBasePackage);
            }
            // Equip format is type,itemID,sex,enchanting,intParam followed by one field per gem;
            // gems "a" and "b" append ",a,b".
            id = UtilTools.StringBuilder((int)type, ",", itemID, ",", ObjectManager.mRole.sex, ",", enchanting,",",intParam);
            for (var i = 0; i < boxGemList.Count; i++)
            {
                id = id + "," + boxGemList[i];
            }
        }
        else if (type == ChatUrl.UrlType.Item)
        {
            id = UtilTools.StringBuilder((int)type, ",", itemID);
        }
        else if (type == ChatUrl.UrlType.BianStone)
        {
            // Here intParam is a package index; key 0 of packageDic fills the position field and
            // key 1 the property field.
            PackDataViewBaseItem packItem = Instance.Get<PackageDataView>().GetPackItemByIndex(intParam);
            Dictionary<int, List<int>> dic = packItem.packageDic;

            string positionString = string.Empty;
            string propListString = string.Empty;
            List<int> tempList = new List<int>();
            if(dic.ContainsKey(0))
            {
                tempList = dic[0];
                // Values are joined with colons and no trailing separator; for example {2,5,7}
                // gives "2:5:7", and a missing key leaves that field empty while its commas
                // remain.
                for(int i = 0; i < tempList.Count; i++)
                {
                    positionString += tempList[i] + (i == tempList.Count - 1 ?  string.Empty : ":");
                }
            }
            if(dic.ContainsKey(1))
            {
                tempList = dic[1];
                for(int i = 0; i < tempList.Count; i++)
                {
                    propListString += tempList[i] + (i == tempList.Count - 1 ? string.Empty : ":");
                }
            }

            // Bian stone format is type,itemID,level,exp,positions,props.
            id = UtilTools.StringBuilder((int)type, ",", itemID, ",", packItem.level, ",",packItem.bianStoneExp,",", positionString, ",",propListString);
        }
        // Every type adds the link to the chat input, using the role's display name for the item
        // and the item's name color.
        ChatModule.AddUrl(UrlAddWay.AddToChatInput, type, string.Empty, id, ObjectManager.mRole.GetName(item), item.nameColorNoAlpha);
    }
    #endregion

    /// <summary>
    /// 传送功能
    /// </summary>
    /// <param name="moveType">Move type.</param>
    public void Teleport(MessageDefine.EmClientMoveType moveType)
    {
        // The tip closes first, even when the teleport is refused.
        ObjectManager.mRole.HideTip(true);
        switch (moveType)
        {   
            case MessageDefine.EmClientMoveType.EM_CLEINT_MOVE_LOVERS:
                long t_flag = -1;
                // If the flag property cannot be read, nothing further happens and no message is
                // shown.
                if (ObjectManager.mRole.mDataObject.QueryPropInt64("PlayerGlobalFlag", ref t_flag))
                {
                    // Tests bit 8. 256 (0x100) gives (256>>8)&1 = 1 and allows the move, while 255
                    // gives 0 and shows the refusal text.
                    if (((t_flag >> 8) & 0x1) == 1)
                    {
                        CharacterMainPanel panel = UIManager.GetPanelScript<CharacterMainPanel>();
                        if( null != panel)
                        {
                            UIManager.HidePanel(panel);
                        }
                        PlayerMainPanel panelscrip = UIManager.GetPanelScript<PlayerMainPanel>();
                        if (panelscrip != null)
                        {
                            // The move message is sent from the slider's callback, not
                            // immediately; without a PlayerMainPanel no move is sent.
                            panelscrip.ShowTransferSlider(() =>
                            {
                                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MOVE_TO, 1);
                            },true, 2.0f);
                        }
                    }
                    else
                    {
                        SystemText.ShowNoneSystemText(TextManager.GetSysString("lover_fly_cant"),true);
                    }
                }
                break;
            // Other move types only close the tip.
            default: 
                break;
        }
    }

}
