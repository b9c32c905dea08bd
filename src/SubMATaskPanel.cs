/*
 * Confirms releasing a master task for a copper or gold price. OnOpen takes a member uid and a
 * count. The shown prices are the config costs MACopperTask and MAGoldTask multiplied by the
 * count, or by one when the count is not positive. A nonzero count sends a one-key request instead
 * of a release for the uid, and the bool argument is true for copper and false for gold.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubMATaskPanel : SubPanelLogic
{
    private Text textCopper;
    private Text textSliver;

    /// <summary>
    /// Zero means a single release for uid. Any nonzero value means a one-key request, and a
    /// positive value also multiplies the price.
    /// </summary>
    private int bOneKeyCount;

    private string uid = string.Empty;

    protected override void OnInit()
    {
        base.OnInit();
        textCopper = this.gameObject.FindChild<Text>("Root/All/Viewport/Left/Image/Text");
        textSliver = this.gameObject.FindChild<Text>("Root/All/Viewport/Right/Image/Text");
        BindButton(this.gameObject.FindChild<Button>("Root/All/Viewport/Left/ReleaseBtn"), OnClickGoldBtn);
        BindButton(this.gameObject.FindChild<Button>("Root/All/Viewport/Right/ReleaseBtn"), OnClickIngotBtn);
        BindButton(this.gameObject.FindChild<Button>("Root/All/CloseBtn"), Hide);
        BindButton(this.gameObject.FindChild<Button>("BG"), Hide);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        if (args.Length != 2)
        {
            LogSystem.Log("SubMATaskPanel OpenParam Error");
            Hide();
            return;
        }
        uid = args[0].ToString();
        bOneKeyCount = (int)args[1];
        
        RefreshUI();
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    void RefreshUI()
    {
        // For example, a count of 3 with MACopperTask at 200 shows 600, while a count of 0 or
        // below shows the base 200.
        int oneKeyCount = bOneKeyCount > 0 ? bOneKeyCount : 1;
        BindText(textCopper, (GameConfigManager.GetIntVal("MACopperTask") * oneKeyCount).ToString());
        BindText(textSliver, (GameConfigManager.GetIntVal("MAGoldTask") * oneKeyCount).ToString());
    }

    void OnClickGoldBtn()
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        var oneKeyCount = bOneKeyCount > 0 ? bOneKeyCount : 1;
        // The price checked is the same one shown. SendMsgCopper runs directly when the check
        // returns true and is also passed in as a callback.
        if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, GameConfigManager.GetIntVal("MACopperTask") * oneKeyCount,
            true, () => { SendMsgCopper(); }))
        {
            SendMsgCopper();
        }
        Hide();
    }

    void SendMsgCopper()
    {
        if (bOneKeyCount != 0)//一键委派
        {
            MessageHandler.OnLogicMAOneKey(true);
        }
        else
        {
            MessageHandler.OnLogicMAReleaseTask(uid, true);
        }
    }

    void OnClickIngotBtn()
    {
        if (ObjectManager.mRole == null)
        {
            return;
        }
        var oneKeyCount = bOneKeyCount > 0 ? bOneKeyCount : 1;
        // When the gold check fails, the friend panel hides as well; in both cases this panel
        // hides.
        if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, GameConfigManager.GetIntVal("MAGoldTask") * oneKeyCount,
            true, () => { SendMsgGold(); }))
        {
            SendMsgGold();
        }
        else
        {
            FriendPanel friendPanel = UIManager.GetPanelScript<FriendPanel>();
            if (friendPanel != null)
            {
                friendPanel.HideSelf();
            }
        }
        Hide();
    }

    void SendMsgGold()
    {
        if (bOneKeyCount != 0)//一键委派
        {
            MessageHandler.OnLogicMAOneKey(false);
        }
        else
        {
            MessageHandler.OnLogicMAReleaseTask(uid, false);
        }
    }

}
