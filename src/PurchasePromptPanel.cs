/*
 * Quantity picker for a purchase paid in gold. OnOpen receives a description key, a unit price, a
 * minimum, a maximum and a callback, then starts the count at the minimum. The step buttons move
 * the count within those bounds, and RefreshPrice shows the count and the total. Confirm checks
 * that the role has enough gold for count times price; only then is the callback given the count
 * and the panel closed.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class PurchasePromptPanel:PanelLogic
{
    private Text des;
    private Button minuBtn;
    private Button addBtn;
    private Button addTenBtn;
    private Button minuTenBtn;
    private Text cost;
    private Button confirmBtn;
    /// <summary>
    /// actionCallBack, basePrice, minNum and maxNum are set by OnOpen. num is the chosen count, and
    /// every step handler keeps it between minNum and maxNum.
    /// </summary>
    Action<int> actionCallBack;
    private Text showNum;
    int basePrice;
    int num;
    int minNum;
    int maxNum;

    private Button closeBtn;
    public PurchasePromptPanel(string name) : base("PurchasePromptPanel")
    {

    }

    protected override void OnInit()
    {
        num = 1;
        base.OnInit();
        des = gameObject.FindChild<Text>("desc");
        minuBtn = gameObject.FindChild<Button>("btnSubCount");
        addBtn = gameObject.FindChild<Button>("btnAddCount");
        addTenBtn = gameObject.FindChild<Button>("btnAddTen");
        minuTenBtn = gameObject.FindChild<Button>("btnSubTen");
        cost = gameObject.FindChild<Text>("Price");
        confirmBtn = gameObject.FindChild<Button>("sure");
        showNum = gameObject.FindChild<Text>("textBuyCount");
        closeBtn = gameObject.FindChild<Button>("CloseBtn");

        // Single steps do nothing at a bound rather than going past it.
        BindButton(minuBtn, delegate
        {
            if (num > minNum)
            {
                num--;
                RefreshPrice();
            }
        }, UIBase.ButtonAniType.shake);

        BindButton(addBtn, delegate
        {
            if (num < maxNum)
            {
                num++;
                RefreshPrice();
            }
        }, UIBase.ButtonAniType.shake);


        // Ten-steps clamp at the bound. For example, with max 15 and count 8 the count becomes 15,
        // not 18.
        BindButton(addTenBtn, delegate
        {
            if (num + 10 > maxNum)
            {
                num = maxNum;
            }
            else
            {
                num += 10;
            }
            RefreshPrice();
        }, UIBase.ButtonAniType.shake);

        BindButton(minuTenBtn, delegate
        {
            if (num - 10 < minNum)
            {
                num = minNum;
            }
            else
            {
                num -= 10;
            }

            RefreshPrice();
        }, UIBase.ButtonAniType.shake);


        BindButton(confirmBtn, delegate
        {
            // The total is num times basePrice in int arithmetic. If gold is short, the panel
            // stays open and the callback is not called.
            if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, num * basePrice, true))
            {
                if (actionCallBack != null)
                {
                    actionCallBack(num);
                }

                HideSelf();
            }
        }, UIBase.ButtonAniType.shake);

        BindButton(closeBtn, delegate
        {
            HideSelf();
        }, UIBase.ButtonAniType.shake);

    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // The parameter order is fixed: description key, unit price, minimum, maximum, callback.
        // Positions 1 to 3 are cast straight to int.
        string desc=showParams[0] as string;
        basePrice =(int)showParams[1];
        minNum=(int)showParams[2];
        maxNum=(int)showParams[3];
        actionCallBack = showParams[4] as System.Action<int>;
        des.text = TextManager.GetUIString(desc);
        // The count is reset to the minimum on each open, so an earlier choice does not carry
        // over.
        num = minNum;
        RefreshPrice();
    }
    void RefreshPrice()
    {
        showNum.text = num.ToString();
        cost.text = (num * basePrice).ToString();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
    }

}
