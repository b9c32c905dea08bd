/*
 * Shows the life sub-panel: the selected partner's description, whose box a button toggles, and a
 * list of bond entries built from the partner's template. Opening registers choose-partner and
 * bond-record callbacks and refreshes; closing returns the pooled bond objects and unregisters.
 * RefreshBond pops one entry per bond, adds an icon for each member the role owns and keys the
 * entry by bond ID. It then applies the role's bond records through RefreshBondUI, which sets the
 * level text, the description and the activation background. Later bond-record events reuse
 * RefreshBondUI for a single bond.
 */
using System.Collections.Generic;
using Logic.View;
using ProtoMsg;
using SG;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 生平界面
/// </summary>
public class SubPartnerLife : PartnerPanelLogic {
    #region Intance

    private Text textLifeDesc;

    private Transform bondParent;
    /// <summary>
    /// Bond entry objects keyed by bond ID; filled by RefreshBond, read by RefreshBondUI and
    /// UpdateBondItemColor, and emptied by DestroyBondDicItem.
    /// </summary>
    private DictionaryEx<string, GameObject> dicRoleShowBondItem;

    #endregion

    #region FrameWork

    protected override void OnInit() {
        base.OnInit();

        dicRoleShowBondItem = new DictionaryEx<string, GameObject>();

        textLifeDesc = gameObject.FindChild<Text>("Tips/Text");

        bondParent = gameObject.FindChild<Transform>("Bond/Scroll View/Viewport/BondList");
        // Toggles the parent of the description text, so the whole tips box shows or hides, not
        // just the text.
        BindButton(gameObject.FindChild<Button>("ShengPingBtn"), () => {
                    textLifeDesc.transform.parent.gameObject.SetActive(!textLifeDesc.transform.parent.gameObject.activeSelf);
                }, UIBase.ButtonAniType.shake);
    }

    protected override void OnOpen(params object[] args) {
        base.OnOpen(args);
        FirstOpenUI();
    }
    protected override void OnClose() {
        base.OnClose();
        DestroyBondDicItem();
        UnRegistCallBack();
    }

    #endregion

    #region
    /// <summary>
    /// Callbacks are registered before the first refresh, so a partner switch or bond change while
    /// open redraws the panel.
    /// </summary>
    private void FirstOpenUI() {
        RegistCallBack();
        RefreshUI();
    }

   
    private void RefreshUI() {
        PartnerRecordItem serverData = partnerPublicData.CurSelectPartnerData;
        // With no partner selected nothing is redrawn, and the existing bond entries stay as they
        // were.
        if (serverData != null) {
            //性格 属性 描述
            RefreshLifeDesc();
            //激活的宝宝羁绊
            RefreshBond();
        }
    }

   
    /// <summary>
    /// 生平
    /// </summary>
    private void RefreshLifeDesc() {
        PartnerRecordItem serverData = partnerPublicData.CurSelectPartnerData;
        if (serverData != null) {
            // The description text key is "Desc" followed by the partner id.
            BindText(textLifeDesc, TextManager.GetNameString("Desc" + serverData.id));
        }
    }



    /// <summary>
    /// 展示的情侣相关
    /// </summary>
    private void RefreshBond()
    {
        PartnerRecordItem serverData = partnerPublicData.CurSelectPartnerData;
        if (serverData != null)
        {
            GameObject recourdGo = null;
            GameObject itemGo = null;
            int i = 0;
            // Entries built for the previous partner go back to the pool before the new list is
            // built.
            DestroyBondDicItem();
            List<PartnerBondTpl> bondInfoList = GetBondInfoListByPetID(serverData.id);
            if (bondInfoList.Count > 0)
            {
                for (i = 0; i < bondInfoList.Count; i++)
                {
                    // Each entry starts with the level-0 text, the level-1 description and the
                    // activation background hidden; a matching bond record overwrites these later
                    // in this method.
                    recourdGo = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerPanelBondItems);
                    BindText(recourdGo.FindChild<Text>("Layer1/Name"), TextManager.GetNameString(bondInfoList[i].bondID));
                    BindText(recourdGo.FindChild<Text>("Layer1/Level"), TextManager.GetString("RolePanel_BondState_0"));
                    BindText(recourdGo.FindChild<Text>("Layer3/BondDesc"), ObjectManager.mRole.ShowBondDesc(bondInfoList[i].bondID, 1));
                    recourdGo.FindChild("ActivationBg").SetActive(false);
                    for (int j = 0; j < bondInfoList[i].bondPetArray.Length; j++)
                    {
                        //获取服务器数据
                        if (ObjectManager.mRole.partnerRecordDate.GetPartnerDataRecordItem(bondInfoList[i].bondPetArray[j]) == null)
                        {
                            continue;
                        }
                        // Reached only for members with a record in the role's partner data, so an
                        // entry gets icons only for partners the role has.
                        itemGo = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerPanelBondItem);
                        PartnerMainTpl partnerMainTpl = TemplateManager.GetTemplateData<PartnerMainData>().GetTemplate(bondInfoList[i].bondPetArray[j]);
                        string colorName = partnerMainTpl.activeItemID;
                        // Members with a view object use their item's iColorLevel plus 1 as the
                        // color level, others use 1. For example, iColorLevel 2 appends 3 to the
                        // localized "ColorLevel" string, and that key's text formats the partner
                        // name.
                        if (Instance.Get<PartnerDataView>().dicPartnerDataViewObject.ContainsKey(bondInfoList[i].bondPetArray[j]))
                        {
                            BindText(this.gameObject.FindChild<Text>("RoleName", itemGo), string.Format(TextManager.GetUIString(UtilTools.StringBuilder(TextManager.GetUIString("ColorLevel"), UtilsProp.GetItemInfo(colorName).iColorLevel+1)), TextManager.GetNameString(partnerMainTpl.partnerName)));
                            itemGo.gameObject.FindChild<UGUISprite>("RoleImageMask/RoleImage").spriteName = partnerMainTpl.partnerID;
                        }
                        else
                        {
                            BindText(this.gameObject.FindChild<Text>("RoleName", itemGo), string.Format(TextManager.GetUIString(UtilTools.StringBuilder(TextManager.GetUIString("ColorLevel"), 1)), TextManager.GetNameString(partnerMainTpl.partnerName)));
                            itemGo.gameObject.FindChild<UGUISprite>("RoleImageMask/RoleImage").spriteName = partnerMainTpl.partnerID;
                        }
                        BindImage(this.gameObject.FindChild<Image>("BG", itemGo), ObjectManager.mRole.GeneratePartnerFrameStrSquare(colorName));
                        // The icon is named after the partner ID, so UpdateBondItemColor can find
                        // its name text at "Layer1/Layer2/<id>/RoleName".
                        itemGo.name = partnerMainTpl.partnerID;
                        itemGo.transform.AttachTo(this.gameObject.FindChild<Transform>("Layer1/Layer2", recourdGo));
                        itemGo.SetActive(true);
                    }
                    recourdGo.transform.AttachTo(bondParent);
                    recourdGo.SetActive(true);
                    // The entry is stored even when it got no member icons.
                    dicRoleShowBondItem.Add(bondInfoList[i].bondID, recourdGo);
                }

            }

            //根据传过来的激活情侣信息 进行激活检测并标记展示
            List<PartnerBondDataRecordItem> petBondRecordList = ObjectManager.mRole.partnerBondRecordData.GetPartnerDataRecordList();
            // Every bond record the role holds is applied; RefreshBondUI ignores bond IDs that
            // have no entry for this partner.
            if (petBondRecordList.Count > 0)
            {
                PartnerBondDataRecordItem tempItem = new PartnerBondDataRecordItem();
                for (i = 0; i < petBondRecordList.Count; i++)
                {
                    tempItem = petBondRecordList[i];
                    RefreshBondUI(tempItem.BondState == 1, tempItem.BondID, tempItem.BondLevel);
                }
            }
        }
    }

    #region 刷新Bond
    /// <summary>
    /// 刷新宝宝情侣状态
    /// </summary>
    /// <param name="isActive"></param>
    /// <param name="BondID"></param>
    /// <param name="petBondLevel"></param>
    public void RefreshBondUI(bool isActive, string BondID, int petBondLevel)
    {
        // Does nothing for a bond ID without an entry. Otherwise it updates the level and
        // description text, then shows the activation background only when isActive is true.
        if (dicRoleShowBondItem.ContainsKey(BondID))
        {
            RefreshShowBondUI(BondID, petBondLevel);

            if (isActive)//1 就激活 对应左右对应位置
            {
                dicRoleShowBondItem[BondID].FindChild("ActivationBg").SetActive(true);
            }
            else
            {
                dicRoleShowBondItem[BondID].FindChild("ActivationBg").SetActive(false);
            }
        }
    }

    /// <summary>
    /// 刷新英雄展示情侣界面
    /// </summary>
    /// <param name="BondID"></param>
    /// <param name="BondLevel"></param>
    private void RefreshShowBondUI(string BondID, int BondLevel)
    {
        PartnerRecordItem serverData = partnerPublicData.CurSelectPartnerData;
        if (serverData != null)
        {
            // Level 0 shows the state-0 text with the base description. A higher level shows the
            // level prefix plus the number, for example the prefix text followed by 2, with the
            // added-effect description for that level.
            if (BondLevel == 0)
            {
                BindText(gameObject.FindChild<Text>("Layer1/Level", dicRoleShowBondItem[BondID]), TextManager.GetString("RolePanel_BondState_0"));
                BindText(gameObject.FindChild<Text>("Layer3/BondDesc", dicRoleShowBondItem[BondID]), ObjectManager.mRole.ShowBondDesc(BondID, BondLevel));
            }
            else
            {
                BindText(gameObject.FindChild<Text>("Layer1/Level", dicRoleShowBondItem[BondID]), TextManager.GetString("MountPanel_LevelHead") + BondLevel);
                BindText(gameObject.FindChild<Text>("Layer3/BondDesc", dicRoleShowBondItem[BondID]), ObjectManager.mRole.ShowBondAddDesc(BondID, BondLevel));
            }
        }
    }
    #endregion

    /// <summary>
    /// 清除
    /// </summary>
    private void DestroyBondDicItem()
    {
        GameObject itemGo = null;
        // For each entry, returns every member icon under Layer1/Layer2 to the icon pool, then the
        // entry itself to the entry pool, and finally empties the dictionary.
        foreach (var item in dicRoleShowBondItem)
        {
            for (int i = 0; i < item.Value.FindChild<Transform>("Layer1/Layer2").childCount; i--, i++)
            {
                itemGo=item.Value.FindChild<Transform>("Layer1/Layer2").GetChild(i).gameObject;
                PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerPanelBondItem, itemGo);
            }
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerPanelBondItems, item.Value);
        }        
        dicRoleShowBondItem.Clear();
    }


    /// <summary>
    /// 改变激活生平的颜色
    /// </summary>
    /// <param name="bondID"></param>
    private void UpdateBondItemColor(string bondID)
    {
        // Rewrites the name of each owned member of the bond with the activated format and the
        // role's partner color name. It expects the bond's entry to exist in dicRoleShowBondItem.
        PartnerBondTpl bondTpl = TemplateManager.GetTemplateData<PartnerBondData>().GetBondInfoByBondID(bondID);
        for (int i = 0; i < bondTpl.bondPetArray.Length; i++)
        {
            //获取服务器数据
            if (Instance.Get<PartnerDataView>().dicPartnerDataViewObject.ContainsKey(bondTpl.bondPetArray[i]))
            {
                Text nameText = dicRoleShowBondItem[bondID].gameObject.FindChild<Text>("Layer1/Layer2/" + bondTpl.bondPetArray[i] + "/RoleName");
                BindText(nameText, string.Format(TextManager.GetUIString("RolePanel_Bond_isActivated"), ObjectManager.mRole.GetPartnerColorName(bondTpl.bondPetArray[i]),
                    TextManager.GetNameString(TemplateManager.GetTemplateData<PartnerMainData>().GetPartnerDataByID(bondTpl.bondPetArray[i]).partnerName)));
            }
        }
    }

    #endregion

    #region EventRegist
    /// <summary>
    /// Registration is skipped while partnerPublicData is null, and UnRegistCallBack checks the
    /// same way.
    /// </summary>
    private void RegistCallBack()
    {
        if (partnerPublicData != null) {
            partnerPublicData.RegistChoosePartnerCallBack(OnChoosePartner);
            partnerPublicData.RegistPartnerBondRecordChangeCallBack(OnPartnerBondRecord);
        }
    }

    private void UnRegistCallBack() {
        if (partnerPublicData != null) {
            partnerPublicData.RemoveChoosePartnerCallBack(OnChoosePartner);
            partnerPublicData.RemovePartnerBondRecordChangeCallBack(OnPartnerBondRecord);
        }
    }

    private void OnChoosePartner(params object[] args) {
        RefreshUI();
    }

    private void OnPartnerBondRecord(params object[] args) {
        PartnerRecordItem serverData = partnerPublicData.CurSelectPartnerData;
        // A bond change is applied only while the selected partner's state is PS_HOUSE; args[0] is
        // expected to be a PartnerBondDataRecordItem.
        if (serverData != null && serverData.state == (int)PetInfo.PET_STATE.PS_HOUSE) {
            PartnerBondDataRecordItem petBondRecord = args[0] as PartnerBondDataRecordItem;
            RefreshBondUI(petBondRecord.BondState == 1, petBondRecord.BondID, petBondRecord.BondLevel);
        }
    }
    #endregion


    /// <summary>
    /// Returns the bond templates in the partner's bondArray order, or an empty list when bondArray
    /// is null or empty. It returns null when the template data is missing or has no template for
    /// PetID.
    /// </summary>
    private List<PartnerBondTpl> GetBondInfoListByPetID(string PetID)
    {
        PartnerMainData partnerMainData = TemplateManager.GetTemplateData<PartnerMainData>();
        if (partnerMainData != null && partnerMainData.HasTemplate(PetID))
        {
            List<PartnerBondTpl> BondInfolist = new List<PartnerBondTpl>();
            string[] bondArray = partnerMainData.GetTemplate(PetID).bondArray;
            if (bondArray != null && bondArray.Length > 0)
            {
                for (int i = 0; i < bondArray.Length; i++)
                {
                    PartnerBondTpl bondTpl = TemplateManager.GetTemplateData<PartnerBondData>().GetBondInfoByBondID(bondArray[i]);
                    BondInfolist.Add(bondTpl);

                }
            }
            return BondInfolist;
        }
        return null;
    }
}
