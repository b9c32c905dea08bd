/*
 * Shows one fashion entry in a list and reports clicks on it to an owning FashionPanel. OnInit
 * caches the child objects and binds the icon click. OnOpen then needs exactly one FashionInfo
 * argument, and RefreshUI draws the icon, the frame colour and one of three status children from
 * the role's unlock and in-use records. The bPre flag hides the in-use state and the red point,
 * and blocks clicks on unlocked items. The caller assigns fashionPanel, and OnClose clears it
 * along with data and bPre.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///    时装列表项.
/// </summary>
public class FashionItem : SubPanelLogic
{

    private Image imageIcon;

    private GameObject lockGo;

    private GameObject selectGo;

    private UGUISprite frame;

    /// <summary>
    /// 0 已激活使用中. 1 已激活未使用. 2 未激活未使用
    /// </summary>
    private Transform status;

    private GameObject redpointGo;

    private FashionInfo data;

    public FashionPanel fashionPanel;

    private bool bPre;

    public bool BPre
    {
        get
        {
            return bPre;
        }
        set
        {
            bPre = value;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();

        BindButton(gameObject.FindChild<Button>("Icon"), OnClickSelf);

        frame = this.gameObject.FindChild<UGUISprite>("Frame");

        imageIcon = gameObject.FindChild<Image>("Icon");

        lockGo = gameObject.FindChild("Lock");

        selectGo = gameObject.FindChild("Selected");

        status = gameObject.FindChild<Transform>("Status");

        redpointGo = gameObject.FindChild("RedPoint");

        redpointGo.SetActive(false);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);

        // With any other argument count the item hides itself, and data keeps whatever it held
        // before.
        if (args.Length != 1) //传入时装信息
        {
            LogSystem.Log("FashionItem OpenParam Error");
            Hide();
        }
        else
        {
            data = args[0] as FashionInfo;

            RefreshUI();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();

        data = null;

        fashionPanel = null;

        // Cleared so the next opening starts outside preview mode unless BPre is set again.
        bPre = false;

        selectGo.SetActive(false);
    }

    protected override void OnRefresh(params object[] args)
    {
        base.OnRefresh(args);

        RefreshUI();
    }

    private void RefreshUI()
    {
        // On a missing record or template the method logs and returns, leaving the previous icon
        // and status shown.
        if (data == null || data.GetTpl() == null)
        {
            LogSystem.LogErrorFormat("data not invalid.");
            return;
        }

        BindImage(imageIcon, ResourceDefine.IconEquipPath + data.GetTpl().Icon);

        // ColorLevel outside 0..4 falls back to sprite "0"; for example 7 gives "0" and 3 gives
        // "3".
        frame.spriteName = (data.GetTpl().ColorLevel < 0 || data.GetTpl().ColorLevel > 4 ? 0 : data.GetTpl().ColorLevel).ToString();

        //根据解锁状态设定Icon显示.
        if (!ObjectManager.mRole.fashionUnLockRecordData.CheckFashionActive(data.id))
        {
            lockGo.SetActive(true);
            status.GetChild(0).gameObject.SetActive(false);
            status.GetChild(1).gameObject.SetActive(false);
            status.GetChild(2).gameObject.SetActive(true);
        }
        else
        {
            lockGo.SetActive(false);

            FashionRecordItem playerUseData = ObjectManager.mRole.fashionRecordData.GetInfoByType((FashionType)data.GetTpl().Type);

            // Marked in use only if the role's record for this template's Type has valid values
            // and a non-empty id equal to ConfigID, and the item is not in preview mode.
            if (playerUseData.Values.IsValid() && !string.IsNullOrEmpty(playerUseData.id) && playerUseData.id == data.GetTpl().ConfigID && !bPre)
            {
                status.GetChild(0).gameObject.SetActive(true);
                status.GetChild(1).gameObject.SetActive(false);
                status.GetChild(2).gameObject.SetActive(false);
            }
            else
            {
                status.GetChild(0).gameObject.SetActive(false);
                status.GetChild(1).gameObject.SetActive(true);
                status.GetChild(2).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    ///   选中自己.
    /// </summary>
    private void OnClickSelf()
    {
        // In preview mode, clicks on an item the role has already unlocked are ignored.
        if (bPre && ObjectManager.mRole != null && ObjectManager.mRole.fashionUnLockRecordData.CheckFashionActive(data.id))
        {
            return;
        }

        if (fashionPanel != null)
        {
            fashionPanel.OnSelectFashion(data.baseID, false);
        }
    }

    public void SetSelected(bool selected)
    {
        if (selectGo != null)
        {
            selectGo.SetActive(selected);
        }
    }

    public void RefreshRedpoint(bool show)
    {
        if (redpointGo != null && fashionPanel != null && data != null)
        {
            // The red point stays off in preview mode, and the call does nothing until both data
            // and fashionPanel are set.
            redpointGo.SetActive(show && !bPre);
        }
    }
}
