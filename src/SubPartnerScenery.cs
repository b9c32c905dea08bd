/*
 * Shows the partner bond sub-panel. The left side holds the selected bond's name, description and
 * condition text, plus up to three bonus stats that depend on partner count. The right side is a
 * scrolling list of bond items popped from a prefab pool. On open it either rebinds the existing
 * items to the current bond templates or, when none are left, builds the pool, registers the
 * partner-record callback, fills the stat part and creates one item per bond, selecting the first.
 * Closing destroys the pool, removes the callback and closes and drops every item, so each close
 * is matched by a full rebuild on the next open.
 */
using System.Collections.Generic;
using Galletro.PropDefine;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 缘分子界面.
/// </summary>
public class SubPartnerScenery : PartnerPanelLogic
{
    /// <summary>
    /// Left-side texts for the selected bond, rewritten by RefreshLeftBondPart on every selection.
    /// </summary>
    Text textBondName;
    Text textBondDesc;
    Text textBondConditionDesc;

    /// <summary>
    /// Filled in child order from two container objects, so entry j of each list forms one stat
    /// row; RefreshPropPart writes by index into both.
    /// </summary>
    List<Text> listTextPropName;
    List<Text> listTextPropValue;

    GameObject propGo;

    Transform bondItemParent;

    /// <summary>
    /// Bond items keyed by bondID; while it is non-empty, OnOpen takes the rebind path instead of
    /// rebuilding.
    /// </summary>
    DictionaryEx<string, PartnerBondItem> dicBondItems;

    /// <summary>
    /// Item picked by the last SetSelectBondItem; it is told SetSelected(false) when another bond
    /// replaces it.
    /// </summary>
    PartnerBondItem curSelectGo;

    protected override void OnInit()
    {
        base.OnInit();

        dicBondItems = new DictionaryEx<string, PartnerBondItem>();

        // 初始化属性附加部分
        {
            listTextPropName = new List<Text>();
            listTextPropValue = new List<Text>();

            textBondName = gameObject.FindChild<Text>("Root/Left/BondName");
            textBondDesc = gameObject.FindChild<Text>("Root/Left/BondDesc");
            textBondConditionDesc = gameObject.FindChild<Text>("Root/Left/BondConditionDesc");

            propGo = gameObject.FindChild("Root/Left/PropPart");

            Transform temp = propGo.FindChild<Transform>("PropertyNameTextList");

            for (int i = 0; i < temp.childCount; i++)
            {
                listTextPropName.Add(temp.GetChild(i).GetComponent<Text>());
            }

            temp = propGo.FindChild<Transform>("PropertyValueTextList");

            for (int i = 0; i < temp.childCount; i++)
            {
                listTextPropValue.Add(temp.GetChild(i).GetComponent<Text>());
            }

            bondItemParent = gameObject.FindChild<Transform>("Root/Right/ScrollView/Viewport/Content");

            Button btnClose = gameObject.FindChild<Button>("CloseBtn");

            // The panel's own root Button hides the panel as well, the same as the close button.
            BindButton(gameObject.GetComponent<Button>(), Hide);

            BindButton(btnClose, Hide);

            Button btnHelp = gameObject.FindChild<Button>("BtnHelp");

            // Shows help under the key "PartnerHelpString1" through the parent panel, and does
            // nothing when the shared data or the panel is missing.
            BindButton(btnHelp, delegate
            {
                if (null != partnerPublicData)
                {
                    PartnerPanel pp = partnerPublicData.PartnerPanel;

                    if (null != pp)
                    {
                        pp.SetHelpText("PartnerHelpString1");
                    }
                }
            });
        }
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        // A reopen only rebinds existing items; the pool, callbacks and item list are built again
        // when no items are left from a previous close.
        if (IsOpened && dicBondItems.Count > 0)
        {
            RefreshUI();
        }
        else
        {
            FirstOpenUI();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();

        // The pool is destroyed on every close and recreated by CreatePool in the next
        // FirstOpenUI.
        ClearPool();

        // 暂时注销事件注册
        UnRegistCallBack();

        if (null != dicBondItems)
        {
            foreach (KeyValuePair<string, PartnerBondItem> kvp in dicBondItems)
            {
                kvp.Value.Close();
            }

            dicBondItems.Clear();
        }

        // Leaves the dictionary empty, so the next open runs FirstOpenUI again to rebuild the items.
        dicBondItems = new DictionaryEx<string, PartnerBondItem>();
    }

    /// <summary>
    /// The pool must exist before GenerateBondItems pops from it, so CreatePool comes first.
    /// </summary>
    void FirstOpenUI()
    {
        // 创建缘分item的池 PartnerSBond
        CreatePool();

        // 注册回调
        RegistCallBack();

        // 刷新属性附加模块
        RefreshPropPart();

        // 生成右半部缘分item
        GenerateBondItems();
    }

    /// <summary>
    /// Reopens only items whose bondID is still among the templates; templates without an item get
    /// none, and the selection is left as it was.
    /// </summary>
    void RefreshUI()
    {
        // 刷新右半部分 缘分item
        List<PartnerBondTpl> l = TemplateManager.GetTemplateData<PartnerBondData>().GetBonds();

        for (int i = 0; i < l.Count; i++)
        {
            if (dicBondItems.ContainsKey(l[i].bondID))
            {
                dicBondItems[l[i].bondID].Open(l[i]);
            }
        }
    }

    void GenerateBondItems()
    {
        PartnerBondItem bondItem = null;

        List<PartnerBondTpl> l = TemplateManager.GetTemplateData<PartnerBondData>().GetBonds();

        for (int i = 0; i < l.Count; i++)
        {
            // Each item is an instance of the BondItem prefab registered in CreatePool; the back
            // reference lets the item call SetSelectBondItem.
            bondItem = PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_PartnerPanelSBond).GetComponent<PartnerBondItem>();
            bondItem.Init();
            bondItem.subPartnerScenery = this;
            bondItem.Open(l[i]);
            bondItem.transform.AttachTo(bondItemParent);

            dicBondItems.Add(l[i].bondID, bondItem);
        }

        // The first template is selected so the left side has content as soon as the list appears.
        SetSelectBondItem(l[0]);
    }

    void RefreshLeftBondPart(PartnerBondTpl bond)
    {
        // 此羁绊已经拥有的羁绊起始等级和激活状态
        PartnerBondDataRecordItem pb = ObjectManager.mRole.partnerBondRecordData.GetPartnerBondItem(bond.bondID);

        // Defaults used when the role has no record for this bond: level 1, state 0. Both go to
        // ShowBondDesc to build the condition text.
        int level = 1;
        int state = 0;

        if (null != pb)
        {
            level = pb.BondLevel;
            state = pb.BondState;
        }

        BindText(textBondName, TextManager.GetNameString(bond.bondID));
        // The UI key is "BondDesc" joined with the bond id, e.g. id "3" reads "BondDesc3".
        BindText(textBondDesc, TextManager.GetUIString("BondDesc" + bond.bondID));

        BindText(textBondConditionDesc, ObjectManager.mRole.ShowBondDesc(bond.bondID, state, level));
    }

    void RefreshPropPart()
    {
        // The entry count of dicPartnerDataViewObject serves as the partner count; zero hides the
        // whole stat part.
        int count = Instance.Get<PartnerDataView>().dicPartnerDataViewObject.Count;
        if (0 == count)
        {
            propGo.SetActive(false);
        }
        else
        {
            propGo.SetActive(true);

            PropPack pp = new PropPack();
            ObjectManager.mRole.GetPartnerCountPackage(count, ref pp);

            int j = 0;

            // Rows follow the enumeration order of pp.mProps. The break fires once j reaches 3, so
            // at most rows 0 to 2 are written, and rows past the prop count keep their old text.
            foreach (var prop in pp.mProps)
            {
                listTextPropName[j].text = TextManager.GetUIString(prop.Key);
                listTextPropValue[j].text = prop.Value.ToString();
                j++;

                if (j > 2)
                {
                    break;
                }
            }
        }
    }

    void RegistCallBack()
    {
        if (null != partnerPublicData)
        {
            partnerPublicData.RegistPartnerRecordChangeCallBack(OnPartnerRecordChange);
        }
    }

    void UnRegistCallBack()
    {
        if (null != partnerPublicData)
        {
            partnerPublicData.RemovePartnerRecordChangeCallBack(OnPartnerRecordChange);
        }
    }

    /// <summary>
    /// Runs on partner-record changes while the panel is open; only the stat part is redrawn
    /// because the bonuses depend on the partner count.
    /// </summary>
    void OnPartnerRecordChange(params object[] args)
    {
        RefreshPropPart();
    }

    void CreatePool()
    {
        // The BondItem template under Content gets a PartnerBondItem component and becomes the
        // pool prefab; this AddComponent runs on every FirstOpenUI.
        GameObject pre = gameObject.FindChild("Root/Right/ScrollView/Viewport/Content/BondItem");
        pre.AddComponent<PartnerBondItem>();

        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_PartnerPanelSBond, pre);
    }

    void ClearPool()
    {
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_PartnerPanelSBond);
    }

    /// <summary>
    /// Ids with no item are ignored, leaving the selection and the left side unchanged.
    /// </summary>
    public void SetSelectBondItem(PartnerBondTpl data)
    {
        if (dicBondItems.ContainsKey(data.bondID))
        {
            if (curSelectGo != null)
            {
                curSelectGo.SetSelected(false);
            }

            curSelectGo = dicBondItems[data.bondID];

            RefreshLeftBondPart(data);
        }
    }
}
