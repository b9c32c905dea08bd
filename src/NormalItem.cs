/*
 * Renders one item slot: icon, quality frame, count, enhancement level, binding mark, ratio badge
 * and an up/down arrow comparing battle power. OnInit finds the child widgets by name once. OnOpen
 * takes a NormalItemParam as the first show argument, or a default one, and derives the icon path
 * and frame sprite name from its itemInfo. It then wires click handlers in a set order: it clears
 * old listeners, binds the tip, and lets RefreshLinkBg and RefreshLinkBtn bind the icon or link
 * button according to showLink, bEnough and btnAction. The public setters change one display
 * afterwards through the stored param.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 通用道具格子，显示道具图标、品质框、数量、强化等级与战力对比
/// </summary>
public class NormalItem : SubPanelLogic
{
    public Image imglock;
    public UGUISprite itemFrame;
    public Text m_itemCount;

    Image m_itemPic;

    Text m_itemName;
    Button m_itemBtn;
    Button m_itemFrameBtn;

    Image m_ImgUp;
    Image m_ImgDown;
    Button btnLink;
    GameObject bindObj;
    public GameObject redPoint;
    public GameObject gemLock;
    public Text lblStrLv;
    public Text ratioText;
    public GameObject ratioObj;
    /// <summary>
    /// Shows the level of an owned BianStone item; reset to empty on every OnOpen.
    /// </summary>
    Text bianStoneLv;

    /* 自定义组件逻辑 start */
    public NormalItemParam param = new NormalItemParam();
    /* 自定义组件逻辑 end */

    protected override void OnInit()
    {
        m_itemPic = gameObject.FindChild<Image>("ItemPic");
        imglock = gameObject.FindChild<Image>("Lock");
        itemFrame = gameObject.FindChild<UGUISprite>("ItemFrame");
        m_itemCount = gameObject.FindChild<Text>("ItemCount");
        m_itemName = gameObject.FindChild<Text>("ItemName");

        // The icon image and the icon button come from the same "ItemPic" child, so
        // ClearItemInfo's listener removal also disables icon clicks.
        m_itemBtn = gameObject.FindChild<Button>("ItemPic");
        m_itemFrameBtn = gameObject.FindChild<Button>("ItemFrame");

        m_ImgUp = gameObject.FindChild<Image>("Up");
        m_ImgDown = gameObject.FindChild<Image>("Down");
        redPoint = gameObject.FindChild("RedPoint");

        lblStrLv = gameObject.FindChild<Text>("ItemLv");
        gemLock = gameObject.FindChild("GemLock");
        ratioText = gameObject.FindChild<Text>("RatioText");
        ratioObj = gameObject.FindChild("RatioBG");
        btnLink = gameObject.FindChild<Button>("LinkBG");
        bianStoneLv = gameObject.FindChild<Text>("BianStoneLv");
        bindObj = gameObject.FindChild("Bind");
    }

    protected override void OnOpen(params object[] showParams)
    {
        /* 转存输入参数，设置默认值 */
        param = new NormalItemParam();
        // With no arguments the fresh default param is kept: empty name, sex -1, ratio 1, all
        // flags false. A first argument of another type makes the cast throw.
        if(showParams.Length > 0)
        {
            param = (NormalItemParam)showParams[0];
        }

        // Cleared before the owned-item lookup so a reused slot never keeps the previous item's
        // level.
        bianStoneLv.text = string.Empty;

        /* 刷新道具名称显示 */
        m_itemName.text = param.name;
        imglock.gameObject.SetActive(false);

        /* 设置考虑大于1时的数量显示 */ 
        SetItemNumOrLv((int)param.num);

        /* 初始化配置 */
        string path = string.Empty;
        string itemFrameName = string.Empty;

        // When itemInfo is null, path and itemFrameName stay empty, so the icon is cleared below
        // and the frame is left at ClearItemInfo's default.
        if(param.itemInfo != null)
        {
            /* 获取对应物品表数据 */
            if(param.sex == -1)
            path = UtilsProp.GetItemIconPath(param.itemInfo);
            else
            path = UtilsProp.GetItemIconPath(param.itemInfo, param.sex);

            /* 获取品质系数，整理道具框名称 */
            int quality = param.itemInfo.iColorLevel < 0 || param.itemInfo.iColorLevel > 4 ? 0 : param.itemInfo.iColorLevel;
            // Colour levels outside 0..4 fall back to 0. For example, level 3 gives frame "3", a
            // fragment of level 3 gives "pinzhi_03_1", and level 7 gives "0".
            itemFrameName = quality.ToString();
            if (param.itemInfo.IsFrag == 1)
                itemFrameName = string.Format("pinzhi_0{0}_1", itemFrameName);

            /* 编级钻额外处理 */
            PackDataViewBaseItem ownedItem = ObjectManager.mRole.GetItemByUID(param.itemInfo.uniqueId);
            // Looks the item up among the role's items by uniqueId. If the item is owned but is
            // not a BianStone, the text keeps the empty value set above.
            if(ownedItem == null)
            {
                bianStoneLv.text = string.Empty;
            }
            else if(ownedItem.itemInfo.itemType == ItemInfoType.BianStone)
            {
                // Level 0 shows nothing; level 2 shows "Lv.2".
                if (ownedItem.level > 0)
                    bianStoneLv.text = UtilTools.StringBuilder("Lv.", ownedItem.level);
                else
                    bianStoneLv.text = string.Empty;
            }

            /* 碎片使用不同的Link背景 */
            UGUISprite linkBgSprite = btnLink.GetComponent<UGUISprite>();
            // Fragments and other items use different link background sprites.
            linkBgSprite.spriteName = param.itemInfo.IsFrag == 1 ? "zhezhao02" : "di_0000";
        }

        /* 贴图 */
        if (!string.IsNullOrEmpty(path))
        {
            // The battle compare arrows are evaluated only when an icon path exists; with no path
            // ClearItemInfo hides them.
            BindImage(m_itemPic, path);
            m_itemPic.gameObject.SetActive(true);
            SetBattleCompare();
            m_itemName.text = param.name;
        }
        /* 贴图失败也要清理一下展示 */
        else
        {
            // With no icon, ClearItemInfo hides the picture, resets the frame sprite, hides both
            // arrows and removes icon click listeners.
            ClearItemInfo();
        }

        /* 贴道具框 */
        if (!string.IsNullOrEmpty(itemFrameName))
        {
            // The frame is replaced only when a name was derived; otherwise it keeps its current
            // sprite.
            itemFrame.spriteName = itemFrameName;
        }

        /* 显示强化等级 */
        if (param.strengthLv > 0)
        {
            // strengthLv 5 shows "+5"; zero or negative shows nothing.
            lblStrLv.text = string.Format("+{0}", param.strengthLv.ToString());
        }
        else
        {
            lblStrLv.text = string.Empty;
        }

        /* 清理旧的点击监听 */
        if (m_itemFrameBtn != null)
        {
            // The null check covers only the frame button but clears both buttons' listeners.
            m_itemBtn.onClick.RemoveAllListeners();
            m_itemFrameBtn.onClick.RemoveAllListeners();
        }

        /* 有图片且需要显示Tip时，点击道具图片显示Tip */
        if (param.showTip && !string.IsNullOrEmpty(path))
        {
            // The tip is bound only for an item with an icon and showTip set; itemInfo is read
            // from param when clicked, not when bound.
            BindButton(m_itemBtn, () =>
            {
                ItemInfo itemInfo = param.itemInfo;
                if (itemInfo != null)
                    Instance.Get<ShowTip>().ShowItemTip(itemInfo, ShowTip.OpenType.Others, 0, false, true);
            });
        }

        // Runs after the tip binding. With showLink set and bEnough true, it binds the icon button
        // to open ItemTipPanel.
        RefreshLinkBg(param.bEnough);

        // The binding mark is shown exactly when bTrade is true.
        bindObj.SetActive(param.bTrade);

        /* 行为接口非空 */
        if (param.btnAction != null)
        {
            /* 有图片时，材料点击行为还是ShowTip，Link刷新后会采取param里action */
            if (!string.IsNullOrEmpty(path))
            {
                // With an icon, btnAction goes onto the link button when showLink is set and the
                // material is not enough, and onto the icon otherwise.
                RefreshLinkBtn(param.bEnough);
            }
            else
            {
                // Without an icon, the action is bound to the frame button instead.
                BindButton(m_itemFrameBtn, () =>
                {
                    param.btnAction();
                });
            }
        }

        // Exact comparison: only 1.0 hides the badge. A ratio of 1.5 shows 150 followed by "%".
        if (param.ratio != 1.0f)
        {
            ratioText.text = UtilTools.StringBuilder(param.ratio * 100, "%");
            ratioObj.gameObject.SetActive(true);
        }
        else
        {
            ratioText.text = string.Empty;
            ratioObj.gameObject.SetActive(false);
        }


        // The red point and gem lock are hidden on every open; any caller that needs them must
        // enable them afterwards.
        redPoint.SetActive(false);

        gemLock.SetActive(false);

        gameObject.SetActive(true);

    }

    protected override void OnClose()
    {
        // Clearing on close strips the icon and its listeners, so the next OnOpen starts from the
        // default frame.
        ClearItemInfo();
    }

    /// <summary>
    /// 设置显示的强化等级
    /// </summary>
    /// <param name="lv">0表示没强化的道具</param>
    public void SetStrenLv(int lv)
    {
        // Zero leaves the previous text and param untouched; any other value, including a negative
        // one, is written with a leading plus.
        if (lv == 0) return;
        param.strengthLv = lv;
        lblStrLv.text = string.Format("+{0}", lv);
    }

    /// <summary>
    /// 刷新合成的点击背景Link与点击
    /// </summary>
    /// <param name="bEnough"></param>
    public void RefreshLink(bool bEnough)
    {
        // The background runs first because it may bind the icon to ItemTipPanel; the button step
        // then binds btnAction when one is set.
        RefreshLinkBg(bEnough);
        RefreshLinkBtn(bEnough);
    }

    /// <summary>
    /// 更新ratio的数值。可以用于升星之类的换品质系数后
    /// </summary>
    /// <param name="rate"></param>
    public void RefreshRate(float rate)
    {
        // Updates only the text and param; unlike OnOpen it does not toggle ratioObj, so the badge
        // keeps its visibility from the last open.
        param.ratio = rate;
        if (rate != 1.0f)
        {
            ratioText.text = UtilTools.StringBuilder(rate * 100, "%");
        }
        else
        {
            ratioText.text = string.Empty;
        }
    }

    /// <summary>
    /// 刷新背景
    /// </summary>
    /// <param name="bEnough">有图片两种处理</param>
    void RefreshLinkBg(bool bEnough)
    {
        // The link button is visible only when showLink is set and the material is not enough.
        btnLink.gameObject.SetActive(param.showLink && !bEnough);
        if (param.showLink)
        {
            if (!bEnough)//显示材料框时，该替换成背包的点击行为
            {
                // When the material is missing, the link opens ItemTipPanel for the required item.
                BindButton(btnLink, () =>
                {
                    UIManager.CreatePanel<ItemTipPanel>(true, param.itemInfo, true);
                });

            }
            else//显示实际材料时，该执行的是道具Tip与行为接口
            {
                // When the material is enough, the icon opens the same panel with a shake
                // animation.
                BindButton(m_itemBtn, () =>
                {
                    UIManager.CreatePanel<ItemTipPanel>(true, param.itemInfo, true);
                }, ButtonAniType.shake);
            }
        }
        else//没有link
        {
            // Without showLink, the link loses its listeners but keeps its background sprite.
            btnLink.onClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// 刷新点击按钮
    /// </summary>
    /// <param name="bEnough">有图片两种处理</param>
    void RefreshLinkBtn(bool bEnough)
    {
        // Without an action, the bindings made by RefreshLinkBg are left as they are.
        if (param.btnAction != null)
        {
            //显示材料框时，点击行为变成入参的action
            if (param.showLink && !bEnough)
            {
                // Uses the same condition as the link's visibility in RefreshLinkBg, so the action
                // always sits on whichever widget is visible.
                BindButton(btnLink, () =>
                {
                    param.btnAction();
                }, ButtonAniType.none, false);
            }
            //显示实际材料时，点击道具图片显示的是入参的action
            else
            {
                BindButton(m_itemBtn, () =>
                {
                    param.btnAction();
                }, ButtonAniType.none, false);
            }
        }
    }

    public void SetItemNumOrLv(int count)
    {
        // A count of 0, or an item with a stack limit of 1 or less, shows blank. When itemInfo is
        // null, the raw count is shown.
        if (count == 0 || (param.itemInfo != null && param.itemInfo.iMaxAmount <= 1))
            m_itemCount.text = string.Empty;
        else
            m_itemCount.text = count.ToString();

        // This second pass checks param.num for zero rather than count, so it can override the
        // text set just above.
        if(param.itemInfo != null && param.itemInfo.iMaxAmount > 1 && param.num != 0)
        {
            if (param.itemInfo.itemType == ItemInfoType.Capital)
            {
                if (count >= 100000)
                {
                    // Capital amounts of 100000 or more are shown in units of ten thousand using
                    // integer division; 250000 passes 25 to the localized format.
                    m_itemCount.text = string.Format(TextManager.GetString("NormalItem_Wang"), (count / 10000));
                }
                else
                {
                    m_itemCount.text = count.ToString();
                }
            }
            else
            {
                m_itemCount.text = count.ToString();
            }
        }
    }

    public void SetBattleCompare()
    {
        // For equipment, the comparison is against the item equipped in the same slot position. A
        // missing template logs and returns, leaving the arrows as they were.
        if(param.itemInfo != null && param.itemInfo.IsEquip && param.battleAbility > 0)
        {
            EquipItemInfo equipTemplate = TemplateManager.GetTemplateData<EquipClientData>().GetEquipItemInfo(param.itemInfo.strID);
            if (equipTemplate == null)
            {
                LogSystem.Log("item info error");
                return;
            }
            int position = UtilsProp.GetEquipPosition(equipTemplate.strEquipType);
            // No equipped item, or a strictly higher battle power, shows up; an equal or lower
            // value shows down. For example, 1200 against 1000 shows up.
            PackDataViewBaseItem itemEquip = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(position);
            //战力值只和展示有关
            if (itemEquip == null || param.battleAbility > itemEquip.battleAbility)
            {
                m_ImgUp.gameObject.SetActive(true);
                m_ImgDown.gameObject.SetActive(false);
            }
            else
            {
                m_ImgUp.gameObject.SetActive(false);
                m_ImgDown.gameObject.SetActive(true);
            }
        }
        else if(param.itemInfo != null && param.itemInfo.IsBianStone && param.battleAbility > 0 && UIManager.GetPanelScript<SkillPanel>() != null && UIManager.GetPanelScript<SkillPanel>().isShowing)
        {
            // The BianStone branch applies only while SkillPanel is showing. A null meridian
            // returns without touching the arrows.
            Meridian meridian = UIManager.GetPanelScript<SkillPanel>().meridian;
            if (meridian == null)
                return;

            MeridianItem meridianItemTemp;
            // An empty meridian position counts as an improvement and shows up.
            if(Instance.Get<MeridianDataView>().meridianPosItemDic.TryGetValue(meridian.pos, out meridianItemTemp))
            {
                //战力值只和展示有关
                if (meridianItemTemp.BattleAbility < param.battleAbility)
                {
                    m_ImgUp.gameObject.SetActive(true);
                    m_ImgDown.gameObject.SetActive(false);
                }
                else
                {
                    m_ImgUp.gameObject.SetActive(false);
                    m_ImgDown.gameObject.SetActive(true);
                }
            }
            else
            {
                m_ImgUp.gameObject.SetActive(true);
                m_ImgDown.gameObject.SetActive(false);
            }

        }
        else
        {
            // Any other item, or a battle power of 0 or less, hides both arrows.
            m_ImgUp.gameObject.SetActive(false);
            m_ImgDown.gameObject.SetActive(false);
        }
    }

    void ClearItemInfo()
    {
        m_itemPic.sprite = null;
        m_itemPic.material = null;
        m_itemPic.gameObject.SetActive(false);
        // Default empty frame sprite, also kept by OnOpen when no frame name is derived.
        itemFrame.spriteName = "tubiaokuang01";
        m_ImgUp.gameObject.SetActive(false);
        m_ImgDown.gameObject.SetActive(false);

        m_itemBtn.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// NormalItem传入参数
    /// </summary>
    public class NormalItemParam
    {
        /// <summary>
        /// 道具数量
        /// </summary>
        public long num;
        /// <summary>
        /// 战力对比
        /// </summary>
        public int battleAbility;
        /// <summary>
        /// 点击传入参数
        /// </summary>
        public Action btnAction;
        /// <summary>
        /// 是否显示ShowTip
        /// </summary>
        public bool showTip;
        /// <summary>
        /// 显示link
        /// </summary>
        public bool showLink;
        /// <summary>
        /// 材料是否足够
        /// </summary>
        public bool bEnough;
        /// <summary>
        /// 绑定交易
        /// </summary>
        public bool bTrade;

        /// <summary>
        /// 道具Info
        /// </summary>
        public ItemInfo itemInfo;
        /// <summary>
        /// 强化等级
        /// </summary>
        public int strengthLv;
        /// <summary>
        /// Defaults apply whenever OnOpen receives no argument.
        /// </summary>
        public string name = string.Empty;
        /// <summary>
        /// -1 selects the GetItemIconPath overload without sex.
        /// </summary>
        public int sex = -1;
        /// <summary>
        /// 1 means no ratio badge.
        /// </summary>
        public float ratio = 1;
    }
}
