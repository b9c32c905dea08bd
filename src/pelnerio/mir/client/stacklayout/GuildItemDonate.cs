/*
 * Renders one donation option from a GuildDonateTpl and sends the donation when clicked.
 * UpdateDonateItem sets the title, icon, cost line, reward line and button state. OnClickDonateBtn
 * picks a currency from the same Type field and asks the role to check funds before sending the
 * donation request by template ID. OnInit must run before either method.
 */
namespace pelnerio.mir.client.stacklayout
{
    using UnityEngine;
    using UnityEngine.UI;

    using Galletro.Client.CommMessageClass;

    public class GuildItemDonate : SubPanelLogic
    {
        private Image imageType;            //捐献类型
        private Text textCost;              //捐献价格
        private Text textEarn;              //捐献获得
        private Button btnDonate;           //捐献按钮
        private Text textDonate;            //捐献文字
        private Text textTitle;
        private GuildDonateTpl data;
        protected override void OnInit()
        {
            base.OnInit();

            imageType = gameObject.FindChild<Image>("Bg");
            textCost = gameObject.FindChild<Text>("textCost");
            textEarn = gameObject.FindChild<Text>("textEarn");
            btnDonate = gameObject.FindChild<Button>("btnDonate");
            textDonate = btnDonate.gameObject.FindChild<Text>("Text");
            textTitle = gameObject.FindChild<Text>("Title");  // 额外捐献信息

            BindButton(btnDonate, OnClickDonateBtn, UIBase.ButtonAniType.shake, true, 0f, 118);
        }
        protected override void OnClose()
        {
            base.OnClose();
            imageType = null;
            textCost = null;
            textEarn = null;
            btnDonate = null;
            data = null;
        }

        /// <summary>
        ///   更新条目
        /// </summary>
        /// <param name="_data"></param>
        public void UpdateDonateItem(GuildDonateTpl _data)
        {
            if (data == null)
            {
                data = new GuildDonateTpl();
            }
            data = _data;
            //// 项目名称
            BindText(textTitle, TextManager.GetUIString("GuildDonateTitle" + data.ID));

            string donateIcon = ResourceDefine.GuildIconPath + data.DonateIcon;
            BindImage(imageType, donateIcon);

            // Type selects the cost format: 0, 1 and 7 each have their own text key, and any other
            // type leaves the cost text as it was.
            if (data.Type == 0)//铜币
            {
                BindText(textCost, string.Format(TextManager.GetUIString("GuildInfoPanel_Donate_Tip2"), data.Cost));
            }
            else if (data.Type == 1)//元宝
            {
                BindText(textCost, string.Format(TextManager.GetUIString("GuildInfoPanel_Donate_Tip3"), data.Cost));
            }
            else if (data.Type == 7)//协
            {
                BindText(textCost, string.Format(TextManager.GetUIString("GuildInfoPanel_Donate_Tip4"), data.Cost));
            }

            // Contribution, experience and guild donate values fill one format; a literal
            // backslash-n in the localized string becomes a real line break.
            BindText(textEarn, string.Format(TextManager.GetUIString("GuildInfoPanel_Donate_Tip1"), data.Contrib, data.Exp, data.GuildDonate).Replace("\\n", "\n"));
            // Once bGuildDonate is set, the button is disabled and shows the donated caption.
            btnDonate.interactable = !data.bGuildDonate;
            textDonate.text = !data.bGuildDonate ? TextManager.GetUIString("GuildInfoPanel_Donate") : TextManager.GetUIString("GuildInfoPanel_Donated");
        }
        /// <summary>
        //  捐献按钮点击
        /// </summary>
        private void OnClickDonateBtn()
        {
            // Currency mapping: Type 1 is gold, Type 0 is copper, and anything else is trade
            // silver, so Type 7 is charged in trade silver.
            if (data.Type == 1)//元宝
            {
                // When HaveEnoughMoney returns true, the request is sent at once; the same request
                // is also passed in as a callback for HaveEnoughMoney to invoke.
                if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold
                    , (int)data.Cost, true, () =>
                        {
                            MessageHandler.OnLogicGuildDonation(data.ID);
                        }))
                {
                    MessageHandler.OnLogicGuildDonation(data.ID);
                }
            }
            else if (data.Type == 0)//铜币
            {
                if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER
                    , (int)data.Cost, true, () =>
                        {
                            MessageHandler.OnLogicGuildDonation(data.ID);
                        }))
                {
                    MessageHandler.OnLogicGuildDonation(data.ID);
                }
            }
            else//协
            {
                if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER
                    , (int)data.Cost, true, () =>
                        {
                            MessageHandler.OnLogicGuildDonation(data.ID);
                        }))
                {
                    MessageHandler.OnLogicGuildDonation(data.ID);
                }
            }
        }
    }
}
