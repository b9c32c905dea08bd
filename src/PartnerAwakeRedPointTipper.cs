/*
 * Parses every partner template's AwakenItems string during OnInit into a per-partner map of item
 * ID to required count. It also registers itself with the red-point manager under the partner
 * awaken kind. SetListeners hooks partner property and pack change callbacks and then forces a
 * refresh, and UnsetListeners removes the same two callbacks. OnEvaluate reads the partner view
 * list and ends with Update(false), so this node reports no red point from the shown evaluation.
 */
using System.Collections.Generic;
using System.Linq;
using RedPoint;
using System;
using UnityEngine;

public class PartnerAwakeRedPointTipper : RPTTreeNode
{
    public Action<List<string>> minePanelAction;

    /// <summary>
    /// The outer key is partnerID, the inner key an item ID and the value its parsed count; e.g.
    /// AwakenItems "X:3,Y:5" yields {X:3, Y:5}.
    /// </summary>
    Dictionary<string, Dictionary<string, int>> dicCount;

    protected override void OnInit()
    {
        funcType = CRoleObject.FuncType.Partner;

        ShowRed = false;

        dicCount = new Dictionary<string, Dictionary<string, int>>();

        Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.PartnerAwakeRedPointTipper, this);

        var allPartners = TemplateManager.GetTemplateData<PartnerMainData>().data;

        for (int i = 0; i < allPartners.Length; i++)
        {
            // Entries are comma separated, each written as "itemID:count"; an entry without a
            // colon splits into fewer than two parts and is skipped below.
            string[] itemPairs = allPartners[i].AwakenItems.Split(new char[] {','});

            for (int j = 0; j < itemPairs.Length; j++)
            {
                string[] itemAndCount = itemPairs[j].Split(new char[] { ':' });
                if (itemAndCount.Length < 2)
                    continue;

                if (!dicCount.ContainsKey(allPartners[i].partnerID))
                {
                    var dic = new Dictionary<string, int>();
                    dic.Add(itemAndCount[0], UtilTools.IntParse(itemAndCount[1]));
                    dicCount.Add(allPartners[i].partnerID, dic);
                }
                else
                {
                    // A partnerID seen again extends its existing inner map, and Dictionary.Add
                    // throws if the same item ID repeats for one partner.
                    dicCount[allPartners[i].partnerID].Add(itemAndCount[0], UtilTools.IntParse(itemAndCount[1]));
                }
            }
        }
    }

    protected override void SetListeners()
    {
        ObjectManager.mRole.RegistOnPartnerPropChangeCallBack(OnPartnerViewPropChage);
        ObjectManager.mRole.AddPackDataUpdataCallBack(OnPackDataChange);
        // The refresh is forced right after hooking the callbacks, so the node is evaluated once
        // without waiting for a change event.
        ForceRefresh();
    }

    protected override void OnEvaluate()
    {
        var listPvo = Instance.Get<PartnerDataView>().dicPartnerDataViewObject.Values.ToList();

        for (int j = 0; j < listPvo.Count; j++)
        {
        }
        Update(false);
    }

    protected override void OnRefreshPanel()
    {
    }

    void OnPackDataChange(UpdataType updataType, string obj_index, string name)
    {
        PackDataViewBaseItem item = Instance.Get<PackageDataView>().GetPackItemByIndex(UtilTools.IntParse(obj_index));
        if (item != null)
        {
            if (item.itemInfo.strID.StartsWith("Item883"))
            {

            }
        }
    }

    protected override void UnsetListeners()
    {
        ObjectManager.mRole.UnRegistOnPartnerPropChangeCallBack(OnPartnerViewPropChage);
        ObjectManager.mRole.RemovePackDataUpdataCallBack(OnPackDataChange);
    }

    private void OnPartnerViewPropChage(params object[] args)
    {

    }
}
