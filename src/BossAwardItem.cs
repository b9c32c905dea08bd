/*
 * Fills one boss award row: the award's description goes into a text label, and each item in the
 * award becomes a pooled NormalItem placed under the award container with a tip enabled. OnOpen
 * creates the items and records their GameObjects. OnClose hands each recorded object back to the
 * same pool and empties the record.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossAwardItem : SubPanelLogic
{
    UnityEngine.UI.Text des;
    Transform awardContainer;

    /// <summary>
    /// Holds every pooled item created by OnOpen so that OnClose can recycle each one under the
    /// same pool key; clearing it afterwards stops the next close from returning objects twice.
    /// </summary>
    List<GameObject> normalItemList;

    protected override void OnInit()
    {
        normalItemList = new List<GameObject>();
        des = gameObject.FindChild<UnityEngine.UI.Text>("awardDes");
        awardContainer = gameObject.FindChild<Transform>("awardContainer");
    }

    protected override void OnOpen(params object[] showParams)
    {
        // A null parameter array leaves the row unchanged; otherwise the first element is read as
        // the BossAward.
        if(showParams == null)
            return;
        BossAward award = showParams[0] as BossAward;
        des.text = TextManager.GetUIString(award.AwardDes);
        List<PackDataViewBaseItem> list = AwardManager.ConvertToList(award.Award);
        for (int i = 0; i < list.Count; i++)
        {
            NormalItem item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            NormalItem.NormalItemParam param = new NormalItem.NormalItemParam();
            param.itemInfo = list[i].itemInfo;
            param.num = list[i].StackNumber;
            param.showTip = true;
            item.gameObject.SetActive(true);
            item.transform.AttachTo(awardContainer, true);
            item.Open(param);
            normalItemList.Add(item.gameObject);
        }
    }

    protected override void OnClose()
    {
        des = null;
        awardContainer = null;
        for (int i = 0; i < normalItemList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItemList[i]);
        }
        normalItemList.Clear();
    }
}
