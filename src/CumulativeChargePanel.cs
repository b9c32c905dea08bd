/*
 * Shows the cumulative-recharge reward panel: one row per reward tier of welfare activity 8, with
 * a claim button, the amount recharged so far and how much is left to reach the next tier. OnInit
 * subscribes to the award-list reply and requests the list. Each reply for id 8 rebuilds the rows
 * and the recharge text. Any record change of type 8 rebuilds the rows only. Rows and their pooled
 * item views are tracked in two lists so every rebuild and OnClose can tear down the previous set
 * first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class CumulativeChargePanel : PanelLogic
{
    #region 定义
    private Button closeBtn, bgCloseBtn;
    private Transform prefabContainer;
    private GameObject prefab;
    private Button chargeBtn;
    /// <summary>
    /// Reward tiers of the latest reply for id 8; each entry's name is parsed as the recharge
    /// threshold of that tier.
    /// </summary>
    private List<WelfareAward> awardList;
    private List<GameObject> prefabList;
    private List<GameObject> itemPrefabList;
    private Text haveCharge;
    private Text nextCharge;
    #endregion

    #region 初始化
    public CumulativeChargePanel(string name)
        : base("CumulativeChargePanel") { }

    protected override void OnInit()
    {
        // The lists are created before base.OnInit, so they already exist if any callback
        // registered below fires during setup.
        awardList = new List<WelfareAward>();
        prefabList = new List<GameObject>();
        itemPrefabList = new List<GameObject>();
        base.OnInit();
        haveCharge = gameObject.FindChild<Text>("HasRechargeNum");
        nextCharge = gameObject.FindChild<Text>("nextCharge");
        closeBtn = gameObject.FindChild<Button>("CloseBtn");
        bgCloseBtn = gameObject.FindChild<Button>("bgCloseBtn");
        prefab = gameObject.FindChild("prefab");
        prefabContainer = gameObject.FindChild<Transform>("prefabContainer");
        chargeBtn = gameObject.FindChild<Button>("chargeBtn");
        BindButton(bgCloseBtn, HideSelf);

        BindButton(chargeBtn, () =>
        {
            HideSelf();
            UIManager.CreatePanel<PayShoppingPanel>(true, ShopPanelTab.Charge);
        });

        BindButton(closeBtn, HideSelf);
        // Subscribing before the request below means the reply for id 8 reaches
        // ShowActivityAwardCallBack; OnClose removes this handler and the state callback.
        MessageHandler.ShowActivityAwardCallBack += ShowActivityAwardCallBack;
        ShowActivityListCallBack();
        ObjectManager.mRole.dynamicActivityRecordData.RegistStateChangedCallBack(BtnStateChangedCallBack);
    }
    private void ShowActivityListCallBack()
    {
        MessageHandler.OnLogicRequestWelfareState(8);
    }

    private void ShowActivityAwardCallBack(WelfareInfo obj)
    {
        // The reply event carries every welfare activity, so replies for other ids are ignored.
        if (obj.ID == 8)
        {
            awardList = obj.awardList;
            ShowSelectWelfare();
            ShowChargeInfo();
        }
    }
    /// <summary>
    /// 角色状态改变的回调
    /// </summary>
    /// <param name="args"></param>
    void BtnStateChangedCallBack(params object[] args)
    {
        // The record key is expected as "<type>_..." and only the part before the first underscore
        // is parsed; for example "8_3" gives 8. A non-numeric prefix makes int.Parse throw.
        var recordStr = args[0] as string;
        var type = int.Parse(recordStr.Split('_')[0]);
        if (type != 8)
        {
            return;
        }
        // Only award states change here, so the rows are rebuilt but the recharge totals are not
        // recomputed.
        ShowSelectWelfare();
    }

    private void ShowChargeInfo()
    {
        nextCharge.gameObject.SetActive(ObjectManager.mRole.TotalPay < GameConfigManager.GetIntVal("MaxPay"));
        // Starts high and keeps the lowest threshold among tiers in state 1. Example: thresholds
        // 100, 500, 1000 with states 2, 1, 1 give 500, and TotalPay 300 shows 200 still needed. If
        // no tier is in state 1 it stays 100000, and when the difference is zero or negative the
        // text falls back to the "MinPay" config value.
        int nextChargeNum = 100000;
        for (int i = 0; i < awardList.Count; i++)
        {
            int threshold = int.Parse(awardList[i].name);
            int state = ObjectManager.mRole.dynamicActivityRecordData.GetAwardState(8, awardList[i].ID);
            if (state == 1 && nextChargeNum >= threshold)
            {
                nextChargeNum = threshold;
            }
        }
        haveCharge.text = string.Format(TextManager.GetUIString("HaveChargeMoney"), ObjectManager.mRole.TotalPay);
        nextCharge.text = string.Format(TextManager.GetUIString("NextChargeMoney"), (nextChargeNum - ObjectManager.mRole.TotalPay) > 0 ? (nextChargeNum - ObjectManager.mRole.TotalPay) : GameConfigManager.GetIntVal("MinPay"));
    }

    #endregion
    private void RecyclePrefab()
    {
        // Item views go back to the pool before the rows that hold them are destroyed, and both
        // lists are emptied so the next rebuild starts from nothing.
        for (int i = 0; i < itemPrefabList.Count; i++)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, itemPrefabList[i]);
        }
        itemPrefabList.Clear();
        for (int i = 0; i < prefabList.Count; i++)
        {
            DestroyUtils.GameDestory(prefabList[i]);
        }
        prefabList.Clear();
    }
    private void ShowSelectWelfare()
    {
        Debug.Log("ShowSelectWelfare:");
        RecyclePrefab();
        // Each row is a fresh copy of the inactive template "prefab" under prefabContainer. At
        // most one of GetBtn, HasGetBtn and NotReached is shown, chosen by award state 3, 2 or 1.
        for (int i = 0; i < awardList.Count; i++)
        {
            GameObject obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
            obj.SetActive(true);
            obj.transform.AttachTo(prefabContainer);
            Debug.Log("line:113");
            Text desc = obj.FindChild<Text>("desc");
            desc.text = string.Format(TextManager.GetUIString("CummuteCharge"), awardList[i].name);
            int state = ObjectManager.mRole.dynamicActivityRecordData.GetAwardState(8, awardList[i].ID);
            Debug.Log("line:117");
            Button getBtn = obj.FindChild<Button>("GetBtn");
            getBtn.gameObject.SetActive(state == 3);
            // Copying i gives each click handler its own index; the shared loop variable would
            // otherwise send every claim for the same tier.
            int temp = i;
            BindButton(getBtn, () =>
            {
                MessageHandler.OnLogicRequestGetWelfareAward(8, awardList[temp].ID);
            });
            GameObject haveGet = obj.FindChild("HasGetBtn");
            haveGet.SetActive(state == 2);
            GameObject canNotGet = obj.FindChild("NotReached");
            canNotGet.SetActive(state == 1);
            Transform container = obj.FindChild<Transform>("Awards");
            List<PackDataViewBaseItem> items = AwardManager.ConvertToList(awardList[i].awardItems);
            Debug.Log("line:134");
            for (int j = 0; j < items.Count; j++)
            {
                NormalItem item = UIManager.CreateNormalItem(items[j].itemInfo, items[j].StackNumber, null);
                item.transform.AttachTo(container);
                itemPrefabList.Add(item.gameObject);
            }
            Debug.Log("line:141");

            prefabList.Add(obj);
        }
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        RecyclePrefab();
        MessageHandler.ShowActivityAwardCallBack -= ShowActivityAwardCallBack;
        ObjectManager.mRole.dynamicActivityRecordData.UnRegistStateChangedCallBack(BtnStateChangedCallBack);
    }
}
