/*
 * Drives the equipment and bag side of the character panel: it subscribes the panel to role data
 * and server messages, places pooled item widgets into the equipment slots with gem colour markers
 * and enchant effects, attaches enchant effects to the 3D preview model, and feeds the bag's loop
 * scroll view. Equipment widgets live in equipDic keyed by slot index, alongside emptyEquipDic,
 * which holds each slot's placeholder image. Enchant effects on the model live in enchantEffDic
 * under keys 0 and 1 for the shoulders (cloth) and key 2 for the weapon. FreshBagData groups bag
 * items per tab into packItemsDic before the tab scroll view reads them, and bInClearBag holds off
 * pack refreshes while a sort request is pending, until OnClearBagCallback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using Object = UnityEngine.Object;

/// <summary>
/// 角色主界面脚本
/// </summary>
public partial class CharacterMainPanel : PanelLogic
{
    /// <summary>
    /// 注册装备信息变更回调
    /// </summary>
    private void RegistEquipCallBacks()
    {
        // Every callback registered here must be removed in UnRegistEquipCallBacks, or it keeps
        // firing on a closed panel. Listener 609 (OnTempRefineData) is removed there as well.
        ObjectManager.mRole.equipRecordData.RegistCallback(OnGemSlotsDataChange);
        // Server custom-message listeners are keyed by message id on the game core; removal needs
        // the same id and the same delegate.
        Instance.Get<Game>().GetCore().SetMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_EQUIP_STRENTHEN, StrengthenCallBack);
        ObjectManager.mRole.equipRecordData.RegistCallback(OnStrenghtenRefresh);
        ObjectManager.mRole.moneyData.RegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_SMELT, OnUpdateSelmet);
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnCastPackDataUpdataCallBack);
        ObjectManager.mRole.refineApplyRecordData.RegistCallback(OnRefineRecordChanged);
        Instance.Get<Game>().GetCore().SetMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_EQUIP_BAPTISE_RESULT, OnTempRefineData);
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnEquipPackDataUpdataCallBack);
        BindPropManager.BindProp(ObjectManager.mRole, "BaptiseNum", RefineNumCallBack, true);
        BindPropManager.BindProp(ObjectManager.mRole, "StrenSuitPkg", OnStrSuitCallBack, true);
    }

    /// <summary>
    /// Pairs each subscription made in RegistEquipCallBacks with its removal using the same
    /// delegate, so the two methods must be edited together.
    /// </summary>
    private void UnRegistEquipCallBacks()
    {
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnEquipPackDataUpdataCallBack);
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnCastPackDataUpdataCallBack);
        ObjectManager.mRole.equipRecordData.UnRegistCallback(OnStrenghtenRefresh);
        ObjectManager.mRole.equipRecordData.UnRegistCallback(OnGemSlotsDataChange);
        ObjectManager.mRole.moneyData.UnRegistMoneyCallback(MoneyRecordData.CapitalType.CAPITAL_SMELT, OnUpdateSelmet);
        Instance.Get<Game>().GetCore().RemoveMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_EQUIP_STRENTHEN, StrengthenCallBack);
        Instance.Get<Game>().GetCore().RemoveMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_EQUIP_BAPTISE_RESULT, OnTempRefineData);
        ObjectManager.mRole.refineApplyRecordData.UnRegistCallback(OnRefineRecordChanged);
        BindPropManager.UnBindProp(ObjectManager.mRole, "BaptiseNum", RefineNumCallBack);
        BindPropManager.UnBindProp(ObjectManager.mRole, "StrenSuitPkg", OnStrSuitCallBack);
    }

    /// <summary>
    /// 装备界面装备刷新
    /// </summary>
    public void RefreshEquipmentDisplay()
    {
        // emptyEquipDic decides which slot indices are visited; equipDic only gains entries for
        // slots that currently hold an item.
        foreach (KeyValuePair<int, Image> pair in emptyEquipDic)
        {
            //遍历装备部位，判断是否有装备，加载显示
            EquipItemShow(pair.Key);
        }
        // The mount picture shows only when GetNoActiveSkin returns a skin; its icon path is the
        // item icon folder joined with the skin's Photo name.
        MountSkinClientTpl skin = ObjectManager.mRole.GetNoActiveSkin();
        mountPic.gameObject.SetActive(skin != null);
        if (skin != null)
        {
            BindImage(mountPic, UtilTools.StringBuilder(ResourceDefine.IconItemPath, skin.Photo));
            // Clicking hides this panel first, then opens the mount panel with both arguments
            // zero.
            BindButton(mountPic.GetComponent<Button>(), () =>
            {
                HideSelf();
                UIManager.PresentMountPanel(0, 0);
            });
        }
    }
    /// <summary>
    /// 点击装备显示相应装备
    /// </summary>
    /// <param name="index">部位索引</param>
    private void EquipItemShow(int index)
    {
        // A null result means the slot is empty and takes the else branch.
        PackDataViewBaseItem equipInfo = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(index);
        if (equipInfo != null)
        {
            NormalItem item;
            // Widgets are reused per slot: an existing one is reopened with the new data,
            // otherwise one is taken from the shared NormalItem pool and stored under the slot
            // index.
            if (equipDic.ContainsKey(index))
            {
                item = equipDic[index];
            }
            else
            {
                item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                equipDic.Add(index, item);
            }
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam
            {
                itemInfo = equipInfo.itemInfo,
                strengthLv = Instance.Get<RoleEquipmentInfo>().GetEquipBoxLvByIndex(index),
                btnAction = () => OnClickEquip(index),
            };
            item.Open(param);
            item.transform.AttachTo(emptyEquipDic[index].transform);
            // Slot index 1 maps to redPoints[0]; moving the red dot to the last sibling keeps it
            // drawn above the item widget just attached.
            redPoints[index - 1].transform.SetAsLastSibling();
            RectTransform itemTranRect = item.GetComponent<RectTransform>();
            // Centred anchors with a zero position put the item in the middle of the slot
            // placeholder whatever its size.
            itemTranRect.anchorMin = new Vector2(0.5f, 0.5f);
            itemTranRect.anchorMax = new Vector2(0.5f, 0.5f);
            itemTranRect.anchoredPosition = Vector2.zero;
            // Hiding the placeholder image leaves only the item widget visible; the else branch
            // turns it back on.
            emptyEquipDic[index].enabled = false;

        }
        else//无装备显示空图片
        {
            if (equipDic.ContainsKey(index))
            {
                // Returning the widget to the pool and dropping the key keeps equipDic in step
                // with the filled slots, which SetGemMount and OnClickEquip rely on.
                UIManager.RecycleCommonUI(PoolManagerUtils.PoolKey.Prefab_NormalItem, equipDic[index].gameObject);
                equipDic.Remove(index);
            }
            emptyEquipDic[index].enabled = true;
        }
        // Both run for empty slots too: SetGemMount returns early when the slot has no widget, and
        // SetEnchantEff hides the effect when equipInfo is null.
        SetGemMount(index);
        SetEnchantEff(index, equipInfo);
    }
    /// <summary>
    /// 更换装备的部位
    /// </summary>
    /// <param name="index"></param>
    public void ChangeEquipByIndex(int index)
    {
        // Only the gem markers are refreshed here; the item widget and the enchant effect stay as
        // they are.
        SetGemMount(index);
    }
    /// <summary>
    /// 设置宝石镶嵌数据
    /// </summary>
    private void SetGemMount(int index)
    {
        // Slots without an item widget are skipped, so their gem markers keep whatever state they
        // last had.
        if (!equipDic.ContainsKey(index))
        {
            return;
        }
        //获取镶嵌宝石的容器
        Transform item = emptyEquipDic[index].transform.Find("Content");
        Transform bg = emptyEquipDic[index].transform.Find("Contentbg");
        Transform mount = emptyEquipDic[index].transform.Find("Content");
        List<string> boxGemList = Instance.Get<RoleEquipmentInfo>().GetBoxGemList(index);
        // The background and container show when the gem list has at least one entry, even if
        // every entry is empty.
        bg.gameObject.SetActive(boxGemList.Count != 0);
        mount.gameObject.SetActive(boxGemList.Count != 0);
        //判断宝石数据并设置容器颜色
        for (int i = 0; i < boxGemList.Count; ++i)
        {
            // Entry i of the gem list drives child i of the container, so the container needs at
            // least as many children as the list has entries; an empty entry is an unfilled socket
            // whose image is disabled.
            if (!string.IsNullOrEmpty(boxGemList[i]))
            {
                JewelItemInfo jewelInfo = UtilsProp.GetItemInfo(boxGemList[i]) as JewelItemInfo;
                Color color = Color.white;
                // The marker tint comes from the gem's colour string in HTML notation such as
                // #FF0000.
                ColorUtility.TryParseHtmlString(jewelInfo.strColorIcon, out color);
                item.gameObject.SetActive(true);
                item.GetChild(i).gameObject.SetActive(true);
                item.GetChild(i).GetComponent<Image>().color = color;
                item.GetChild(i).GetComponent<Image>().enabled = true;
            }
            else
            {
                item.GetChild(i).GetComponent<Image>().enabled = false;
            }
        }
    }
    /// <summary>
    /// 设置附魔特效
    /// </summary>
    /// <param name="index"></param>
    /// <param name="packinfo"></param>
    public void SetEnchantEff(int index, PackDataViewBaseItem packinfo)
    {
        // The effect is found by name under the slot, so the name given when it is created is what
        // lets later calls reuse it instead of making another.
        Transform child = emptyEquipDic[index].transform.Find("EnchantEff");
        string enchantEffId = Instance.Get<RoleEquipmentInfo>().GetEnchantingIdByIndex(index);
        // The effect shows only when the slot has both an enchant id and an item; if either is
        // missing, an existing effect is hidden and nothing is created.
        if (string.IsNullOrEmpty(enchantEffId) || packinfo == null)
        {
            if (child != null)
            {
                child.gameObject.SetActive(false);
            }
        }
        else
        {
            if (child == null)
            {
                // The mEnchantEff template is copied the first time a slot needs it, then renamed
                // so Find can locate it next time.
                child = Instantiate(mEnchantEff.gameObject).transform;
                child.name = "EnchantEff";
            }
            // Attaching and zeroing the position run on every show, so a reused effect is
            // re-centred in its slot.
            child.AttachTo(emptyEquipDic[index].transform);
            child.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            child.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// 装备按钮触发回调
    /// </summary>
    /// <param name="index">按钮索引</param>
    public void OnClickEquip(int index, int equipTab = -1)
    {
        // The default of -1 keeps the current tab; any other value is cast to EquipPanelTab.
        if (equipTab != -1)
        {
            curEquipTab = (EquipPanelTab)equipTab;
        }
        // If the panel is not on its equipment part, SwitchPart runs before the callback fires.
        if (!bInEquipPart)
        {
            SwitchPart();
        }
        if (equipBtnCallBack != null)
        {
            // Looks up equipDic[index] directly, so the slot must hold a widget; TriggerClick
            // passes null instead for an empty slot.
            equipBtnCallBack(equipDic[index], index);
        }
    }
    /// <summary>
    /// With clear true the callback replaces all earlier ones; with false it is added to the
    /// multicast delegate, and every registered handler runs on a click in the order added.
    /// </summary>
    public void RegistClickEvent(OnCallBack callBack, bool clear = true)
    {
        if (clear)
        {
            equipBtnCallBack = callBack;
        }
        else
        {
            equipBtnCallBack += callBack;
        }
    }
    /// <summary>
    /// Fires the registered click callback as if the slot were clicked, with null as the item for
    /// an empty slot; unlike OnClickEquip it neither changes tab nor switches part.
    /// </summary>
    public void TriggerClick(int index)
    {
        if (equipDic.ContainsKey(index))
        {
            equipBtnCallBack(equipDic[index], index);
        }
        else
        {
            equipBtnCallBack(null, index);
        }
    }
    /// <summary>
    /// 显示强化等级
    /// </summary>
    public void HideGemMount()
    {
        // Shows the strength-level label on every equipped slot widget; HideStrLv below does the
        // reverse.
        foreach (KeyValuePair<int, NormalItem> pair in equipDic)
        {
            pair.Value.lblStrLv.gameObject.SetActive(true);
        }
    }

    public void HideStrLv()
    {
        foreach (KeyValuePair<int, NormalItem> pair in equipDic)
        {
            pair.Value.lblStrLv.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills a RoleModel from the role's sex, model id and its Cloth and Weapon props, then renders
    /// it into mRoleImage through a render texture; with no role, nothing happens.
    /// </summary>
    void InitModelLoader(GameObject mModelParent, RawImage mRoleImage)
    {
        CRoleObject role = ObjectManager.mRole;
        if (role != null)
        {
            RoleModel mRoleModelData = new RoleModel();
            mRoleModelData.gender = role.sex;
            mRoleModelData.modelId = role.mstrModel;
            mRoleModelData.path = ResourceDefine.ObjectPath;
            role.mDataObject.QueryPropString("Cloth", ref mRoleModelData.clothModel);
            role.mDataObject.QueryPropString("Weapon", ref mRoleModelData.weapenModel);

            // The current uiModel is passed in and then replaced by the one handed to the
            // callback, so the enchant effects below can only attach after the model is ready.
            ModelUIFactory.CreateUIModel("RenderTextureModel_chatacterPanel", mRoleImage.gameObject, mModelParent, mRoleModelData, false, uiModel, (uInfo) =>
            {
                uiModel = uInfo;

                string ClothEnchantEffId = string.Empty;
                role.mDataObject.QueryPropString("SoulCloth", ref ClothEnchantEffId);

                string WeaponEnchantEffId = string.Empty;
                role.mDataObject.QueryPropString("SoulWeapon", ref WeaponEnchantEffId);

                // SoulCloth drives the two shoulder effects and SoulWeapon the weapon effect; an
                // empty id returns early and leaves that effect unchanged.
                ShowSingleEnchantEff(ClothEnchantEffId);
                ShowEquipEnchantEff(WeaponEnchantEffId);

                // The weapon and body model names are handed on so effects for those parts load
                // onto the UI model.
                Dictionary<RehandlePart, string> itemsDic = new Dictionary<RehandlePart, string>();
                itemsDic.Add(RehandlePart.Weapon, mRoleModelData.weapenModel);
                itemsDic.Add(RehandlePart.Body, mRoleModelData.clothModel);
                ModelLoader.LoadModelEffForUI(itemsDic, uiModel);
            }, ModelRenderType.RenderTexture, 0, mInitTrans: true);
        }
    }

    /// <summary>
    /// Rebuilds the cloth effects: every entry except key 2, the weapon, is destroyed and removed,
    /// then ShowSingleEnchantEff recreates them from the current SoulCloth prop.
    /// </summary>
    void EnchantClothEffCallBack(IGameSceneObject sceneObject)
    {
        string EnchantClothEffId = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropString("SoulCloth", ref EnchantClothEffId);

        // Keys are gathered first and removed after the loop because a Dictionary cannot be
        // changed while it is enumerated.
        List<int> enchantIds = new List<int>();
        //删除原有衣服上的附魔特特效
        foreach (KeyValuePair<int, GameObject> enchantEff in enchantEffDic)
        {
            if (enchantEff.Key != 2)
            {
                EffectControl.DestroyEffect(enchantEff.Value);
                enchantIds.Add(enchantEff.Key);
            }
        }
        for (int i = 0; i < enchantIds.Count; i++)
        {
            enchantEffDic.Remove(enchantIds[i]);
        }

        ShowSingleEnchantEff(EnchantClothEffId);
    }

    /// <summary>
    /// Does the same as the cloth version but only for key 2, then replays the weapon effect from
    /// the SoulWeapon prop.
    /// </summary>
    void EnchantWeaponEffCallBack(IGameSceneObject sceneObject)
    {
        string EnchantWeaponEffId = string.Empty;
        ObjectManager.mRole.mDataObject.QueryPropString("SoulWeapon", ref EnchantWeaponEffId);

        //删除原有武器上的附魔特特效
        if (enchantEffDic.ContainsKey(2))
        {
            EffectControl.DestroyEffect(enchantEffDic[2]);
            enchantEffDic.Remove(2);
        }
        ShowEquipEnchantEff(EnchantWeaponEffId);
    }

    /// <summary>
    /// 显示衣服附魔特效
    /// </summary>
    public void ShowSingleEnchantEff(string effId)
    {
        // With no loaded model or no id, existing effects stay as they are.
        if (uiModel == null || uiModel.oModel == null || string.IsNullOrEmpty(effId))
            return;

        // Both shoulder effects are hidden first; existing ones are switched back on below and
        // missing ones are played.
        CloseClothEnchantEff();

        bool needResetBillborad = false;

        if (enchantEffDic.ContainsKey(0))
        {
            enchantEffDic[0].SetActive(true);
        }
        else
        {
            needResetBillborad = true;
            // Key 0 is filled only when the play callback hands back the effect object, left
            // shoulder here and right shoulder (key 1) below.
            Instance.Get<EffectControl>().PlayAttachPointEffect(effId, uiModel.oModel.transform, AttachmentPoint.Slot.LeftShoulders, (o) =>
            {
                enchantEffDic[0] = o;
            });
        }

        if (enchantEffDic.ContainsKey(1))
        {
            enchantEffDic[1].SetActive(true);
        }
        else
        {
            needResetBillborad = true;
            Instance.Get<EffectControl>().PlayAttachPointEffect(effId, uiModel.oModel.transform, AttachmentPoint.Slot.RightShoulders, (o) =>
            {
                enchantEffDic[1] = o;
            });
        }

        // Newly played effects carry NcBillboard components that are pointed at the preview
        // model's camera; this runs only when at least one effect was created.
        if (needResetBillborad)
        {
            //显示左右肩膀处理
            NcBillboard[] m_bbds = uiModel.oModel.GetComponentsInChildren<NcBillboard>();
            for (int i = 0; i < m_bbds.Length; i++)
            {
                m_bbds[i].ResetCamera(uiModel.camera);
            }
        }

    }

    /// <summary>
    /// 显示武器附魔特效
    /// </summary>
    public void ShowEquipEnchantEff(string effId)
    {
        if (uiModel == null || uiModel.oModel == null || string.IsNullOrEmpty(effId))
            return;

        CloseEquipEnchantEff();

        bool needResetBillborad = false;

        if (enchantEffDic.ContainsKey(2))
        {
            enchantEffDic[2].SetActive(true);
        }
        else
        {
            needResetBillborad = true;
            // The weapon effect plays at the origin under the model's transform rather than at an
            // attach slot.
            Instance.Get<EffectControl>().PlayPosEffect(effId, Vector3.zero, -1, (o) =>
            {
                enchantEffDic[2] = o;
            }, uiModel.oModel.transform);
        }

        if (needResetBillborad)
        {
            NcBillboard[] m_bbds = uiModel.oModel.GetComponentsInChildren<NcBillboard>();
            for (int i = 0; i < m_bbds.Length; i++)
            {
                m_bbds[i].ResetCamera(uiModel.camera);
            }
        }
    }

    /// <summary>
    /// 关闭衣服附魔特效
    /// </summary>
    public void CloseClothEnchantEff()
    {
        // Key 2 is the weapon effect, so every other key counts as a cloth effect.
        foreach (KeyValuePair<int, GameObject> enchantEff in enchantEffDic)
        {
            if (enchantEff.Key != 2)
            {
                enchantEff.Value.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 关闭武器附魔特效
    /// </summary>
    public void CloseEquipEnchantEff()
    {
        if (enchantEffDic.ContainsKey(2))
        {
            enchantEffDic[2].gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Shows the new copper balance, refreshes both enchant cost displays, and passes the balance
    /// and the lock consume rate to the consume display when one exists.
    /// </summary>
    void OnCopperCallback( long value )
	{
		lblCoin.text = value.ToString();
		ShowEnchantCost();
		ShowUpEnchantCost();

	    if (gaoJiCopperInfo != null)
	    {
	        
            int rate = GetLockConsumeRate();
	        gaoJiCopperInfo.ShowConsumeNums( value, false, rate );
	    }
	}
	
	/// <summary>
	/// Shows the new silver balance and, when that display exists, passes it with the lock consume
	/// rate to the consume display.
	/// </summary>
	void OnSilverCallback( long value )
	{
		lblMoney.text = value.ToString();

        if (zhiZunYuanbaoInfo != null)
        {
            int rate = GetLockConsumeRate();
            zhiZunYuanbaoInfo.ShowConsumeNums(value, false, rate);
        }
	}

	void OnTradeSilverCallback(long value)
	{
		lblTradeSilver.text = value.ToString();
	}

    #region 包裹相关
    #region 数据初始化
    void InitBag()
    {
        // int.Parse throws if the BagUnlockCost config value is missing or not a whole number.
        mUnlockCost = int.Parse(GameConfigManager.GetConfigDataById("BagUnlockCost"));
        m_BagGrid = characterPart.FindChild<GridLayoutGroup>("BagPanelMid/Left/BG_Top/Canvas/BgPanel/ScrollView/Viewport/Content");
        m_scrollRect = characterPart.FindChild<LoopScrollRect>("BagPanelMid/Left/BG_Top/Canvas/BgPanel/ScrollView");
        m_clearUp = characterPart.FindChild<Button>("BagPanelMid/Left/BG_Bottom/ClearUpBtn");
        mlblClearUp = characterPart.FindChild<Text>("BagPanelMid/Left/BG_Bottom/ClearUpBtn/Text");
        _mlblCapactity = characterPart.FindChild<Text>("BagPanelMid/Left/BG_Bottom/Capactity");
        btnForge = characterPart.FindChild<Button>("BagPanelMid/Left/BG_Bottom/fastForge");

        mlblClearUp.text = TextManager.GetString("CharacterPanel_ClearUp");
        mCurrentPackageData = ObjectManager.mRole.GetPackageItemData();
        if (mCurrentPackageData != null)
        {
            // One cell per capacity slot; the label reads used over used plus free, so 30 items
            // with 10 free boxes gives "30 / 40", and locked cells are not counted.
            m_currentItems = new NormalItem[mCurrentPackageData.packageViewProp.mCapactity];
            _mlblCapactity.text = string.Format("{0} / {1}", mCurrentPackageData.mPackItems.Count,
                mCurrentPackageData.mPackItems.Count + mCurrentPackageData.packageViewProp.FreePackBoxCount);
        }
        // If the cooldown timer from an earlier sort is still running, the sort button opens
        // disabled.
        if (TimerManager.IsHaveTimer("ClearBtnUnClick"))
        {
            m_clearUp.interactable = false;
        }
        clearStr = TextManager.GetString("CharacterPanel_ClearUp");
    }

    void FreshBagData()
    {
        _mlblCapactity.text = string.Format("{0} / {1}", mCurrentPackageData.mPackItems.Count,
                mCurrentPackageData.mPackItems.Count + mCurrentPackageData.packageViewProp.FreePackBoxCount);
        // Lists are emptied and refilled on each call so no tab keeps stale items; every tab
        // GetPackItemTab returns must already be a key in packItemsDic, or the indexer throws.
        foreach (KeyValuePair<PackItemTab, List<PackDataViewBaseItem>> pair in packItemsDic)
        {
            pair.Value.Clear();
        }
        foreach (KeyValuePair<int, PackDataViewBaseItem> pair in mCurrentPackageData.mPackItems)
        {
            PackDataViewBaseItem item = mCurrentPackageData.GetPackItemByIndex(pair.Key);
            if (item != null)
            {
                PackItemTab tab = ObjectManager.mRole.GetPackItemTab(item);
                packItemsDic[tab].Add(item);
            }
        }
    }
    #endregion

    #region 切换标签页
    void SwitchBagTab(PackItemTab tab)
    {
        // Unknown tabs are ignored and the current tab is kept.
        if (packItemsDic.ContainsKey(tab))
        {
            m_currentTab = tab;
            // The scroll view gets the item count, a fill callback, a recycle callback that
            // returns widgets to the NormalItem pool, and a create callback that takes one from
            // it.
            LoopScrollManager.Start(m_scrollRect, packItemsDic[tab].Count,
                                       FreshTabItemsCallBack,
                                       (item, index) => UIManager.RecycleCommonUI(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject),
                                       () => UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem).gameObject);
        }
    }

    void SwithBagAllTab()
    {
        m_currentTab = PackItemTab.All;
        // The All tab lists every capacity cell, locked ones included.
        LoopScrollManager.Start(m_scrollRect, mCurrentPackageData.packageViewProp.mCapactity,
                                              FreshAllItemsCallBack,
                                              (item, index) => UIManager.RecycleCommonUI(PoolManagerUtils.PoolKey.Prefab_NormalItem, item.gameObject),
                                              () => UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem).gameObject);
    }

    void FreshAllItemsCallBack(GameObject item, int index, bool bRefresh)
    {
        NormalItem normal = item.GetComponent<NormalItem>();
        if (normal == null)
        {
            return;
        }
        // Stored so SetBattleCompare can reach every cell that has been filled.
        m_currentItems[index] = normal;
        // Open cells come first, then locked ones: with 30 items, 10 free boxes and capacity 50,
        // indices 0 to 39 are open and 40 to 49 are locked.
        if (index < mCurrentPackageData.mPackItems.Count + mCurrentPackageData.packageViewProp.FreePackBoxCount)
        {
            // Pack positions start at 1, so cell 0 shows position 1.
            PackDataViewBaseItem pInfo = mCurrentPackageData.GetPackItemByIndex(index + 1);
            if (pInfo != null)
            {
                item.transform.name = string.Format("{0}_{1}", pInfo.itemInfo.strID, index);
                normal.Open(new NormalItem.NormalItemParam
                {
                    itemInfo = pInfo.itemInfo,
                    num = pInfo.StackNumber,
                    battleAbility = pInfo.battleAbility,
                    bTrade = pInfo.bTrade,
                    btnAction = () => Instance.Get<ShowTip>().ShowItemTip(pInfo.itemInfo, ShowTip.OpenType.Package, pInfo.index, false, true),
                });
            }
            else
            {
                item.transform.name = string.Format("EmptyItem_{0}", index);
                // Opening with no parameters shows a blank cell.
                normal.Open();
            }
        }
        else if(index < mCurrentPackageData.packageViewProp.mCapactity)//未开放的格子
        {
            item.transform.name = string.Format("LockedItem_{0}", index);
            normal.Open(new NormalItem.NormalItemParam
            {
                btnAction = () => UnLockBag(index),
            });
            // Locked cells show the lock icon and, when clicked, offer to unlock up to that cell.
            normal.imglock.gameObject.SetActive(true);
        }
    }

    void FreshTabItemsCallBack(GameObject item, int index, bool bRefresh)
    {
        if (item == null)
            return;
        List<PackDataViewBaseItem> items = null;
        if (!packItemsDic.TryGetValue(m_currentTab, out items))
            return;
        if (items == null)
            return;
        // Indices past the tab's list are ignored and leave the widget untouched.
        if (index >= items.Count)
            return;
        PackDataViewBaseItem pInfo = items[index];
        if (pInfo != null)
        {
            NormalItem normal = item.GetComponent<NormalItem>();
            item.transform.name = string.Format("{0}_{1}", pInfo.itemInfo.strID, index);
            normal.Open(new NormalItem.NormalItemParam
            {
                itemInfo = pInfo.itemInfo,
                num = pInfo.StackNumber,
                battleAbility = pInfo.battleAbility,
                bTrade = pInfo.bTrade,
                btnAction = () => Instance.Get<ShowTip>().ShowItemTip(pInfo.itemInfo, ShowTip.OpenType.Package, pInfo.index, false, true),
            });
        }
    }
    #endregion


    #region 数据回调
    public void OnPackDataUpdataCallBack(UpdataType updataType, string obj_index, string name)
    {
        // While a sort is pending, pack updates are dropped; OnClearBagCallback refreshes once
        // when it ends.
        if (bInClearBag)
        {
            return;
        }
        switch (updataType)
        {
            case UpdataType.ADD:
            case UpdataType.REMOVE:
            case UpdataType.PROPERTY:
            case UpdataType.CHANAGE:
                FreshBagData();
                UpdatePackTagView();
                break;
        }
    }

    /// <summary>
    /// 刷新现在页面
    /// </summary>
    void UpdatePackTagView()
    {
        LoopScrollManager.RefreshData(m_scrollRect);
    }

    /// <summary>
    /// 请求整理包裹
    /// </summary>
    void OnClearBag()
    {
        // The button is disabled before the request so it cannot be sent again until ClearBagTimer
        // reaches zero.
        m_clearUp.interactable = false;
        bInClearBag = true;
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_CONTAINER, (int)ContainerCommand.CLEAR, (int)ContainerProp.Bag);
        var waitTime = int.Parse(GameConfigManager.GetConfigDataById("BagClearCD"));
        // The cooldown length comes from the BagClearCD config value, parsed as a whole number.
        ObjectManager.mRole.StartClearBagTimer(new TimerManager.TimerManagerCountHandler(ClearBagTimer), waitTime);
    }

    /// <summary>
    /// At count 0 the cooldown ends: the timer that InitBag checks for is destroyed, the button
    /// re-enabled and the label restored; otherwise the label shows the remaining count, such as
    /// the label text followed by "(5)".
    /// </summary>
    void ClearBagTimer(int count, params object[] args)
    {
        if(count == 0)
        {
            TimerManager.Destroy("ClearBtnUnClick");
            if(m_clearUp != null)
            {
                m_clearUp.interactable = true;
            }
            if (mlblClearUp != null)
            {
                mlblClearUp.text = clearStr;
            }
        }
        else if(mlblClearUp != null)
        {
            mlblClearUp.text = clearStr + "(" + count.ToString() + ")";
        }
    }
    /// <summary>
    /// 整理包裹回调
    /// </summary>
    public void OnClearBagCallback()
    {
        bInClearBag = false;
        // The flag is cleared before forcing a CHANAGE refresh, because updates that arrived
        // during the sort were dropped.
        OnPackDataUpdataCallBack(UpdataType.CHANAGE, string.Empty, string.Empty);

    }

    void UnLockBag(int index)
    {
        // Unlocks every locked cell from the first locked one up to the clicked one: with capacity
        // 50 and 10 locked, the first locked index is 40, so clicking index 42 gives 42 - 40 + 1 =
        // 3 cells costing 3 × mUnlockCost.
        int toUnLockGrid = index - (mCurrentPackageData.packageViewProp.mCapactity - mCurrentPackageData.packageViewProp.mLockedGrid) + 1;
        SystemPrompt.ShowMsgBox(string.Empty, string.Format(TextManager.GetString("SystemPrompt_UnlockBag"), mUnlockCost * toUnLockGrid, toUnLockGrid),
                PromptType.Style.CANCEL_OK, (data) =>
            {
                // The request is sent only when the role has enough gold, and it names the clicked
                // cell as position index + 1.
                if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold,mUnlockCost * toUnLockGrid))
                {
                    GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TOOL_BOX, (int)BoxCommand.UNLOCK, index + 1,
                            (int)ContainerProp.Bag);
                }
            }, index, CancelUnLockGrid, 1);
    }

    void CancelUnLockGrid(PromptType data = null)
    {
        // Closes the prompt panel if one is open.
        if (UIManager.HasPanel<SystemPrompt>())
            UIManager.GetPanelScript<SystemPrompt>().HideSelf();
    }

    /// <summary>
    /// Calls SetBattleCompare on every bag cell recorded by FreshAllItemsCallBack, skipping cells
    /// never filled.
    /// </summary>
    public void SetBattleCompare(int index)
    {
        for (int i = 0; i < m_currentItems.Length; ++i)
        {
            if (m_currentItems[i] != null)
                m_currentItems[i].SetBattleCompare();
        }
    }
    #endregion

    #endregion

}
