/*
 * Builds the equipment tooltip: OnOpen reads showParams as [item, OPENTYPE, compare flag, optional
 * sex] and fills the panel's tip root through a TipPanelObject component. That component finds its
 * widgets by child path and writes name, job, level limit, price and base properties. When it has
 * pack data, it also shows strengthen level, extra and refine properties, gem sockets and enchant.
 * For pack, auction and mount-bag items the panel can first clone the root into a second
 * TipPanelObject showing the item worn in the same slot. Both tips hold pooled NormalItem icons
 * that OnClose returns, and Update hides the panel after a touch over UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class EquipTipPanel : PanelLogic
{
    /// <summary>
    /// Cast from showParams[1] in OnOpen. NONE has no case in OnOpen's switch, so no main tip is
    /// built for it.
    /// </summary>
    public enum OPENTYPE
    {
        PACKPANEL = 1,
        CHARACTERPANEL = 2,
        MOUNT = 3,
        MOUNTBAG = 4,
        CHAT = 5,
        NORMALTIP = 6,
        AUCTION = 7,
        NONE = 8,
    }

    /// <summary>
    /// One instance is added as a component per tip: one for the main tip and one for the
    /// comparison tip when there is one. Each binds to its own root transform and owns the pooled
    /// icons it creates, which Destory must hand back.
    /// </summary>
    class TipPanelObject : UIBase
    {
        /// <summary>
        /// Main item icon taken from the Prefab_NormalItem pool in ShowItemInfo and returned in
        /// Destory.
        /// </summary>
        private NormalItem normalItem = null;
        /// <summary>
        /// Gem and enchant icons created in ShowPanel, SetEnchant and SetEnchantThird, recycled
        /// into the same pool by Destory.
        /// </summary>
        private List<NormalItem> normalItemList = new List<NormalItem>();
        /// <summary>
        /// Stays null when Init is called with a bare ItemInfo. ShowItemInfo tests it to choose
        /// between the simple and the full layout.
        /// </summary>
        private PackDataViewBaseItem packInfo;
        private EquipItemInfo equipInfo;
        /// <summary>
        /// -1 means no sex was given; Init(Transform, ItemInfo, bool) then replaces it with the
        /// role's sex.
        /// </summary>
        private int mSex = -1;
        #region draw

        public Transform _mRoot;
        public RectTransform mBG;
        Transform _itemIconPoint;                 //物品图标挂接点

        Text _mlblName;                        //物品名称
        Text _mlblJob;
        Text _mlblLv;                          //物品等级限制
        Text _mlblStrLv;                       //强化
        Text _mlblFighting;                    //战力
        Text _mlblBaseProp;                            //物品属性

        Text _mlblPrice;                       //物品售价

        /// <summary>
        /// Row template cloned once per extra property under its own parent. The template itself is
        /// not activated or edited here.
        /// </summary>
        GameObject _mlblExtraProp = null;         //装备附加属性模板
        GameObject mExtraProp = null;

        GameObject mMountBg = null;
        GameObject mEnchantBg = null;
        Image imgEnchant = null;
        Text lblEnchant = null;
        Text lblEnchantProp = null;
        /// <summary>
        /// Spacer whose preferredHeight AdjustTipsObj grows so two tips end at the same height.
        /// </summary>
        public UnityEngine.UI.LayoutElement mEmptyElement = null;
        #endregion

        /// <summary>
        /// Stores pack data and sex before delegating, so ShowItemInfo later sees a non-null
        /// packInfo and takes the full ShowPanel path. Resets the icon list for this tip.
        /// </summary>
        public void Init(Transform mRoot, PackDataViewBaseItem info, bool isOnBody = false, int sex = -1)
        {
            mSex = sex;
            packInfo = info;
            normalItemList = new List<NormalItem>();
            Init(mRoot, info.itemInfo, isOnBody);
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException when info is a non-null ItemInfo that is
        /// not an EquipItemInfo. InitPanel must run before ShowItemInfo because the latter writes
        /// to every widget field it looks up.
        /// </summary>
        public void Init(Transform mRoot, ItemInfo info, bool isOnBody = false)
        {
            // Also covers the pack overload when it was called with its default sex of -1.
            if (mSex == -1)
            {
                mSex = ObjectManager.mRole.sex;
            }

            _mRoot = mRoot;
            equipInfo = (EquipItemInfo)info;

            InitPanel();
            ShowItemInfo(isOnBody);
        }
        /// <summary>
        /// Every path is relative to _mRoot, so a cloned comparison root resolves to its own copies
        /// of the widgets, not the main tip's.
        /// </summary>
        private void InitPanel()
        {
            mBG = _mRoot.gameObject.FindChild<RectTransform>("MaskBG");
            _mlblName = _mRoot.gameObject.FindChild<Text>("MaskBG/Top/Title");
            _mlblStrLv = _mRoot.gameObject.FindChild<Text>("MaskBG/Top/StrLv");
            _mlblJob = _mRoot.gameObject.FindChild<Text>("MaskBG/Mid/lblJob");
            _itemIconPoint = _mRoot.FindChild("MaskBG/Mid/ItemPoint");
            _mlblLv = _mRoot.gameObject.FindChild<Text>("MaskBG/Mid/lblLv");
            _mlblFighting = _mRoot.gameObject.FindChild<Text>("MaskBG/Mid/lblFighting");
            _mlblBaseProp = _mRoot.gameObject.FindChild<Text>("MaskBG/Bottom/Base/lblProp");
            _mlblExtraProp = _mRoot.gameObject.FindChild("MaskBG/Bottom/Other/Prop").gameObject;
            mExtraProp = _mRoot.gameObject.FindChild("MaskBG/Bottom/Other").gameObject;
            _mlblPrice = _mRoot.gameObject.FindChild<Text>("MaskBG/Bottom/Sell/Text");
            mEmptyElement = _mRoot.gameObject.FindChild<LayoutElement>("MaskBG/Bottom/Empty");
            mMountBg = _mRoot.gameObject.FindChild("MaskBG/Bottom/GemMount");
            mEnchantBg = _mRoot.gameObject.FindChild("MaskBG/Bottom/Enchant");

            imgEnchant = _mRoot.gameObject.FindChild<Image>("MaskBG/Bottom/Enchant/Prop/Bg");
            lblEnchant = _mRoot.gameObject.FindChild<Text>("MaskBG/Bottom/Enchant/Prop/Name");
            lblEnchantProp = _mRoot.gameObject.FindChild<Text>("MaskBG/Bottom/Enchant/Prop/Prop");
        }
        /// <summary>
        /// Fills the fields common to both layouts, then either writes extra properties straight
        /// from the item config (no pack data) or hands over to ShowPanel.
        /// </summary>
        private void ShowItemInfo(bool isOnBody = false)
        {
            normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            var param = new NormalItem.NormalItemParam
            {
                sex = mSex,
                itemInfo = equipInfo,
            };
            this.normalItem.Open(param);
            this.normalItem.transform.AttachTo(_itemIconPoint);
            this.normalItem.gameObject.SetActive(true);
            _mlblName.text = ObjectManager.mRole.GetColorName(equipInfo);
            _mlblPrice.text = equipInfo.iSellPrice.ToString();
            // Class limits 1 to 3 map to the three career strings. Any other value leaves the job
            // label as it is in the prefab.
            switch (equipInfo.iClasslimit)
            {
                case 1:
                    _mlblJob.text = string.Format(TextManager.GetString("EquipTipPanel_Job"), TextManager.GetString("CreateRole_Career_01"));
                    break;
                case 2:
                    _mlblJob.text = string.Format(TextManager.GetString("EquipTipPanel_Job"), TextManager.GetString("CreateRole_Career_02"));
                    break;
                case 3:
                    _mlblJob.text = string.Format(TextManager.GetString("EquipTipPanel_Job"), TextManager.GetString("CreateRole_Career_03"));
                    break;
                default:
                    break;
            }
            // Hidden in both layouts; ShowPanel only sets its text.
            _mlblFighting.gameObject.SetActive(false);
            UIHelp.ShowLimitLevel(_mlblLv, equipInfo.iLimitLevel, false, "EquipTipPanel_Lv");
            // Only the first base property line is shown. With two base properties, the second is
            // dropped here and in ShowPanel.
            List<string> baseProp = GetBasePropByItemInfo();
            if (baseProp.Count > 0)
            {
                _mlblBaseProp.text = baseProp[0];
            }
            // Strengthen, gem and enchant sections start hidden; only ShowPanel turns the gem and
            // enchant sections back on.
            _mlblStrLv.gameObject.SetActive(false);
            mMountBg.SetActive(false);
            mEnchantBg.SetActive(false);

            if (this.packInfo == null)
            {
                List<object> propList = UtilsProp.GetEquipExtraProp(this.equipInfo);
                // With no extra properties, one row with a generic description string is shown
                // instead of an empty section.
                if (propList.Count <= 0)
                {
                    mExtraProp.SetActive(true);
                    GameObject go = GameObject.Instantiate(_mlblExtraProp.gameObject);
                    go.transform.AttachTo(_mlblExtraProp.transform.parent.transform);
                    go.SetActive(true);

                    Text lblExProp = go.transform.FindChild("lblProp").gameObject.GetComponent<Text>();
                    if (lblExProp != null)
                    {
                        lblExProp.text = TextManager.GetUIString("ShopPanel_AddPropDesc");
                    }
                }
                else
                {
                    // One cloned row per property, each showing the localized property name
                    // followed by its value.
                    mExtraProp.SetActive(true);
                    for (int i = 0; i < propList.Count; i++)
                    {
                        BasePackInfo data = propList[i] as BasePackInfo;
                        GameObject go = GameObject.Instantiate(_mlblExtraProp.gameObject);
                        go.transform.AttachTo(_mlblExtraProp.transform.parent.transform);
                        go.SetActive(true);

                        Text lblExProp = go.transform.FindChild("lblProp").gameObject.GetComponent<Text>();
                        if (lblExProp != null)
                        {
                            lblExProp.text = string.Format("{0} {1}", TextManager.GetString(data.ValueName), data.ValueNum);
                        }
                    }
                }
            }
            else
            {
                ShowPanel(isOnBody);
            }
        }

        /// <summary>
        /// Full layout for items that came with pack data. It adds strengthen level, fighting text,
        /// refine bonuses, gem sockets and enchant.
        /// </summary>
        void ShowPanel(bool isOnBody = false)
        {
            // Slot position of the equipment type. This same index keys the worn slot's strengthen
            // level, refine record, gems and enchant.
            int index = UtilsProp.GetEquipPosition(equipInfo.strEquipType);
            int strLv = 0;
            // A worn item takes its strengthen level from the slot, not the item. A pack equipment
            // item carries its own strLevel, and any other pack type stays at 0.
            if (isOnBody)
            {
                strLv = Model.Instance.Get<RoleEquipmentInfo>().GetEquipBoxLvByIndex(index);
            }
            else if (this.packInfo is PackDataViewEquipmentItem)
            {
                strLv = ((PackDataViewEquipmentItem)this.packInfo).strLevel;
            }
            // The strengthen label appears only for a nonzero level.
            if (strLv != 0)
            {
                _mlblStrLv.text = string.Format(TextManager.GetString("Equip_Str"), strLv);
                _mlblStrLv.gameObject.SetActive(true);
            }
            _mlblFighting.text = string.Format(TextManager.GetString("EquipTipPanel_Fighting"), this.packInfo.battleAbility);

            //显示基础属性
            List<string> baseProp = GetBasePropField(strLv);
            // These lines come from GetBasePropField, which appends the green strengthen increment
            // when strLv is above 0.
            if (baseProp.Count > 0)
            {
                _mlblBaseProp.text = baseProp[0];
            }

            //显示精炼属性
            RefineApplyRecordData recordData = ObjectManager.mRole.refineApplyRecordData;



            // Refine values below are matched to extra property rows by their position i.
            List<object> propList = UtilsProp.GetEquipExtraProp(this.equipInfo);
            if (propList.Count <= 0)
            {
                mExtraProp.SetActive(false);
            }
            else
            {
                mExtraProp.SetActive(true);
                for (int i = 0; i < propList.Count; i++)
                {
                    BasePackInfo data = propList[i] as BasePackInfo;
                    GameObject go = GameObject.Instantiate(_mlblExtraProp.gameObject);
                    go.transform.AttachTo(_mlblExtraProp.transform.parent.transform);
                    go.SetActive(true);

                    Text lblExProp = go.transform.FindChild("lblProp").gameObject.GetComponent<Text>();
                    if (lblExProp != null)
                    {
                        lblExProp.text = string.Format("{0} {1}", TextManager.GetString(data.ValueName), data.ValueNum);
                    }
                    // Worn items read refine from the role's record keyed by slot index, and only
                    // the first four rows (i 0 to 3) can show one. At i = 4 the refine label is
                    // left untouched. A value of 0 or less hides the label.
                    if (isOnBody && recordData.HasKey(index) && i < 4)
                    {
                        int ret = recordData.GetValue(index).GetRefine(i);
                        Text lblRefineProp = go.transform.FindChild("lblRefineProp").gameObject.GetComponent<Text>();
                        if (lblRefineProp != null)
                        {
                            if (ret > 0)
                            {
                                lblRefineProp.text = string.Format("<color=green> (+ {0}) </color>", ret);
                                lblRefineProp.gameObject.SetActive(true);
                            }
                            else
                            {
                                lblRefineProp.gameObject.SetActive(false);
                            }
                        }
                    }
                    else if (!isOnBody && this.packInfo is PackDataViewEquipmentItem && ((PackDataViewEquipmentItem)this.packInfo).refineData.Count > index && ((PackDataViewEquipmentItem)this.packInfo).refineData.Count > i)
                    {
                        // For pack items refineData is indexed by row i. The condition requires
                        // its count to exceed both the slot index and i.
                        var ret = ((PackDataViewEquipmentItem)this.packInfo).refineData[i];
                        Text lblRefineProp = go.transform.FindChild("lblRefineProp").gameObject.GetComponent<Text>();
                        if (lblRefineProp != null)
                        {
                            if (ret > 0)
                            {
                                lblRefineProp.text = string.Format("<color=green> (+ {0}) </color>", ret);
                                lblRefineProp.gameObject.SetActive(true);
                            }
                            else
                            {
                                lblRefineProp.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }


            // The gem section is always shown in the full layout, even when no socket rows are
            // filled.
            mMountBg.SetActive(true);
            // Starts from the worn slot's gems, or four empty placeholders. Pack equipment items
            // that carry mountInfos replace that list.
            List<ItemInfo> gemInfos = GetGeminfoField(isOnBody);
            if (this.packInfo is PackDataViewEquipmentItem && ((PackDataViewEquipmentItem)this.packInfo).mountInfos != null)
            {
                gemInfos = ((PackDataViewEquipmentItem)this.packInfo).mountInfos;
            }

            // Row i binds to widgets GemItem{i}; a null list from GetGeminfoField skips the loop.
            for (int i = 0; gemInfos != null && i < gemInfos.Count; i++)
            {
                Image imgMount = _mRoot.gameObject.FindChild<Image>(string.Format("MaskBG/Bottom/GemMount/GemItem{0}/Bg", i));
                Text lblMountName = _mRoot.gameObject.FindChild<Text>(string.Format("MaskBG/Bottom/GemMount/GemItem{0}/Name", i));//宝石名称
                Text lblMountProp = _mRoot.gameObject.FindChild<Text>(string.Format("MaskBG/Bottom/GemMount/GemItem{0}/Prop", i));//宝石属性
                // Placeholder ItemInfos have an empty strID and fall into the "no gem" branch.
                if (gemInfos[i] != null && !string.IsNullOrEmpty(gemInfos[i].strID))
                {
                    string GemName = string.Empty;
                    string GemProp = string.Empty;
                    // Only the jewel's first base property is shown, as its localized name and
                    // "+value".
                    var jewelProp = UtilsProp.GetJewelBaseProperty(gemInfos[i].strID);
                    if (jewelProp != null && jewelProp.Count > 0)
                    {
                        var data = jewelProp[0] as BasePackInfo;
                        GemName = TextManager.GetUIString(data.ValueName);
                        GemProp = UtilTools.StringBuilder("+", data.ValueNum.ToString());
                    }
                    // The socket background is disabled and the gem icon is attached in its place.
                    // The else branch re-enables it for empty sockets.
                    imgMount.enabled = false;

                    NormalItem itemBg = UIManager.CreateNormalItem(gemInfos[i]);
                    itemBg.transform.AttachTo(imgMount.transform);
                    normalItemList.Add(itemBg);
                    if (lblMountName != null)
                    {
                        BindText(lblMountName, GemName);
                    }

                    if (lblMountProp != null)
                    {
                        BindText(lblMountProp, GemProp);
                    }
                }
                else
                {
                    imgMount.enabled = true;
                    if (lblMountName != null)
                    {
                        BindText(lblMountName, TextManager.GetString("EquipTipPanel_NoGem"));
                    }

                    if (lblMountProp != null)
                    {
                        BindText(lblMountProp, string.Empty);
                    }
                }
            }

            // An enchantId carried by the pack item takes precedence and is resolved by
            // SetEnchantThird. Otherwise SetEnchant reads the enchant from the worn slot.
            if (this.packInfo is PackDataViewEquipmentItem && !string.IsNullOrEmpty(((PackDataViewEquipmentItem)this.packInfo).enchantId))
            {
                this.SetEnchantThird(((PackDataViewEquipmentItem)this.packInfo).enchantId);
            }
            else
            {
                SetEnchant(isOnBody);
            }
        }

        /// <summary>
        /// Builds one "name value" line per base property of the item's strID at its color level.
        /// The result is empty when the config returns null or nothing.
        /// </summary>
        List<string> GetBasePropByItemInfo()
        {
            List<string> infoStrings = new List<string>();
            List<object> propList = UtilsProp.GetEquipBaseProperty(equipInfo.strID, equipInfo.iColorLevel);
            if (propList != null && propList.Count > 0)
            {
                int len = propList.Count;
                for (int i = 0; i < len; i++)
                {
                    BasePackInfo info = propList[i] as BasePackInfo;
                    string propName = TextManager.GetString(info.ValueName);
                    string strValue = UtilTools.StringBuilder(" ", info.ValueNum);
                    infoStrings.Add(string.Format("{0}{1}", propName, strValue));
                }

            }
            return infoStrings;
        }

        /// <summary>
        /// Same as GetBasePropByItemInfo but reads packInfo.itemInfo and adds the strengthen bonus.
        /// With strLv 3, line i gets the ValueNum of increment entry i in green parentheses.
        /// BreakDefendRate, and any i past the end of the increment list, get no bonus.
        /// </summary>
        List<string> GetBasePropField(int strLv)
        {
            List<string> infoStrings = new List<string>();
            List<object> propList = UtilsProp.GetEquipBaseProperty(packInfo.itemInfo.strID, packInfo.itemInfo.iColorLevel);
            if (propList != null && propList.Count > 0)
            {
                int len = propList.Count;
                for (int i = 0; i < len; i++)
                {
                    BasePackInfo info = propList[i] as BasePackInfo;
                    string propName = TextManager.GetString(info.ValueName);
                    string strValue = UtilTools.StringBuilder(" ", info.ValueNum);
                    string strLvValue = string.Empty;
                    if (info.ValueName != "BreakDefendRate" && strLv > 0)
                    {
                        List<object> strEquipProps = UtilsProp.GetEquipStrengthenIncrementByLv(packInfo, strLv);
                        if (strEquipProps != null && i < strEquipProps.Count)
                        {
                            BasePackInfo strProp = strEquipProps[i] as BasePackInfo;
                            strLvValue = string.Format("<color=green>({0})</color>", strProp.ValueNum);
                        }
                    }
                    string strText = string.Format("{0}{1}{2}", propName, strValue, strLvValue);
                    infoStrings.Add(strText);
                }
            }
            return infoStrings;
        }

        /// <summary>
        /// Returns null when the slot index is 0. It returns four empty ItemInfos when the item is
        /// not worn or the slot has no gems. Otherwise it returns one entry per gem string, with an
        /// empty ItemInfo for empty strings.
        /// </summary>
        List<ItemInfo> GetGeminfoField(bool isOnBody = true)
        {
            int index = UtilsProp.GetEquipPosition(equipInfo.strEquipType);
            if (index == 0)
            {
                LogSystem.Log("EquipmenttipsPanel::InsertGeminfoField equip pos is 0 or 11");
                return null;
            }
            // Fetched for the slot even when isOnBody is false; it is then only used to set
            // hasGem.
            List<string> gemStrs = Model.Instance.Get<RoleEquipmentInfo>().GetBoxGemList(index);
            bool hasGem = false;
            for (int i = 0; i < gemStrs.Count; i++)
            {
                if (!string.IsNullOrEmpty(gemStrs[i]))
                {
                    hasGem = true;
                    break;
                }
            }
            List<ItemInfo> infoList = new List<ItemInfo>();

            // Four placeholders make ShowPanel draw four "no gem" rows.
            if (!hasGem || !isOnBody)
            {
                for (int i = 1; i <= 4; i++)
                {
                    ItemInfo nullInfo = new ItemInfo();
                    infoList.Add(nullInfo);
                }
                return infoList;
            }

            for (int i = 0; i < gemStrs.Count; i++)
            {
                string gemId = gemStrs[i];
                if (string.IsNullOrEmpty(gemId))
                {
                    ItemInfo nullInfo = new ItemInfo();
                    infoList.Add(nullInfo);
                }
                else
                {
                    ItemInfo info = UtilsProp.GetItemInfo(gemId);
                    if (info == null)
                    {
                        LogSystem.Log("EquipmentTipsPanel:: can not fetch ", gemId, " config");
                        // Skips the entry without a placeholder, so later gems move up to lower
                        // GemItem rows.
                        continue;
                    }
                    infoList.Add(info);
                }


            }
            return infoList;
        }

        /// <summary>
        /// The enchant branch is reached only when the worn slot holds an enchant with an id, even
        /// for pack items. Worn items use that enchant's base property. Pack equipment items use
        /// the EnchantBasePackData template from enchantBasePack when it is nonzero. Only the first
        /// property is shown, as "+value%".
        /// </summary>
        private void SetEnchant(bool isOnBody)
        {
            this.mEnchantBg.SetActive(true);
            var index = UtilsProp.GetEquipPosition(equipInfo.strEquipType);
            EnchantingInfo ench = Model.Instance.Get<RoleEquipmentInfo>().GetEnchantInfo(index);
            if (ench != null && !string.IsNullOrEmpty(ench.strID))
            {
                List<object> prop = null;
                if (isOnBody)
                {
                    prop = UtilsProp.GetEnchantBaseProperty(ench);
                }
                else if (this.packInfo is PackDataViewEquipmentItem && ((PackDataViewEquipmentItem)this.packInfo).enchantBasePack != 0)
                {
                    var enchantPack = TemplateManager.GetTemplateData<EnchantBasePackData>().GetTemplate(((PackDataViewEquipmentItem)(this.packInfo)).enchantBasePack);
                    prop = UtilsProp.GetPropList(enchantPack);
                }
                if (prop != null && prop.Count > 0)
                {
                    BasePackInfo data = prop[0] as BasePackInfo;
                    this.lblEnchant.text = TextManager.GetUIString(data.ValueName);
                    this.lblEnchantProp.text = UtilTools.StringBuilder("+", data.ValueNum, "%");
                    this.imgEnchant.enabled = false;
                    NormalItem itemBg = UIManager.CreateNormalItem(ench, 1);
                    itemBg.transform.AttachTo(this.imgEnchant.transform);
                    normalItemList.Add(itemBg);
                    // Returning here skips the "no enchant" fallback below.
                    return;
                }

            }

            // Fallback when there is no enchant or no property to show: the background stays
            // visible and the value is cleared.
            this.imgEnchant.enabled = true;
            this.lblEnchant.text = TextManager.GetUIString("EquipTipPanel_NoEnchant");
            this.lblEnchantProp.text = string.Empty;

        }

        /// <summary>
        /// Shows the enchant named by enchantId instead of the worn slot's. The cast throws when
        /// GetItemInfo returns a non-null ItemInfo that is not an EnchantingInfo. A null result
        /// falls through to the "no enchant" text.
        /// </summary>
        private void SetEnchantThird(string enchantId)
        {
            this.mEnchantBg.SetActive(true);
            EnchantingInfo ench = (EnchantingInfo)UtilsProp.GetItemInfo(enchantId);
            if (ench != null && !string.IsNullOrEmpty(ench.strID))
            {
                List<object> prop = null;
                prop = UtilsProp.GetEnchantBaseProperty(ench);

                if (prop != null && prop.Count > 0)
                {
                    BasePackInfo data = prop[0] as BasePackInfo;
                    this.lblEnchant.text = TextManager.GetUIString(data.ValueName);
                    this.lblEnchantProp.text = UtilTools.StringBuilder("+", data.ValueNum, "%");
                    this.imgEnchant.enabled = false;
                    NormalItem itemBg = UIManager.CreateNormalItem(ench, 1);
                    itemBg.transform.AttachTo(this.imgEnchant.transform);
                    normalItemList.Add(itemBg);
                    return;
                }

            }

            this.imgEnchant.enabled = true;
            this.lblEnchant.text = TextManager.GetUIString("EquipTipPanel_NoEnchant");
            this.lblEnchantProp.text = string.Empty;

        }

        /// <summary>
        /// Returns the main icon and every gem or enchant icon to the Prefab_NormalItem pool.
        /// normalItem is set only in ShowItemInfo, so this must follow Init. The list is not
        /// cleared afterwards.
        /// </summary>
        public void Destory()
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItem.gameObject);
            for (int i = 0; i < normalItemList.Count; i++)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItemList[i].gameObject);
            }
        }

    }
    /// <summary>
    /// Added as a component on each OnOpen that reaches the switch.
    /// </summary>
    private TipPanelObject mainTip;
    private TipPanelObject comparisonTip;
    /// <summary>
    /// Tip root found in OnInit. The main tip fills it in place, and EquipmentComparison clones it
    /// for the second tip.
    /// </summary>
    GameObject _mTipObj = null;
    /// <summary>
    /// Set by CheckOpenType: true only for AUCTION.
    /// </summary>
    private bool bBtnClose = false;
    /// <summary>
    /// Set when the hide coroutine starts, so later frames of the same touch do not start another
    /// one.
    /// </summary>
    private bool willHide = false;
    /// <summary>
    /// Taken from showParams[3] when exactly four parameters are passed, else from the role.
    /// </summary>
    private int mSex = -1;
    public EquipTipPanel() : base("EquipTipPanel") { }
    protected override void OnInit()
    {
        base.OnInit();
        _mTipObj = gameObject.FindChild("AllPanel/TipObject");
    }

    /// <summary>
    /// Moves mainTip's background left by its own width, hides its mask and sell row, and hides the
    /// comparison tip if there is one.
    /// </summary>
    public void SetLeftHideBG()
    {
        mainTip.gameObject.FindChild("Mask").SetActive(false);
        var mask = mainTip._mRoot.gameObject.FindChild<RectTransform>("MaskBG");
        Vector2 pos = new Vector2();
        // Shifts the background left by its own width, e.g. width 360 gives x = -360, while y is
        // kept.
        pos.x = -mask.sizeDelta.x;
        pos.y = mask.anchoredPosition.y;
        mask.anchoredPosition = pos;
        mainTip._mRoot.gameObject.FindChild("MaskBG/Bottom/Sell").SetActive(false);

        if (comparisonTip != null)
            comparisonTip._mRoot.gameObject.SetActive(false);
    }
    /// <summary>
    /// Does nothing when fewer than two parameters are passed or the item is null. The comparison
    /// step casts showParams[2] to bool.
    /// </summary>
    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        if (showParams.Length < 2)
            return;
        if (showParams[0] == null)
            return;

        CheckOpenType((OPENTYPE)showParams[1]);
        // Comparison and tab buttons are set up only for pack-data items outside chat.
        if (showParams[0] is PackDataViewBaseItem && (OPENTYPE)showParams[1] != OPENTYPE.CHAT)
        {
            // The comparison tip is cloned from _mTipObj before mainTip fills it, so the clone starts
            // from the unfilled layout.
            if ((bool)showParams[2])
                EquipmentComparison((PackDataViewBaseItem)showParams[0], (OPENTYPE)showParams[1]);
            InitTipTab(_mTipObj.transform, (PackDataViewBaseItem)showParams[0], (OPENTYPE)showParams[1]);
        }

        if (showParams.Length == 4)
        {
            mSex = (int)showParams[3];
        }
        else
        {
            mSex = ObjectManager.mRole.sex;
        }
        // CHARACTERPANEL and MOUNT pass isOnBody true, so strengthen, refine, gems and enchant
        // come from the worn slot. PACKPANEL, AUCTION and MOUNTBAG pass false. CHAT passes the sex
        // from the parameters. NORMALTIP uses the bare ItemInfo overload and so gets the simple
        // layout.
        switch ((OPENTYPE)showParams[1])
        {
            case OPENTYPE.PACKPANEL:
            case OPENTYPE.AUCTION:
                mainTip = this.gameObject.AddComponent<TipPanelObject>();
                mainTip.Init(_mTipObj.transform, (PackDataViewBaseItem)showParams[0]);
                break;
            case OPENTYPE.CHARACTERPANEL:
                mainTip = this.gameObject.AddComponent<TipPanelObject>();
                mainTip.Init(_mTipObj.transform, (PackDataViewBaseItem)showParams[0], true);
                break;
            case OPENTYPE.MOUNT:
                mainTip = this.gameObject.AddComponent<TipPanelObject>();
                mainTip.Init(_mTipObj.transform, (PackDataViewBaseItem)showParams[0], true);
                break;
            case OPENTYPE.MOUNTBAG:
                mainTip = this.gameObject.AddComponent<TipPanelObject>();
                mainTip.Init(_mTipObj.transform, (PackDataViewBaseItem)showParams[0]);
                break;
            case OPENTYPE.CHAT:
                mainTip = this.gameObject.AddComponent<TipPanelObject>();
                // Chat items must be PackDataViewEquipmentItem, or this cast throws.
                mainTip.Init(_mTipObj.transform, (PackDataViewEquipmentItem)showParams[0], false, mSex);
                break;
            case OPENTYPE.NORMALTIP:
                mainTip = this.gameObject.AddComponent<TipPanelObject>();
                mainTip.Init(_mTipObj.transform, (ItemInfo)showParams[0]);
                break;
        }

    }

    /// <summary>
    /// Releases the pooled icons of both tips. comparisonTip exists only when a comparison was created.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        // Either tip may be null, e.g. no comparison was made or the open type built no main tip.
        if (mainTip != null)
        {
            mainTip.Destory();
        }
        if (comparisonTip != null)
        {
            comparisonTip.Destory();
        }
        StopCoroutine(WaitForHide());
    }

    /// <summary>
    /// Only PACKPANEL gets the item-source button and tab buttons, built through ShowTip inside
    /// this tip root.
    /// </summary>
    public void InitTipTab(Transform tipObject, PackDataViewBaseItem info, OPENTYPE openType)
    {
        if (openType == OPENTYPE.PACKPANEL)
        {
            GameObject btnShowItemSource = tipObject.gameObject.FindChild("MaskBG/Top/SourceBtn"); //ShowItem Source Btn
            Transform objectGrid = tipObject.gameObject.FindChild<Transform>("MaskBG/Top/Grid"); //Tab Btn Parent
            Instance.Get<ShowTip>().SetItemBtns(info, btnShowItemSource, objectGrid);
        }
    }

    /// <summary>
    /// Both branches do the same: find the slot of the item and look up what is worn there. If
    /// nothing is worn, no comparison tip is made. Otherwise the cloned tip root is placed first
    /// among its siblings and filled as a worn item.
    /// </summary>
    private void EquipmentComparison(PackDataViewBaseItem info, OPENTYPE openType)
    {
        if (openType == OPENTYPE.PACKPANEL || openType == OPENTYPE.AUCTION)
        {
            EquipItemInfo itemInfo = (EquipItemInfo)info.itemInfo;
            if (itemInfo == null)
            {
                LogSystem.Log("item info error");
                return;
            }
            // A slot index of 0 means there is no slot to compare against.
            int iType = UtilsProp.GetEquipPosition(itemInfo.strEquipType);
            if (iType == 0)
            {
                LogSystem.Log("equip index is 0!");
                return;
            }

            var equip = Model.Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(iType);
            if (equip == null)
            {
                return;
            }
            GameObject go = GameObject.Instantiate(_mTipObj);
            go.transform.AttachTo(_mTipObj.transform.parent);
            go.transform.SetAsFirstSibling();
            comparisonTip = this.gameObject.AddComponent<TipPanelObject>();
            comparisonTip.Init(go.transform, equip, true);
        }
        else if (openType == OPENTYPE.MOUNTBAG)
        {
            EquipItemInfo itemInfo = (EquipItemInfo)info.itemInfo;
            if (itemInfo == null)
            {
                LogSystem.Log("item info error");
                return;
            }
            int iType = UtilsProp.GetEquipPosition(itemInfo.strEquipType);
            if (iType == 0)
            {
                LogSystem.Log("equip Type index is 0!");
                return;
            }
            var equip = Model.Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(iType);
            if (equip == null)
            {
                return;
            }
            GameObject go = GameObject.Instantiate(_mTipObj);
            go.transform.AttachTo(_mTipObj.transform.parent);
            go.transform.SetAsFirstSibling();
            comparisonTip = this.gameObject.AddComponent<TipPanelObject>();
            comparisonTip.Init(go.transform, equip, true);
        }


    }

    /// <summary>
    /// Hides both tips with CanvasGroup alpha and waits a frame so layout gives real heights. It
    /// then pads the shorter tip's spacer by the difference and shows both again. With heights 500
    /// and 420, tipPanel2's spacer grows by 80; equal heights change nothing.
    /// </summary>
    private IEnumerator AdjustTipsObj(TipPanelObject tipPanel1, TipPanelObject tipPanel2)
    {
        if (tipPanel1 != null && tipPanel2 != null)
        {
            tipPanel1._mRoot.GetComponent<CanvasGroup>().alpha = 0;
            tipPanel2._mRoot.GetComponent<CanvasGroup>().alpha = 0;
        }
        // Waits one frame so mBG.rect reflects the filled content before the heights are compared.
        yield return 1;
        if (tipPanel1 != null && tipPanel2 != null)
        {
            if (tipPanel1.mBG.rect.height > tipPanel2.mBG.rect.height)
            {
                tipPanel2.mEmptyElement.preferredHeight += (tipPanel1.mBG.rect.height - tipPanel2.mBG.rect.height);
                tipPanel2.mBG.gameObject.SetActive(true);
            }
            else if (tipPanel1.mBG.rect.height < tipPanel2.mBG.rect.height)
            {
                tipPanel1.mEmptyElement.preferredHeight += (tipPanel2.mBG.rect.height - tipPanel1.mBG.rect.height);
                tipPanel1.mBG.gameObject.SetActive(true);
            }
            tipPanel1._mRoot.GetComponent<CanvasGroup>().alpha = 1;
            tipPanel2._mRoot.GetComponent<CanvasGroup>().alpha = 1;
        }

    }

    /// <summary>
    /// Reacts to touch only. A first touch over any UI object hides the panel unless the selected
    /// object is the tip background or the cloned source button. A null selection also hides it.
    /// </summary>
    private void Update()
    {
        if (Input.touchCount > 0)
        {
            if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) && !willHide)
            {
                if (EventSystem.current.currentSelectedGameObject == null || (EventSystem.current.currentSelectedGameObject.name != "MaskBG" && EventSystem.current.currentSelectedGameObject.name != "SourceBtn(Clone)"))
                {
                    willHide = true;
                    StartCoroutine(WaitForHide());
                }
                return;
            }
        }

    }

    /// <summary>
    /// WaitForEndOfFrame resumes after the frame is rendered, so input handled in the current frame
    /// runs before HideSelf closes the panel.
    /// </summary>
    IEnumerator WaitForHide()
    {
        yield return new WaitForEndOfFrame();
        HideSelf();
    }

    /// <summary>
    /// Only AUCTION sets the flag; every other open type clears it, so a reused panel does not keep
    /// a stale value.
    /// </summary>
    private void CheckOpenType(OPENTYPE openType)
    {
        switch (openType)
        {
            case OPENTYPE.AUCTION:
                bBtnClose = true;
                break;
            default:
                bBtnClose = false;
                break;
        }
    }
}
