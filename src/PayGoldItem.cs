/*
 * Fills one recharge list entry from the pay-shop item passed as the first Open argument. The
 * template looked up by productId gives the icon, name and item flag. The item's own fields give
 * the price, bonus items, gold amount and purchase limits. Item-type entries show a name tag and a
 * go-to-buy label, and gold entries show bonus text and the gold count. When the template exists,
 * Open ends by binding the pay button to place an order for that product.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayGoldItem : SubPanelLogic
{
    GameObject additionObj;    //额外赠送
    Text additionalTxt;
    GameObject goldIcon;       //实得
    Text goldNumTxt;
    Text payMoneyTxt;
    UGUISprite icon;

    Button payBtn;

    protected override void OnInit()
    {
        base.OnInit();
        payBtn = gameObject.FindChild<Button>("RechargeBtn");
        additionObj = gameObject.FindChild("TagBgMiddle");
        additionalTxt = gameObject.FindChild<Text>("TagBgMiddle/AdditionalTxt");

        goldIcon = gameObject.FindChild("YuanBao/Icon");
        goldNumTxt = gameObject.FindChild<Text>("YuanBao/GoldNumTxt");

        payMoneyTxt = gameObject.FindChild<Text>("RechargeBtn/PayMoneyTxt");

        icon = gameObject.FindChild<UGUISprite>("RawImage");
    }

    public override void Open(params object[] args)
    {
        base.Open(args);
        var payItem = (MessageDefine.PayShopItem)args[0];

        PayShopClientTpl data = TemplateManager.GetTemplateData<PayShopClientData>().GetTemplate(payItem.productId);
        // Without a template, the method returns before changing any text or binding the pay
        // button.
        if (data == null)
        {
            return;
        }

        //金额图标
        if (icon.HasSprite(data.Icon))
        {
            icon.spriteName = data.Icon;
        }
        else
        {
            // Falls back to a fixed sprite name when the sprite component has no sprite by the
            // template's icon name.
            icon.spriteName = "yb01";
        }

        //如果道具类型显示标签
        if (data.IsItem == 1)
        {
            additionObj.gameObject.SetActive(true);

            additionalTxt.text = TextManager.GetNameString(data.Name);

            goldIcon.gameObject.SetActive(false);
            goldNumTxt.text = string.Format(TextManager.GetUIString("RechargePanel_Yuan"), payItem.itemPrice);

            payMoneyTxt.text = TextManager.GetUIString("RechargePanel_GotoBuy");
        }
        else
        {
            //首冲标签
            if (payItem.firstItems != null && payItem.firstItems.Count != 0 && payItem.allNum == 0)
            {
                string[] str = new string[payItem.firstItems.Count];

                for (int i = 0; i < payItem.firstItems.Count; i++)
                {
                    str[i] = string.Format("{0}{1}", payItem.firstItems[i].StackNumber, ObjectManager.mRole.GetName(payItem.firstItems[i].itemInfo));
                }

                additionalTxt.text = string.Format(TextManager.GetUIString("RechargePanel_FirstYuanBao"), string.Join(",", str));
                additionObj.gameObject.SetActive(true);
            }
            else if (payItem.giveItems != null && payItem.giveItems.Count != 0)
            {
                string[] str = new string[payItem.giveItems.Count];
                for (int i = 0; i < payItem.giveItems.Count; i++)
                {
                    str[i] = string.Format("{0}{1}", payItem.giveItems[i].StackNumber, ObjectManager.mRole.GetName(payItem.giveItems[i].itemInfo));
                }
                additionalTxt.text = string.Format(TextManager.GetUIString("RechargePanel_GiveYuanBao"), string.Join(",", str));
                additionObj.gameObject.SetActive(true);
            }
            else
            {
                additionObj.gameObject.SetActive(false);
            }

            goldIcon.gameObject.SetActive(true);
            // Only the first sub item's stack is shown as the gold amount, so subItems needs at
            // least one entry here.
            goldNumTxt.text = payItem.subItems[0].StackNumber.ToString();

            payMoneyTxt.text = string.Format(TextManager.GetUIString("RechargePanel_RechargeNum"), payItem.itemPrice);
        }

        //如果可购买按钮可点击，否则变灰
        if (payItem.totalBuyNum == 0 || (payItem.totalBuyNum != 0 && payItem.curBuyNum < payItem.totalBuyNum))
        {
            payBtn.interactable = true;
        }
        else
        {
            payBtn.interactable = false;
        }
    
        BindButton(payBtn, () =>
        {
            MessageHandler.OnLogicShopOrder(payItem.productId);

        });
    }
}
