/*
 * Quantity dialog for using or selling several of one pack item. OnOpen reads the mode from the
 * second parameter, sets the upper limit and the starting count, and binds confirm and cancel for
 * that mode. The step buttons and the end-edit listener keep the count between 1 and limitNum and
 * refresh the total sell price. Use sends a tool box message directly. Sell goes through
 * StartSellItem, which asks for confirmation before ConfirmSell sends the message.
 */
using static GameLoader;
//using GameLoader.IO;
//using GameLoader.LogicSystem.NetWork;
//using GameLoader.Utils.CustomType;
//using GameLoader.Utils.CustomType.ProtoBuf;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
//using ItemInfo = GameLoader.Config.ItemInfo;

public class MUsePanel : PanelLogic
{
    public enum ActionType
    {
        Use,
        Sell,
    }

    private Button m_btnClosed;
    
    private GameObject sellObj;
    private Text lblSellPrice;
    
    
    private Text lblTitle;

    private Button cancelBtn;
    private Button confirmBtn;
    
    private Button plusBtn;
    private Button minusBtn;
    private Button plusTenBtn;
    private Button minusTenBtn;
    private InputField numField;

    /// <summary>
    /// The upper bound for the count: the stack size, capped at 50 in use mode.
    /// </summary>
    private int limitNum;
    
    private NormalItem curItem;

    private ActionType curType;
    private int price;
    public MUsePanel() : base("MUsePanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        m_btnClosed = gameObject.FindChild<Button>("ClosedBtn");
        
        sellObj = gameObject.FindChild("UseItemBg/Sell");
        lblSellPrice = gameObject.FindChild<Text>("UseItemBg/Sell/Text");
        
        
        lblTitle = gameObject.FindChild<Text>("UseItemBg/Title");
        cancelBtn = gameObject.FindChild<Button>("UseItemBg/Cancel");
        confirmBtn = gameObject.FindChild<Button>("UseItemBg/Confirm");
        
        plusBtn = gameObject.FindChild<Button>("UseItemBg/Plus");
        minusBtn = gameObject.FindChild<Button>("UseItemBg/Minus");
        plusTenBtn = gameObject.FindChild<Button>("UseItemBg/PlusM");
        minusTenBtn = gameObject.FindChild<Button>("UseItemBg/MinusM");
        numField = gameObject.FindChild<InputField>("UseItemBg/InputField");

        BindButton(m_btnClosed, HideSelf, UIBase.ButtonAniType.none);
        
        // Adds ten but stops at the limit. With a limit of 25, a count of 20 becomes 25.
        BindButton(plusTenBtn,()=>
        {
            if (int.Parse(numField.text) + 10 < limitNum)
            {
                numField.text = (int.Parse(numField.text) + 10).ToString();
            }
            else
            {
                numField.text = limitNum.ToString();
            }
            ShowSellPrice();
        });
        // Subtracts ten but never goes below 1. A count of 15 becomes 5, while 10 becomes 1.
        BindButton(minusTenBtn, () =>
        {
            if (int.Parse(numField.text) > 10)
            {
                numField.text = (int.Parse(numField.text) - 10).ToString();
            }
            else
            {
                numField.text = "1";
            }
            ShowSellPrice();
        });
        // Single steps stay within 1 to limitNum. At either bound, the click only refreshes the
        // price.
        BindButton(plusBtn,()=>
        {
            if (int.Parse(numField.text) < limitNum)
            {
                numField.text = (int.Parse(numField.text) + 1).ToString();
            }
            ShowSellPrice();
        });
        BindButton(minusBtn,()=>
        {
            if (int.Parse(numField.text) > 1)
            {
                numField.text = (int.Parse(numField.text) - 1).ToString();
            }
            ShowSellPrice();
        });
        numField.onEndEdit.AddListener((input) =>
        {
            int useCount;
            // Input that does not parse, or is below 1, resets to 1. TryParse leaves useCount at 0 on
            // failure, so the upper clamp below does not fire afterwards.
            if (!int.TryParse(input, out useCount) || useCount < 1)
            {
                numField.text = "1";
            }
            if (useCount > limitNum)
            {
                numField.text = limitNum.ToString();
            }
            ShowSellPrice();
        });
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // Nothing is set up with fewer than two parameters. The second must be a boxed ActionType,
        // and the first a pack entry.
        if (showParams.Length > 1 )
        {
            curType = (ActionType) showParams[1];
            switch (curType)
            {
                case ActionType.Use:
                    sellObj.SetActive(false);
                    MUseItem((PackDataViewBaseItem)showParams[0]);
                    break;
                case ActionType.Sell:
                    SellItem((PackDataViewBaseItem)showParams[0]);
                    sellObj.SetActive(true);
                    break;
            }
        }
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        if (curItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, curItem.gameObject);
        }
    }

    private void MUseItem(PackDataViewBaseItem itemInfo)
    {
        lblTitle.text = TextManager.GetUIString("ItemTipPanel_Muse");
        // Below the item's required level, a tip is shown and the dialog closes without binding
        // confirm.
        if (ObjectManager.mRole.mLevel >= itemInfo.itemInfo.iLimitLevel)
        {
            // The count starts at the maximum. A stack of 80 starts at 50, and a stack of 7 starts
            // at 7.
            limitNum = itemInfo.StackNumber > 50 ? 50 : itemInfo.StackNumber;
            numField.text = limitNum.ToString();
            BindButton(cancelBtn, HideSelf, UIBase.ButtonAniType.none);
            BindButton(confirmBtn, () =>
            {
                // The count is read from the input text at click time, and the message uses the
                // same header as ConfirmSell but a leading value of 6 instead of 1.
                int useNum = int.Parse(numField.text);
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TOOL_BOX, new object[]
                {
                    6,
                    itemInfo.uniqueId,
                    useNum,
                    17
                });
                HideSelf();
            }, UIBase.ButtonAniType.none);
        }
        else
        {
            SystemText.ShowNoneSystemText(TextManager.GetString("ItemTipPanel_UseTip"), true);
            HideSelf();
        }
    }

    private void SellItem(PackDataViewBaseItem itemInfo)
    {
        // The unit price is kept so every count change can recompute the total.
        price = itemInfo.itemInfo.iSellPrice;
        lblTitle.text = TextManager.GetUIString("ItemTipPanel_Sell");
        limitNum = itemInfo.StackNumber;
        numField.text = limitNum.ToString();
        
        ShowSellPrice();
        
        BindButton(cancelBtn, HideSelf, UIBase.ButtonAniType.none);
        BindButton(confirmBtn, () =>
        {
            StartSellItem(itemInfo, int.Parse(numField.text));
            HideSelf();
        }, UIBase.ButtonAniType.none);
    }

    /// <summary>
    /// Only sell mode shows a total, the unit price times the count. For example, 15 × 4 gives 60.
    /// </summary>
    private void ShowSellPrice()
    {
        if (curType == ActionType.Sell)
        {
            lblSellPrice.text = (price * int.Parse(numField.text)).ToString();
        }
    }
    
    /// <summary>
    /// Uses the count format when selling more than one and the single-item format otherwise. The
    /// sale message is sent only from the message box callback.
    /// </summary>
    public static void StartSellItem(PackDataViewBaseItem itemInfo,int sellNum)
    {
        string content;
        if (sellNum != 1)
        {
            content = string.Format(TextManager.GetString("ItemTipPanel_ConfirmSell1"),
                ObjectManager.mRole.GetColor(itemInfo.itemInfo,$"[{ObjectManager.mRole.GetName(itemInfo.itemInfo)}]"), sellNum);
        }
        else
        {
            content = string.Format(TextManager.GetString("ItemTipPanel_ConfirmSell2"),
                ObjectManager.mRole.GetColor(itemInfo.itemInfo,$"[{ObjectManager.mRole.GetName(itemInfo.itemInfo)}]"));
        }
        SystemPrompt.ShowMsgBox(TextManager.GetUIString("ItemTipPanel_Sell2"), content, PromptType.Style.CANCEL_OK,
            (data) =>
            {
                ConfirmSell(itemInfo, sellNum);
            });
    }
    
    /// <summary>
    /// Plays a UI sound, then sends the sale with the item's unique id and the count.
    /// </summary>
    private static void ConfirmSell(PackDataViewBaseItem pItemInfo, int sellNum)
    {
        if (pItemInfo == null)
        {
            return;
        }
        SoundControl.PlayUIAudio(129);
        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TOOL_BOX, new object[]
        {
            1,
            pItemInfo.uniqueId, sellNum, 17
        });
    }
}
