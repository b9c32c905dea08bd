/*
 * Shows one partner bond entry: the bond name, its activation level, and a portrait slot for each
 * partner in the bond. OnOpen expects a PartnerBondTpl at index 0 and rebuilds the entry from the
 * role's bond and partner records through RefreshUI. Clicking reports the bond to
 * subPartnerScenery and turns on the selected marker. OnClose returns the GameObject to the prefab
 * pool.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 美人谱item
/// </summary>
public class PartnerBondItem : SubPanelLogic
{
    private GameObject selectGo;
    private GameObject activeGo;

    private Text textBondName;
    private Text textBondLevel;

    private Transform bondItems;

    private PartnerBondTpl data;

    public SubPartnerScenery subPartnerScenery;

    protected override void OnInit()
    {
        base.OnInit();

        textBondName = gameObject.FindChild<Text>("Layer1/Name");
        textBondLevel = gameObject.FindChild<Text>("Layer1/Level");
        selectGo = gameObject.FindChild("Selected");
        activeGo = gameObject.FindChild("ActivationBg");
        bondItems = gameObject.FindChild<Transform>("Layer1/Layer2");

        // The root button is bound once at init, so a pooled entry that is reopened keeps the same
        // click handler.
        BindButton(gameObject.GetComponent<Button>(), OnClickSelft);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // args must be non-empty; the "as" cast yields null for another type, which then fails on
        // data.bondID in RefreshUI.
        data = args[0] as PartnerBondTpl;
        RefreshUI();
    }

    protected override void OnClose()
    {
        base.OnClose();
        // Returns the instance to the pool after base cleanup; the object must not be used after
        // closing.
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerPanelSBond, gameObject);
    }

    void RefreshUI()
    {
        PartnerBondDataRecordItem item= ObjectManager.mRole.partnerBondRecordData.GetPartnerBondItem(data.bondID);

        BindText(textBondName, TextManager.GetNameString(data.bondID));
        // Only a record whose state is Get shows its level and activation background. No record,
        // or any other state, shows the unactivated text.
        if (item == null)
        {
            BindText(textBondLevel, TextManager.GetUIString("RolePanel_BondState_0"));
            activeGo.SetActive(false);
        }
        else if (item.BondState == (int)BondStateEnum.Get)
        {
            BindText(textBondLevel, string.Format(TextManager.GetUIString("CreateRoleLv"), item.BondLevel));
            activeGo.SetActive(true);
        }
        else
        {
            BindText(textBondLevel, TextManager.GetUIString("RolePanel_BondState_0"));
            activeGo.SetActive(false);
        }


        GameObject itemGo=null;

        // Loops over the child slots, not the partner IDs. With 4 slots and 3 IDs, slot 3 is
        // hidden. A partner with no record in partnerRecordDate also hides its slot.
        for (int i = 0; i < bondItems.childCount; i++)
        {
            itemGo = bondItems.GetChild(i).gameObject;
            if (i < data.bondPetArray.Length)
            {
                if (ObjectManager.mRole.partnerRecordDate.GetPartnerDataRecordItem(data.bondPetArray[i])==null)
                {
                    itemGo.SetActive(false);
                }
                else
                {
                    itemGo.SetActive(true);
                    PartnerMainTpl tpl = TemplateManager.GetTemplateData<PartnerMainData>().GetPartnerDataByID(data.bondPetArray[i]);
                    UGUISprite image = itemGo.FindChild<UGUISprite>("RoleImageMask/RoleImage");
                    // Portrait sprites are named by partnerID.
                    image.spriteName = tpl.partnerID;

                    if (Instance.Get<PartnerDataView>().dicPartnerDataViewObject.ContainsKey(tpl.partnerID))
                    {
                        // Owned partners take a colour key of the "ColorLevel" string plus the
                        // item's colour level plus one; level 2 gives suffix 3. Unowned partners
                        // use suffix 1 and a fully transparent portrait.
                        BindText(itemGo.FindChild<Text>("RoleName"), string.Format(TextManager.GetUIString(UtilTools.StringBuilder(TextManager.GetUIString("ColorLevel"), UtilsProp.GetItemInfo(tpl.activeItemID).iColorLevel + 1)), TextManager.GetNameString(tpl.partnerName)));

                        image.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    }
                    else
                    {
                        BindText(itemGo.FindChild<Text>("RoleName"), string.Format(TextManager.GetUIString(UtilTools.StringBuilder(TextManager.GetUIString("ColorLevel"), 1)), TextManager.GetNameString(tpl.partnerName)));

                        image.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                    }
                }
            }
            else
            {
                itemGo.SetActive(false);
            }
        }
    }

    void OnClickSelft()
    {
        if (subPartnerScenery != null)
        {
            // A null scenery still shows the marker; only this entry's marker is changed here,
            // while SetSelected sets it either way.
            subPartnerScenery.SetSelectBondItem(data);
        }
        selectGo.SetActive(true);
    }

    public void SetSelected(bool b)
    {
        selectGo.SetActive(b);
    }
}
