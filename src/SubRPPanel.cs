/*
 * Lets the player set up and send a guild, world or nation red packet. OnOpen reads the type from
 * its single parameter and loads the min/max and step for packet count and copper cost from two
 * rule templates. RefresUI then resets both values to their minimums and switches to normal mode.
 * The plus/minus buttons and a numeric input popup change the values, and the toggles switch
 * between normal and password mode. OnClickConfirmBtn checks silence, filtered words and funds
 * before sending the packet through MessageHandler and hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 创建红包界面 或者发优先红包界面
/// </summary>
public class SubRPPanel : SubPanelLogic
{
    private Toggle toggleNormal;
    private Toggle togglePassword;


    private Text inputRPCount;
    private Text inputConsumeCount;

    private GameObject rpTipGo;

    private InputField inputMessage;
    private Text textTitle;

    /// <summary>
    /// Bounds for the packet count. Index 0 is the minimum and index 1 the maximum, both parsed
    /// from a rule template's NumList.
    /// </summary>
    private int[] arrRP;
    /// <summary>
    /// Bounds for the copper cost, laid out like arrRP.
    /// </summary>
    private int[] arrConsume;

    private int curRPCount;
    private int curConsumeCount;

    /// <summary>
    /// Amount one plus or minus press moves the matching value, taken from the rule template's
    /// Step.
    /// </summary>
    private int curRPStep;
    private int curConsumeStep;

    /// <summary>
    /// Must be assigned from outside, because OnClickConfirmBtn does nothing while it is null.
    /// </summary>
    public RedPacketPanel redPacketPanel;


    private SendRPType type;

    /// <summary>
    /// True in normal mode, where the input text is sent as the blessing; false in password mode,
    /// where it is sent as the password.
    /// </summary>
    private bool bNormalRP = true;


    protected override void OnInit()
    {
        base.OnInit();

        arrRP = new int[2];
        arrConsume = new int[2];

        toggleNormal = gameObject.FindChild<Toggle>("BG/Toggles/NormalToggle");
        togglePassword = gameObject.FindChild<Toggle>("BG/Toggles/PasswordToggle");

        inputRPCount = gameObject.FindChild<Text>("BG/CountInputField/Text");
        inputConsumeCount = gameObject.FindChild<Text>("BG/ConsumeInputField/Text");

        rpTipGo = gameObject.FindChild("BG/PasswordTips");

        inputMessage = gameObject.FindChild<InputField>("BG/ContentInputField");
        textTitle = gameObject.FindChild<Text>("BG/Image/Title");

        
        BindButton(gameObject.FindChild<Button>("BG/CountInputField/Add"), OnClickCountAddBtn);
        BindButton(gameObject.FindChild<Button>("BG/CountInputField/Dec"), OnClickCountDecBtn);
        BindButton(gameObject.FindChild<Button>("BG/ConsumeInputField/Add"), OnClickConsumeAddBtn);
        BindButton(gameObject.FindChild<Button>("BG/ConsumeInputField/Dec"), OnClickConsumeDecBtn);

        BindButton(gameObject.FindChild<Button>("BG/ConfirmBtn"), OnClickConfirmBtn);

        // Clicking the count field opens a numeric input bounded by arrRP. The chosen number
        // updates both the label and curRPCount, so later plus/minus presses start from it.
        BindButton(gameObject.FindChild<Button>("BG/CountInputField"), () =>
        {
            NumInputPanel.ShowInputPanel(arrRP[0], arrRP[1], (result) =>
                {
                    inputRPCount.text = result.ToString();
                    curRPCount = result;
                });
        }, UIBase.ButtonAniType.none);

        BindButton(gameObject.FindChild<Button>("BG/ConsumeInputField"), () =>
        {
            NumInputPanel.ShowInputPanel(arrConsume[0], arrConsume[1], (result) =>
                {
                    inputConsumeCount.text = result.ToString();
                    curConsumeCount = result;
                });
        }, UIBase.ButtonAniType.none);

        BindToggle(toggleNormal, OnClickNormalToggle);
        BindToggle(togglePassword, OnClickPasswordToggle);

        // The panel's own Button and the close button both just hide the panel.
        BindButton(gameObject.GetComponent<Button>(), Hide);
        BindButton(gameObject.FindChild<Button>("CloseBtn"), Hide);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // Exactly one parameter, the send type, is required. Otherwise the panel hides before any
        // template is read.
        if (showParams.Length != 1)
        {
            Hide();
            return;
        }
        type = (SendRPType)((int)(showParams[0]));

        // Each type owns two consecutive template ids: type*2+1 holds the count rules and type*2
        // the cost rules. For a type whose int value is 1, count comes from template 3 and cost
        // from template 2.
        RedPacketRuleTpl tempRuleTpl = TemplateManager.GetTemplateData<RedPacketRuleData>().GetTemplate((int)type * 2 + 1);
        // NumList is expected as "min,max"; a different length is only logged before indexing.
        string[] tempArray = tempRuleTpl.NumList.Split(',');
        if (tempArray.Length != 2)
        {
            LogSystem.Log("RedPacketRuleData Error");
        }
        arrRP[0] = tempArray[0].IntParse();
        arrRP[1] = tempArray[1].IntParse();
        curRPStep = tempRuleTpl.Step;

        tempRuleTpl = TemplateManager.GetTemplateData<RedPacketRuleData>().GetTemplate((int)type * 2);
        tempArray = tempRuleTpl.NumList.Split(',');
        if (tempArray.Length != 2)
        {
            LogSystem.Log("RedPacketRuleData Error");
        }
        arrConsume[0] = tempArray[0].IntParse();
        arrConsume[1] = tempArray[1].IntParse();
        curConsumeStep = tempRuleTpl.Step;

        RefresUI();

        // Called directly so the tip object and bNormalRP match the normal toggle that RefresUI
        // switched on.
        OnClickNormalToggle(true);
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    private void RefresUI()
    {
        // Reopening always starts from the minimum count and cost, normal mode and the default
        // message, discarding earlier edits.
        curConsumeCount = arrConsume[0];
        curRPCount = arrRP[0];
        inputRPCount.text = curRPCount.ToString();
        inputConsumeCount.text = curConsumeCount.ToString();
        toggleNormal.isOn = true;
        togglePassword.isOn = false;
        inputMessage.text = TextManager.GetUIString("RedPacketPanel_DefaultText");
        // The title is set only for the three listed types; any other type keeps whatever text the
        // title already had.
        if(type == SendRPType.GUILD_RED_PACKET)
        {
            BindText(textTitle, TextManager.GetUIString("RedPacketPanel_SendRedPacketGuild"));
        }
        else if(type == SendRPType.WORLD_RED_PACKET)
        {
            BindText(textTitle, TextManager.GetUIString("RedPacketPanel_SendRedPacketWorld"));
        }
        else if(type == SendRPType.NATION_RED_PACKET)
        {
            BindText(textTitle, TextManager.GetUIString("RedPacketPanel_SendRedPacketNation"));
        }
    }

    /// <summary>
    /// Clamps a typed value into arrRP's range and writes the result back. With range 10..100,
    /// "150" becomes 100 and "5" becomes 10.
    /// </summary>
    private void OnRPValueChange(string value)
    {
        int number = value.IntParse();
        number = number >= arrRP[1] ? arrRP[1] : number;
        number = number <= arrRP[0] ? arrRP[0] : number;
        this.curRPCount = number;
        this.inputRPCount.text = number.ToString();
    }

    private void OnConsumeValueChange(string value)
    {
        int number = value.IntParse();
        number = number >= arrConsume[1] ? arrConsume[1] : number;
        number = number <= arrConsume[0] ? arrConsume[0] : number;
        this.curConsumeCount = number;
        this.inputConsumeCount.text = number.ToString();
    }
    // 红包数量--点击按钮， 递增
    private void OnClickCountAddBtn()
    {
        // The step is added and the result is capped at the max. For example, with max 100,
        // step 30 and current 90, the result is 100.
        curRPCount = curRPCount+curRPStep >= arrRP[1] ? arrRP[1] : curRPCount+curRPStep;
        inputRPCount.text = curRPCount.ToString();
    }

    // 红包数量--点击按钮， 递减
    private void OnClickCountDecBtn()
    {
        // Unlike the add button, the value can drop below the min by up to one step before the
        // next press snaps it back to the min.
        curRPCount = curRPCount <= arrRP[0] ? arrRP[0] : curRPCount-curRPStep;
        inputRPCount.text = curRPCount.ToString();
    }


    // 消耗数量--点击按钮， 递增
    private void OnClickConsumeAddBtn()
    {
        // Capped the same way as the count add button, but against arrConsume and curConsumeStep.
        curConsumeCount = curConsumeCount+curConsumeStep >= arrConsume[1] ? arrConsume[1] : curConsumeCount+curConsumeStep;
        inputConsumeCount.text = curConsumeCount.ToString();
    }

    // 消耗数量--点击按钮， 递减
    private void OnClickConsumeDecBtn()
    {
        curConsumeCount = curConsumeCount <= arrConsume[0] ? arrConsume[0] : curConsumeCount - curConsumeStep;
        inputConsumeCount.text = curConsumeCount.ToString();
    }


    /// <summary>
    /// The bool argument is ignored, so the tip is hidden and normal mode is set whether the toggle
    /// turns on or off.
    /// </summary>
    private void OnClickNormalToggle(bool b)
    {
        rpTipGo.SetActive(false);
        bNormalRP = true;
    }

    private void OnClickPasswordToggle(bool b)
    {
        // Likewise ignores its argument and always shows the password tip and leaves normal mode.
        rpTipGo.SetActive(true);
        bNormalRP = false;
    }


    private void OnClickConfirmBtn()
    {
        if (redPacketPanel == null)
        {
            return;
        }
        
        int countTick = 0;
        // A positive SilenceTick on the player blocks sending and shows a message instead.
        ObjectManager.mRole.mDataObject.QueryPropInt("SilenceTick", ref countTick);
        if(countTick > 0)
        {
            SystemText.ShowNoneSystemText(TextManager.GetString("RedPacketSilence"));
            return;
        }

        string finalStr = inputMessage.text;
        if(FilterManager.IsContainFilterWords(finalStr))
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("RedPacketPanel_FilterWord"));
            return;
        }

        // Normal mode checks the copper cost and sends the input text as the blessing with an
        // empty password. The same send-and-hide is also passed to HaveEnoughMoney as a callback.
        if (bNormalRP)
        {
            if(ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, curConsumeCount, true,  () =>
                {
                    MessageHandler.OnLogicSendRedPacket((int)type, curConsumeCount, curRPCount, finalStr, string.Empty);
                    Hide();
                }))
            {
                MessageHandler.OnLogicSendRedPacket((int)type, curConsumeCount, curRPCount, finalStr, string.Empty);
                Hide();
            }
        }
        else
        {
            // A password packet needs non-empty text, which is sent as the password with an empty
            // blessing.
            if (string.IsNullOrEmpty(finalStr))
            {
                SystemText.ShowNoneSystemText(TextManager.GetUIString("RedPacketPanel_InputPassword"));
            }
            else
            {
                // Password mode checks gold against the PasswordRedPacketCost config value first,
                // then copper against curConsumeCount, and sends directly only when both checks
                // return true.
                if(ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, GameConfigManager.GetIntVal("PasswordRedPacketCost"), true, () =>
                    {
                        MessageHandler.OnLogicSendRedPacket((int)type, curConsumeCount, curRPCount,string.Empty, finalStr);
                        Hide();
                    }))
                {
                    if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, curConsumeCount, true, () =>
                        {
                            MessageHandler.OnLogicSendRedPacket((int)type, curConsumeCount, curRPCount, string.Empty, finalStr);
                            Hide();
                        }))
                    {
                        MessageHandler.OnLogicSendRedPacket((int)type, curConsumeCount, curRPCount, string.Empty, finalStr);
                        Hide();
                    }
                }
                else
                {
                    Hide();
                }
            }
        }
    }
}
