/*
 * Shows another player's profile. Show opens the panel with a role name, and OnOpen sends the
 * player and mount data requests. UpdataRoleInfo and UpdataMountInfo hand each received segment to
 * the baseInfo and mountInfo collectors, with RefreshBaseInfo or RefreshMountInfo as the callback.
 * Until base data is shown, the Querying node stays visible. RefreshBaseInfo then fills in the
 * name, stats and HP, puts pooled equipment items into eight slots and builds the 3D model through
 * ModelUIFactory, whose callback stores uiModel. OnClose destroys that model and returns the
 * pooled items.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Galletro.Client.Core.net;
using Galletro.Client.Core.Util;
using static MessageDefine;

public class ThirdRolePanel : PanelLogic
{
    public SNS_DATA_Em flag;
    public enum QueryType
    {
        Player = 0,
        Partner = 1,
        None
    }

    public enum ThirdRolePanelTab
    {
        role = 0,
        pet = 1,
        mount = 2
    }
    private static Action dff;
    private QueryType queryType = QueryType.None;
    private string queryRoleName = string.Empty;
    private ThirdRoleBaseInfo baseInfo;
    private ThirdRoleMountInfo mountInfo;
    private GameObject noData;
    private GameObject rolePanel;
    /// <summary>
    /// Slot placeholder images keyed 0 to 7. BindEquip disables a placeholder while an equipment
    /// item sits in it.
    /// </summary>
    private Dictionary<int, Image> emptyEquipDic = new Dictionary<int, Image>();
    /// <summary>
    /// Holds the last request flag sent. QueryInfo compares against it to drop an identical request
    /// sent twice in a row.
    /// </summary>
    private SNS_DATA_Em currentFlag;
    private GameObject nation1;
    private GameObject nation2;
    private Text roleName;
    private Text level;
    private Image horseEquip;
    private Text fightNum;
    private Slider hpSlider;
    private Text hpNum;
    private Text strText;
    private Text aglText;
    private Text staText;
    private Text attackText;
    private Text defendText;
    private Text hitText;
    private Text missText;
    private Text critText;
    private Text tougText;
    /// <summary>
    /// Holds the current render-texture model. It is set only in CreateUIModel callbacks and
    /// cleared in OnClose and SelectRole.
    /// </summary>
    private ModelUIFactory.UIModelInfo uiModel;
    private GameObject mModelParent;
    private GameObject mRoleImage;
    private Image m_ActiveImg;
    private Text m_ActiveText;
    /// <summary>
    /// Paired with mRoleShowPropertyValueList by index. Entry n of both lists comes from the same
    /// property row.
    /// </summary>
    private List<Text> mRoleShowPropertyNameList;
    private List<Text> mRoleShowPropertyValueList;

    private GameObject roleItem;
    private Transform roleItemContent;
    private GameObject[] stars;
    private GameObject mainInfo;
    private GameObject querying;
    private SNS_DATA_Em lastMessage;
    /// <summary>
    /// Holds the pooled NormalItem objects currently placed in equipment slots, so that
    /// RecycleItems can return them.
    /// </summary>
    private List<NormalItem> equips = new List<NormalItem>();

    protected ThirdRolePanel()
        : base("ThirdRolePanel")
    {
    }

    public static void Show(string rolename)
    {
        // OnOpen reads element 0 as a QueryType and element 1 as the role name, so the order here
        // must match.
        UIManager.CreatePanel<ThirdRolePanel>(true, new object[] { QueryType.Player, rolename });
    }

    protected override void OnInit()
    {
        baseInfo = new ThirdRoleBaseInfo();
        mountInfo = new ThirdRoleMountInfo();
        noData = gameObject.FindChild("NoData", null);
        rolePanel = gameObject.FindChild("RolePanel", null);
        BindBaseInfoComponent();
        BindButton("backBtn", HideSelf, ButtonAniType.shake, false, false, 118);
    }

    protected override void OnOpen(object[] showParams)
    {
        // Only a Player query sends requests. For Partner or None, nothing is requested here.
        queryType = (QueryType)showParams[0];
        queryRoleName = (string)showParams[1];
        if (queryType == QueryType.Player)
        {
            // Both requests go out when the panel opens. Afterwards currentFlag holds the mount
            // request, so a later player request from the role tab is not filtered out.
            QueryInfo(SNS_DATA_Em.SNS_DATA_REQUEST_FORM_RANK_LIST_PLAYER);
            QueryInfo(SNS_DATA_Em.SNS_DATA_REQUEST_FORM_RANK_LIST_RIDE);
        }
    }

    public void QueryInfo(SNS_DATA_Em flag)
    {
        // A flag identical to the one just sent is ignored. After OnOpen, a first role-tab click
        // resends the player request, but a second click does not.
        if (currentFlag == flag)
        {
            return;
        }
        currentFlag = flag;
        // With an empty name nothing is sent, although currentFlag has already been updated.
        if (!string.IsNullOrEmpty(queryRoleName))
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SNS_DATA, (int)flag, Galletro.Client.Core.WideStr.Make(queryRoleName));
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        // Destroys the model and clears uiModel, so that the next CreateUIModel call receives
        // null.
        ModelUIFactory.DestroryUIModel(uiModel);
        uiModel = null;
        RecycleItems();
    }

    private void BindBaseInfoComponent()
    {
        mainInfo = gameObject.FindChild("MainInfo", null);
        querying = gameObject.FindChild("Querying", null);
        // Querying stays visible and MainInfo hidden until RefreshBaseInfo swaps them.
        querying.gameObject.SetActive(true);
        mainInfo.SetActive(false);
        m_ActiveImg = gameObject.FindChild<Image>("ActiveImage");
        // The tab highlight image starts attached to the character tab.
        m_ActiveImg.transform.AttachTo(gameObject.FindChild<Button>("CharacterTab").transform, toZero: true);
        m_ActiveImg.gameObject.SetActive(true);

        m_ActiveText = gameObject.FindChild<Text>("ActiveText");

        roleName = gameObject.FindChild<Text>("Name");
        level = gameObject.FindChild<Text>("Lv");
        emptyEquipDic = new Dictionary<int, Image>();
        // The eight slots alternate between grids: even indices go to the left grid and odd ones
        // to the right. So slot 0 is LeftGrid/EquipEmpty0 and slot 1 is RightGrid/EquipEmpty1.
        for (int i = 0; i < 8; i++)
        {
            Image image;
            if ((i % 2) == 0)
            {
                image = gameObject.FindChild<Image>(
                string.Format("MainInfo/CharacterPanel/Left/Bottom/Left/LeftGrid/EquipEmpty{0}", i)
                );
            }
            else
            {
                image = gameObject.FindChild<Image>(
                string.Format("MainInfo/CharacterPanel/Left/Bottom/Right/RightGrid/EquipEmpty{0}", i)
                );
            }
            emptyEquipDic.Add(i, image);
        }
        // The mount icon uses EquipEmpty9, outside the 0 to 7 loop. RefreshMountInfo sets its
        // image.
        horseEquip = gameObject.FindChild<Image>("MainInfo/CharacterPanel/Left/Bottom/Right/RightGrid/EquipEmpty9/ItemPic");
        fightNum = gameObject.FindChild<Text>("FightNum");
        hpSlider = gameObject.FindChild<Slider>("HpSlider");
        hpNum = gameObject.FindChild<Text>("HpNum");
        strText = gameObject.FindChild<Text>("SNHNum");
        aglText = gameObject.FindChild<Text>("AgileNum");
        staText = gameObject.FindChild<Text>("PNYNum");
        attackText = gameObject.FindChild<Text>("ATKNum");
        defendText = gameObject.FindChild<Text>("DEFNum");
        hitText = gameObject.FindChild<Text>("HITNum");
        missText = gameObject.FindChild<Text>("DodgeNum");
        critText = gameObject.FindChild<Text>("CritNum");
        tougText = gameObject.FindChild<Text>("TenacityNum");
        mModelParent = gameObject.FindChild("ModelParent", null);
        mRoleImage = gameObject.FindChild("ModelTexture", null);
        nation1 = gameObject.FindChild("Nation1", null);
        nation2 = gameObject.FindChild("Nation2", null);
        gameObject.FindChild("CharacterPanel", null).SetActive(true);
        InitTabDic();

        // Names and values are read in pairs from the same child row. This keeps both lists
        // aligned across the three property containers, in order.
        mRoleShowPropertyNameList = new List<Text>();
        mRoleShowPropertyValueList = new List<Text>();
        Transform trans;
        trans = gameObject.FindChild("ShowPropertyNumContent1", null).transform;
        for (int i = 0; i < trans.childCount; i++)
        {
            mRoleShowPropertyNameList.Add(trans.GetChild(i).FindRecursively("Text").GetComponent<Text>());
            mRoleShowPropertyValueList.Add(trans.GetChild(i).FindRecursivelyLike("Num").GetComponent<Text>());
        }
        trans = gameObject.FindChild("ShowPropertyNumContent2", null).transform;
        for (int i = 0; i < trans.childCount; i++)
        {
            mRoleShowPropertyNameList.Add(trans.GetChild(i).FindRecursively("Text").GetComponent<Text>());
            mRoleShowPropertyValueList.Add(trans.GetChild(i).FindRecursivelyLike("Num").GetComponent<Text>());
        }
        trans = gameObject.FindChild("ShowPropertyNumContent3", null).transform;
        for (int i = 0; i < trans.childCount; i++)
        {
            mRoleShowPropertyNameList.Add(trans.GetChild(i).FindRecursively("Text").GetComponent<Text>());
            mRoleShowPropertyValueList.Add(trans.GetChild(i).FindRecursivelyLike("Num").GetComponent<Text>());
        }
        roleItem = gameObject.FindChild("RoleItem");
        roleItemContent = gameObject.FindChild<Transform>("RoleItemContent");
        // Five star objects, Star0 to Star4, which BindRoleStar switches on and off.
        stars = new GameObject[5];
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i] = gameObject.FindChild("Star" + i);
        }
    }

    private void RefreshBaseInfo()
    {
        HttpManager.SetPlayerHeadIcon(baseInfo.mRoleInfo.name, baseInfo.mRoleInfo.job, baseInfo.mRoleModel.gender, null);
        querying.gameObject.SetActive(false);
        mainInfo.SetActive(true);
        nation1.SetActive(baseInfo.mRoleInfo.nation == 1);
        nation2.SetActive(baseInfo.mRoleInfo.nation == 2);
        roleName.text = baseInfo.mRoleInfo.name;
        UIHelp.ShowOtherLevel(level, baseInfo.mRoleInfo.level);
        UIHelp.ShowPower(fightNum, baseInfo.mRoleInfo.power);
        // A maxHP of 0 would make the division give NaN or infinity, so the slider is set to 0
        // instead. For HP 300 of 1200 the slider shows 0.25 and the text reads 300/1200.
        if (baseInfo.mRoleInfo.maxHP != 0)
        {
            hpSlider.value = ((float)baseInfo.mRoleInfo.HP) / ((float)baseInfo.mRoleInfo.maxHP);
        }
        else
        {
            hpSlider.value = 0;
        }
        hpNum.text = UtilTools.StringBuilder(baseInfo.mRoleInfo.HP, "/", baseInfo.mRoleInfo.maxHP);
        strText.text = baseInfo.mRoleInfo.STR.ToString();
        aglText.text = baseInfo.mRoleInfo.AGL.ToString();
        staText.text = baseInfo.mRoleInfo.STA.ToString();
        // Attack is shown as a min-max range such as 120-150. Hit, dodge, crit and crit resistance
        // get a % suffix.
        attackText.text = UtilTools.StringBuilder(baseInfo.mRoleInfo.minATK.ToString(), "-", baseInfo.mRoleInfo.maxATK.ToString());
        defendText.text = baseInfo.mRoleInfo.DEF.ToString();
        hitText.text = UtilTools.StringBuilder(baseInfo.mRoleInfo.HIT.ToString(), "%");
        missText.text = UtilTools.StringBuilder(baseInfo.mRoleInfo.DODGE.ToString(), "%");
        critText.text = UtilTools.StringBuilder(baseInfo.mRoleInfo.CRIT.ToString(), "%");
        tougText.text = UtilTools.StringBuilder(baseInfo.mRoleInfo.CRITR.ToString(), "%");
        BindEquip();
        baseInfo.mRoleModel.path = ResourceDefine.ObjectPath;
        // The image stays hidden until the callback reports the model is built. The callback then
        // shows the image and loads weapon and body effects from the model's names.
        mRoleImage.SetActive(false);

        ModelUIFactory.CreateUIModel("RenderTextureModel_thirdRolePanel", mRoleImage, mModelParent, baseInfo.mRoleModel, false, uiModel, delegate (ModelUIFactory.UIModelInfo uInfo)
        {
            uiModel = uInfo;
            mRoleImage.SetActive(true);
            Dictionary<RehandlePart, string> path = new Dictionary<RehandlePart, string>();
            path.Add(RehandlePart.Weapon, baseInfo.mRoleModel.weapenModel);
            path.Add(RehandlePart.Body, baseInfo.mRoleModel.clothModel);
            ModelLoader.LoadModelEffForUI(path, uiModel);
        });
    }

    private void BindEquip()
    {
        if (equips == null)
        {
            equips = new List<NormalItem>();
        }
        // Previous items go back to the pool first, so repeated refreshes don't stack items in the
        // slots.
        RecycleItems();
        // mRoleEquipments may hold at most eight entries, because emptyEquipDic only has keys 0 to
        // 7 and a higher index throws KeyNotFoundException.
        int length = baseInfo.mRoleEquipments.Length;
        for (int i = 0; i < length; i++)
        {
            if (baseInfo.mRoleEquipments[i].itemInfo != null)
            {
                int currIndex = i;
                // A new parameter array is built for each item and captured by that item's button
                // closure. Each button therefore opens the tip for its own equipment, using the
                // CHAT open type.
                object[] tempParam = new object[] { baseInfo.mRoleEquipments[currIndex], EquipTipPanel.OPENTYPE.CHAT, false, baseInfo.mRoleModel.gender };
                var itemLogic = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                NormalItem.NormalItemParam param = new NormalItem.NormalItemParam()
                {
                    sex = baseInfo.mRoleModel.gender,
                    itemInfo = baseInfo.mRoleEquipments[i].itemInfo,
                    btnAction = () =>
                    {
                        UIManager.CreatePanel<EquipTipPanel>(true, tempParam);
                    }
                };
                itemLogic.Open(param);
                // Center anchors plus AttachTo with toZero place the item at the middle of its
                // slot.
                itemLogic.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                itemLogic.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                itemLogic.transform.AttachTo(emptyEquipDic[i].transform, toZero: true);
                // The placeholder is disabled while an item covers it, and enabled again when the
                // slot is empty.
                emptyEquipDic[i].enabled = false;
                equips.Add(itemLogic);
            }
            else
            {
                emptyEquipDic[i].enabled = true;
            }
        }
    }

    /// <summary>
    /// Items are returned to the pool and the list is emptied.
    /// </summary>
    private void RecycleItems()
    {
        foreach (var equip in equips)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, equip.gameObject);
        }
        // Clearing the list stops a later BindEquip or OnClose from returning the same objects to
        // the pool twice.
        equips.Clear();

    }

    private void SelectRole(PartnerDataViewObjectItem piv)
    {
        // The current model is destroyed first and null is passed to CreateUIModel, so each
        // selection builds a fresh model.
        ModelUIFactory.DestroryUIModel(uiModel);
        uiModel = null;
        BindRoleStar(piv.starLevel);
        RoleModel rm = new RoleModel();
        // The model id is the star-level template's Model value with a _ui suffix, loaded from
        // RoleModelPath.
        rm.modelId = TemplateManager.GetTemplateData<PartnerStarData>().GetStarInfoByIDAndStarLevel(piv.partnerID, piv.starLevel).Model + "_ui";
        rm.path = ResourceDefine.RoleModelPath;
        mRoleImage.SetActive(false);

        ModelUIFactory.CreateUIModel("RenderTextureModel_thirdRolePanel", mRoleImage, mModelParent, rm, false, uiModel, delegate (ModelUIFactory.UIModelInfo uInfo)
        {
            uiModel = uInfo;
            mRoleImage.SetActive(true);
            Dictionary<RehandlePart, string> path = new Dictionary<RehandlePart, string>();
            path.Add(RehandlePart.Weapon, rm.weapenModel);
            path.Add(RehandlePart.Body, rm.clothModel);
            ModelLoader.LoadModelEffForUI(path, uiModel);
        });
    }

    private void UpdateGridItemData(PartnerDataViewObjectItem piv)
    {
        // Each call clones the roleItem template, then activates the clone and parents it under
        // roleItemContent.
        GameObject go = Instantiate<GameObject>(roleItem);
        BindImage(go.FindChild("RoleIconImage", null).GetComponent<Image>(), ResourceDefine.IconItemPath + "901/" + piv.partnerID);
        BindImage(go.FindChild("RoleIconBG", null).GetComponent<Image>(), ObjectManager.mRole.GeneratePartnerFrameStr(piv.GetPetMainTpl().activeItemID));
        // The name is inserted into a text format chosen by the colour level of the partner's
        // activation item.
        BindText(gameObject.FindChild<Text>("RoleNameText", go), string.Format(TextManager.GetString("RolePanel_Quality_" + UtilsProp.GetItemInfo(piv.GetPetMainTpl().activeItemID).iColorLevel.ToString()), TextManager.GetNameString(piv.GetPetMainTpl().partnerName)));
        float fightValue = ObjectManager.mRole.GetFightValueByPetInfo(piv, PartnerAwakePropAdd.Add);
        BindText(gameObject.FindChild<Text>("PowerText"), fightValue.ToString());
        // Exactly one kind icon shows for partnerType 1, 2 or 3. Any other value hides all three.
        gameObject.FindChild("ImageKindGong").SetActive(piv.GetPetMainTpl().partnerType == 1);
        gameObject.FindChild("ImageKindFang").SetActive(piv.GetPetMainTpl().partnerType == 2);
        gameObject.FindChild("ImageKindFu").SetActive(piv.GetPetMainTpl().partnerType == 3);
        BindText(gameObject.FindChild<Text>("LevelText", go), piv.level.ToString());
        // Clicking the entry passes this entry's partner to SelectRole.
        BindButton(gameObject.FindChild<Button>("Selected", go), () => { SelectRole(piv); }, ButtonAniType.shake, true, 0f, 118);
        go.SetActive(true);
        go.transform.AttachTo(roleItemContent, toZero: true);
    }

    private void BindRoleStar(int star)
    {
        // A star value of 3 activates Star0 to Star2 and hides Star3 and Star4. A value of 0 or
        // less hides all five, and 5 or more shows all five.
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(i < star);
        }
    }

    private void RefreshMountInfo()
    {
        // Nothing changes until a mount with a non-empty id has been parsed.
        if (mountInfo == null)
            return;
        if (mountInfo.activeMountData == null)
            return;
        if (string.IsNullOrEmpty(mountInfo.activeMountData.mountId))
            return;
        MountSkinClientTpl mskt = TemplateManager.GetTemplateData<MountSkinClientData>().GetMountSkinClient(mountInfo.activeMountData.mountId);
        // The horse icon shows only when the mount id has a skin template, whose Photo names the
        // icon.
        horseEquip.gameObject.SetActive(!(mskt == null));
        if (mskt != null)
        {
            BindImage(horseEquip, UtilTools.StringBuilder(ResourceDefine.IconItemPath, mskt.Photo));
        }
    }

    private List<Action> InitTabDic()
    {
        // The array holds the role and pet tabs at the indices given by ThirdRolePanelTab.
        ToggleTab[] toggleTabs = new ToggleTab[2];
        ToggleTab toggleTab;
        int index;
        index = (int)ThirdRolePanelTab.role;
        toggleTab = new ToggleTab
        {
            m_TabBtn = gameObject.FindChild<Button>("CharacterTab"),
            m_TabText = gameObject.FindChild<Text>("CharacterTab/Text"),
            m_TabPanel = gameObject.FindChild("CharacterPanel"),
            m_ToggleAction = () =>
            {
                // Switching to the character tab rebuilds the role model if base data exists. It
                // then asks for player data, which QueryInfo may filter, and hides NoData.
                if (baseInfo.mRoleModel != null)
                {
                    mRoleImage.SetActive(false);
                    ModelUIFactory.CreateUIModel("RenderTextureModel_thirdRolePanel", mRoleImage, mModelParent, baseInfo.mRoleModel, false, uiModel, delegate (ModelUIFactory.UIModelInfo uInfo)
                    {
                        uiModel = uInfo;
                        mRoleImage.SetActive(true);
                        Dictionary<RehandlePart, string> path = new Dictionary<RehandlePart, string>();
                        path.Add(RehandlePart.Weapon, baseInfo.mRoleModel.weapenModel);
                        path.Add(RehandlePart.Body, baseInfo.mRoleModel.clothModel);
                        ModelLoader.LoadModelEffForUI(path, uiModel);
                    });
                }
                QueryInfo(SNS_DATA_Em.SNS_DATA_REQUEST_FORM_RANK_LIST_PLAYER);
                noData.SetActive(false);
            }
        };
        toggleTabs[index] = toggleTab;

        index = (int)ThirdRolePanelTab.pet;
        toggleTab = new ToggleTab
        {
            m_TabBtn = gameObject.FindChild<Button>("RoleTab"),
            m_TabText = gameObject.FindChild<Text>("RoleTab/Text"),
            m_TabPanel = rolePanel,
            m_ToggleAction = () =>
            {
                return;
            }
        };
        toggleTabs[index] = toggleTab;


        // BindTab receives both tabs together with the shared highlight image and text.
        return BindTab(toggleTabs, m_ActiveImg, m_ActiveText);
    }


    public void UpdataRoleInfo(VarList args)
    {
        // Each incoming role segment goes to baseInfo, with RefreshBaseInfo stored as its
        // callback.
        baseInfo.UpdataInfo(args, RefreshBaseInfo);
    }

    public void UpdataMountInfo(VarList args)
    {
        // Each mount segment goes to mountInfo. After the final segment, FreshMountInfo parses the
        // list and calls RefreshMountInfo.
        mountInfo.UpdataInfo(args, RefreshMountInfo);
    }
}
