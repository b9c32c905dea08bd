/*
 * Shows another player's pet partner. ShowPartner opens the panel with a role name and a partner
 * ID; OnOpen stores them, sends a data query for that role, and shows the querying state instead
 * of the content. When the reply is passed to UpdataPartnerInfo, petInfo parses it and calls back
 * RefreshPetInfo. That callback keeps the result in partnerItem and, for IDs starting with "pet",
 * swaps to the content view and builds the model, base info, properties and gift slots. Clicking a
 * gift opens a detail popup, which a left mouse press closes through Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.GameData;
using DataCenter;
using Galletro.CommonValue;
using Galletro.Framework;
using LevelTable;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;

public class ThirdPartnerPanel : PanelLogic
{
    private RawImage imagePartnerModel;
    private Text textPartnerName;
    private Text textPartnerStep;
    private Text textPartnerLevel;
    private Transform stars;
    private Text textPower;
    private Transform gifts;
    private List<Text> listBaseProp;
    private GameObject giftDetailPanel;
    private Image imageIcon;
    private Text textGiftName;
    private Text textGiftDesc;
    private GameObject goQuery;
    private GameObject goMask;

    private ModelUIFactory.UIModelInfo uiModel;
    private ThirdPartnerInfo partnerItem;
    private ThirdRolePetInfo petInfo;
    private string queryRoleName = string.Empty;
    private string queryPartnerID = string.Empty;

    protected ThirdPartnerPanel() : base("ThirdPartnerPanel")
    {
    }

    public static void ShowPartner(string rolename, string partnerID)
    {
        UIManager.CreatePanel<ThirdPartnerPanel>(true, rolename, partnerID);
    }

    protected override void OnInit()
    {
        base.OnInit();

        goQuery = FindChild(gameObject, "Querying");
        goMask = FindChild(gameObject, "MaskBG");
        imagePartnerModel = FindChild<RawImage>(gameObject, "MaskBG/RoleImage");
        textPartnerName = FindChild<Text>(gameObject, "MaskBG/Right/CurNameText");
        textPartnerStep = FindChild<Text>(gameObject, "MaskBG/Right/CurStepText");
        textPartnerLevel = FindChild<Text>(gameObject, "MaskBG/Right/CurLevelText");
        stars = FindChild<Transform>(gameObject, "MaskBG/Right/Stars");
        textPower = FindChild<Text>(gameObject, "MaskBG/Right/Power/PowerText");
        gifts = FindChild<Transform>(gameObject, "MaskBG/Right/Gifts");
        listBaseProp = new List<Text>();
        Transform baseProp = FindChild<Transform>(gameObject, "MaskBG/Right/CurProp");
        // Collects one Text per child of CurProp, in child order; RefreshPropPart fills only the
        // first two.
        for (int i = 0; i < baseProp.childCount; i++)
        {
            listBaseProp.Add(baseProp.GetChild(i).GetComponent<Text>());
        }
        giftDetailPanel = FindChild(gameObject, "GiftDetailPanel");
        imageIcon = FindChild<Image>(giftDetailPanel, "Icon");
        textGiftName = FindChild<Text>(giftDetailPanel, "Name");
        textGiftDesc = FindChild<Text>(giftDetailPanel, "Desc");

        Button close = FindChild<Button>(gameObject, "BGItem2/BG_Closed/ClosedBtn");
        BindButton(close, HideSelf);

        petInfo = new ThirdRolePetInfo();
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // Exactly two arguments are required, role name then partner ID; otherwise the panel
        // closes without querying.
        if (showParams.Length != 2)
        {
            LogSystem.Log("ThirdPartnerPanel Open Error");
            HideSelf();
            return;
        }
        queryRoleName = (string)showParams[0];
        queryPartnerID = (string)showParams[1];
        QueryInfo(MessageDefine.SNS_DATA_Em.SNS_DATA_REQUEST_FORM_RANK_LIST_PET);
        goQuery.SetActive(true);
        goMask.SetActive(false);

        partnerItem = showParams[0] as ThirdPartnerInfo;
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);

    }

    private void OnEnable()
    {
        // Turns the render-texture model back on only when it exists and no PartnerShowPanel is
        // open.
        if (uiModel != null && uiModel.oRoot != null && !UIManager.HasPanel<PartnerShowPanel>())
        {
            uiModel.oRoot.SetActive(true);
        }
    }

    private void OnDisable()
    {
        if (uiModel != null && uiModel.oRoot != null)
        {
            uiModel.oRoot.SetActive(false);
        }
    }

    void Update()
    {
        // Any left-button press closes the gift popup while it is visible.
        if (giftDetailPanel.gameObject.activeSelf && Input.GetMouseButtonDown(0))
        {
            giftDetailPanel.SetActive(false);
        }
    }

    private void CreatePartnerModel()
    {
        RoleModel rm = new RoleModel();
        rm.needAssemble = false;
        // The model ID is the star-level model name plus "_ui", so a model named m01 loads m01_ui.
        rm.modelId = TemplateManager.GetTemplateData<PartnerStarData>().GetStarInfoByIDAndStarLevel(partnerItem.partnerID, partnerItem.starLevel).Model + "_ui";
        rm.path = ResourceDefine.RoleModelPath;
        // The callback stores the returned model info and adds a UIModelFrameEvent if the model
        // lacks one. It then lets the animator fire events, triggers its Show state, and loads
        // weapon and body effects named in rm.
        ModelUIFactory.CreateUIModel("RenderTextureModel_ThirdPartner", imagePartnerModel.gameObject, imagePartnerModel.gameObject, rm,
            false, uiModel, (uInfo) =>
            {
                uiModel = uInfo;
                if (uiModel.oModel != null)
                {
                    UIModelFrameEvent frameEvent = uiModel.oModel.GetComponent<UIModelFrameEvent>();
                    if (frameEvent == null)
                        uiModel.oModel.AddComponent<UIModelFrameEvent>();
                    Animator animator = uiModel.oModel.GetComponent<Animator>();
                    if (animator != null)
                    {
                        animator.fireEvents = true;
                        animator.SetTrigger("Show");
                    }
                }
                Dictionary<RehandlePart, string> sfxList = new Dictionary<RehandlePart, string>();
                sfxList.Add(RehandlePart.Weapon, rm.weapenModel);
                sfxList.Add(RehandlePart.Body, rm.clothModel);
                ModelLoader.LoadModelEffForUI(sfxList, uiModel);
            });
    }

    private void RefreshBaseInfo()
    {
        BindText(textPartnerName, ObjectManager.mRole.GetPartnerColorNameStr(partnerItem.partnerID));
        BindText(textPartnerLevel, string.Format(TextManager.GetUIString("CreateRoleLv"), partnerItem.level));
        // The step label key is built from the step level, so step level 2 reads RolePanel_Step_2.
        BindText(textPartnerStep, TextManager.GetUIString("RolePanel_Step_" + partnerItem.stepLevel));
        // Star child i lights its first child when i is below starLevel. With starLevel 3 and five
        // stars, the first three are lit and the last two dark.
        for (int i = 0; i < stars.childCount; i++)
        {
            if (i < partnerItem.starLevel)
                stars.GetChild(i).GetChild(0).gameObject.SetActive(true);
            else
                stars.GetChild(i).GetChild(0).gameObject.SetActive(false);
        }
        textPower.text = partnerItem.score.ToString();
    }

    private void RefreshPropPart()
    {
        PropPackNew partnerPack = ObjectManager.mRole.GetSelfPackageByPartnerInfo(partnerItem, PartnerAwakePropAdd.Add, 0);
        int index = 0;
        List<object> listPropertys = UtilsProp.GetPropPack(partnerPack);
        for (int i = 0; i < listPropertys.Count; ++i)
        {
            BasePackInfo itemInfo = listPropertys[i] as BasePackInfo;
            if (listBaseProp != null)
            {
                listBaseProp[index].text = string.Format("{0}:{1}", TextManager.GetUIString(itemInfo.ValueName), itemInfo.ValueNum);
            }
            ++index;
            // The loop ends once index reaches 2, so only the first two properties are written,
            // each as a localized name:value pair. listBaseProp therefore needs at least two
            // entries.
            if (index > 1)
            {
                break;
            }
        }
    }

    private void RefreshGiftsPart()
    {
        // If the partner has more gift IDs than there are slots, no slot is refreshed at all; with
        // the default eight-entry gift array, Gifts needs at least eight children. Slots past the
        // gift count are cleared with an empty ID.
        if (partnerItem.gifts.Length > gifts.childCount) return;
        for (int i = 0; i < gifts.childCount; i++)
        {
            if (i < partnerItem.gifts.Length)
                RefreshGiftItem(gifts.GetChild(i).gameObject, partnerItem.gifts[i]);
            else
                RefreshGiftItem(gifts.GetChild(i).gameObject, string.Empty);
        }
    }

    private void RefreshGiftItem(GameObject item, string giftID)
    {
        // This local Icon belongs to the slot and hides the field of the same name, which
        // ShowGiftDetail uses for the popup's icon.
        Image imageIcon = FindChild<Image>(item, "Icon");
        imageIcon.gameObject.SetActive(!string.IsNullOrEmpty(giftID));
        PartnerGiftTpl tpl = TemplateManager.GetTemplateData<PartnerGiftData>().GetTpl(giftID);
        // An ID without a template stops here, so its icon and click handler are not bound; an
        // empty ID has already hidden the icon above.
        if (tpl == null)
            return;

        BindImage(imageIcon, ResourceDefine.IconItemPath + tpl.Icon);

        BindButton(item.GetComponent<Button>(), () =>
        {
            ShowGiftDetail(giftID);
        });
    }

    private void ShowGiftDetail(string giftID)
    {
        PartnerGiftTpl tpl = TemplateManager.GetTemplateData<PartnerGiftData>().GetTpl(giftID);
        giftDetailPanel.gameObject.SetActive(true);
        BindImage(imageIcon, ResourceDefine.IconItemPath + tpl.Icon);
        // The name and description text keys are the gift ID followed by Name or Desc.
        BindText(textGiftName, TextManager.GetNameString(tpl.GiftID + "Name"));
        BindText(textGiftDesc, TextManager.GetUIString(tpl.GiftID + "Desc"));
    }

    public void UpdataPartnerInfo(VarList args)
    {
        // The partner ID is set before parsing so that petInfo has it while it reads args.
        petInfo.CurLookPartnerID = queryPartnerID;
        petInfo.UpdataInfo(args, RefreshPetInfo);
    }

    private void RefreshPetInfo()
    {
        partnerItem = petInfo.PetVo;
        // Content appears only for a parsed item whose partner ID starts with pet; otherwise the
        // querying state stays visible.
        if (partnerItem != null && partnerItem.partnerID.StartsWith("pet"))
        {
            goQuery.SetActive(false);
            goMask.SetActive(true);
            CreatePartnerModel();
            RefreshBaseInfo();
            RefreshPropPart();
            RefreshGiftsPart();
        }
    }

    public void QueryInfo(MessageDefine.SNS_DATA_Em flag)
    {
        // No query is sent without a role name, and the request type sent is the rank-list pet
        // constant.
        if (!string.IsNullOrEmpty(queryRoleName))
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_SNS_DATA, (int)MessageDefine.SNS_DATA_Em.SNS_DATA_REQUEST_FORM_RANK_LIST_PET, WideStr.Make(queryRoleName));
        }
    }
}
