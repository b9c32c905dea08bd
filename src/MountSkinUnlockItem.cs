/*
 * Shows one mount skin in the unlock list. OnOpen stores the skin template, and RefreshUI sets the
 * icon, quality frame, lock and one of three Status children from the role's skin data and BPre. A
 * click forwards the skin id to mountPanel.OnSelectFashion, which the owner must assign; OnClose
 * drops both references.
 */
using Games.LogicObj;
using Games.RedPoint;
using UnityEngine;
using UnityEngine.UI;

public class MountSkinUnlockItem : SubPanelLogic
{
    private Image imageIcon;
    private GameObject lockGo;
    private GameObject selectGo;
    private UGUISprite frame;
    private Transform status;
    private GameObject redpointGo;
    private MountSkinClientTpl data;

    public MountPanel mountPanel;

    private bool bPre;

    /// <summary>
    /// Changing BPre alone does not redraw; the next Refresh or Open applies it.
    /// </summary>
    public bool BPre
    {
        get { return bPre; }
        set { bPre = value; }
    }

    protected override void OnInit()
    {
        base.OnInit();
        BindButton(gameObject.FindChild<Button>("Image_Frame"), OnClickSelf);
        frame = gameObject.FindChild<UGUISprite>("Image_Frame");
        imageIcon = gameObject.FindChild<Image>("Image_Icon");
        lockGo = gameObject.FindChild("Lock");
        selectGo = gameObject.FindChild("Selected");
        status = gameObject.FindChild<Transform>("Status");
        redpointGo = gameObject.FindChild("RedPoint");
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // Exactly one argument is required; anything else logs and hides the cell without drawing
        // it.
        if (args.Length != 1)
        {
            LogSystem.Log("FashionItem OpenParam Error");
            Hide();
            return;
        }

        // The as cast yields null for a wrong type, and RefreshUI then leaves the cell unchanged.
        data = args[0] as MountSkinClientTpl;
        RefreshUI();
    }

    protected override void OnClose()
    {
        base.OnClose();
        data = null;
        // Cleared so a click on a recycled cell does nothing until the owner assigns a panel
        // again.
        mountPanel = null;
        if (lockGo)
        {
            lockGo.SetActive(false);
        }
    }

    protected override void OnRefresh(params object[] args)
    {
        base.OnRefresh(args);
        RefreshUI();
    }

    void RefreshUI()
    {
        if (data != null)
        {
            var icon = UtilTools.StringBuilder(ResourceDefine.IconItemPath, data.Photo);
            BindImage(imageIcon, icon, null);
            frame.spriteName = ((data.ColorLevel >= 0 && data.ColorLevel <= 4) ? data.ColorLevel : 0).ToString();
            var skin = ObjectManager.mRole.GetNoRemoteSkinDataByID(data.id);
            // Status children are chosen by index and exactly one is shown: no skin data shows
            // child 2 with the lock, owned with BPre false shows child 0, owned with BPre true
            // shows child 1.
            if (skin == null)
            {
                lockGo.SetActive(true);
                status.GetChild(0).gameObject.SetActive(false);
                status.GetChild(1).gameObject.SetActive(false);
                status.GetChild(2).gameObject.SetActive(true);
            }
            else
            {
                lockGo.SetActive(false);
                if (skin != null && bPre == false)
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
    }

    void OnClickSelf()
    {
        if (mountPanel != null)
        {
            mountPanel.OnSelectFashion(data.id);
        }
    }
}
