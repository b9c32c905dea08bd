/*
 * Shows a small bag-expansion popup with four actions: forge, unlock bag grids, compose and the
 * member mall. OnInit finds the buttons and binds them, and a click on the background closes the
 * popup. While the popup is open it listens for changes to the role's Level and shows the forge
 * button only from level 15 up. The expand action works out how many locked grids to unlock and
 * what they cost, then asks for confirmation. Once the player confirms, it sends an unlock request
 * only if the role has enough gold.
 */
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client;
public class BagExpansionPanel : PanelLogic
{
    /// <summary>
    /// Kept as a field because OnPlayerLevelChange toggles its visibility after init.
    /// </summary>
    private Button btnFroge;

    public BagExpansionPanel() : base("BagExpansionPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();

        btnFroge = FindChild<Button>(gameObject, "Root/BtnGroup/Forge");
        BindButton(btnFroge, OnClickForgeBtn);
        BindButton(FindChild<Button>(gameObject, "Root/BtnGroup/Expand"), OnClickExpandBtn);
        BindButton(FindChild<Button>(gameObject, "Root/BtnGroup/Compose"), OnClickComposeBtn);
        BindButton(FindChild<Button>(gameObject, "Root/BtnGroup/Mall"), OnClickMallBtn);
        BindButton(FindChild<Button>(gameObject, "BG"), HideSelf);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // The Level binding made here is removed in OnClose, so the callback only runs while the
        // panel is open.
        RegistCallBack();
    }

    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        UnRegistCallBack();
    }

    //锻造 按钮点击
    private void OnClickForgeBtn()
    {
        // The character panel is hidden first so ForgePanel does not open on top of it; this path
        // calls Hide rather than HideSelf, unlike the other actions.
        if (UIManager.HasPanel<CharacterMainPanel>())
        {
            UIManager.GetPanelScript<CharacterMainPanel>().HideSelf();
        }

        UIManager.CreatePanel<ForgePanel>();
        Hide();
    }

    //扩展/解锁 按钮点击
    private void OnClickExpandBtn()
    {
        int count = GameConfigManager.GetIntVal("BagExpandCount");
        int mUnlockCost = GameConfigManager.GetIntVal("BagUnlockCost");
        PackageDataViewItem auditProp = Instance.Get<PackageDataView>().packageViewProp;

        // A locked-grid count of 0 means nothing is left to unlock, so the player only sees the
        // max-capacity message.
        if (auditProp.mLockedGrid == 0)//如果开启上限，弹出文字提醒
        {
            SystemText.ShowNoneSystemText(TextManager.GetUIString("BagExpansionBagCountMax"), true);
            return;
        }

        // Worked example with capacity 50, 20 locked and a BagExpandCount of 10: panelNo = 50 - 20
        // - 1 = 29, then + 10 = 39, and 40 is sent.
        int panelNo = auditProp.mCapactity - auditProp.mLockedGrid - 1;
        // With fewer than 10 locked grids, every remaining grid is unlocked at once; for example,
        // 6 locked gives count 6 and panelNo = 50 - 6 - 1 + 6 = 49.
        if (auditProp.mLockedGrid >= 10)
        {
            panelNo += count;
        }
        else
        {
            count = auditProp.mLockedGrid;
            panelNo += count;
        }

        // The prompt shows the total price mUnlockCost * count; a unit cost of 5 with count 10
        // shows 50.
        SystemPrompt.ShowMsgBox(string.Empty,
                                string.Format(TextManager.GetString("SystemPrompt_UnlockBag"), mUnlockCost * count, count),
                                PromptType.Style.CANCEL_OK,
                                (PromptType data) =>
                                {
                                    // Gold is checked again on confirm, and the request is only
                                    // sent when the role can pay; the popup hides either way.
                                    if (ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, mUnlockCost * count))
                                    {
                                        GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_TOOL_BOX,
                                                               2,
                                                               panelNo + 1,
                                                               17);
                                    }

                                    HideSelf();
                                },
                                panelNo, null, 1);
    }

    //合成 按钮点击
    void OnClickComposeBtn()
    {
        if (UIManager.HasPanel<ComposePanel>())
        {
            UIManager.GetPanelScript<ComposePanel>().HideSelf();
        }

        UIManager.CreatePanel<ComposePanel>();
        HideSelf();
    }

    //会员商城 按钮点击
    void OnClickMallBtn()
    {
        if (UIManager.HasPanel<PayShoppingPanel>())
        {
            UIManager.GetPanelScript<PayShoppingPanel>().HideSelf();
        }

        UIManager.CreatePanel<PayShoppingPanel>(true, 1, 1);
        HideSelf();
    }

    #region 消息函数
    private void RegistCallBack()
    {
        if (ObjectManager.mRole != null)
        {
            BindPropManager.BindProp(ObjectManager.mRole, "Level", OnPlayerLevelChange);
        }
    }

    private void UnRegistCallBack()
    {
        if (ObjectManager.mRole != null)
        {
            BindPropManager.UnBindProp(ObjectManager.mRole, "Level", OnPlayerLevelChange);
        }
    }

    private void OnPlayerLevelChange(Galletro.Client.Core.IGameSceneObject obj)
    {
        // Visibility is set only when the Level property changes, with 15 as the threshold.
        btnFroge.gameObject.SetActive(ObjectManager.mRole.mLevel >= 15);
    }
    #endregion
}
