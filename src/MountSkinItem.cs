/*
 * Shows one mount skin as a grid cell. Open takes the skin template and asks ShowRedPoint for its
 * ownership state and new-skin flag, then sets the tint, one state marker, the name, the icon and
 * the quality frame. A click hands the skin and the cell to ShowPropFunc. When the flag is 0 the
 * click also reports the skin as seen, forces the mount red point tipper to refresh and hides the
 * cell's red point. CanUnlock, SkinState and skin are public so the owner can read what the last
 * Open found.
 */
using System;
using Games.LogicObj;
using Games.RedPoint;
using UnityEngine;
using UnityEngine.UI;
using RedPoint;

public class MountSkinItem : SubPanelLogic
{
    private Image img_InUse;

    private Image img_Haved;

    private Image img_NotGet;

    private Text txtName;

    private Image imageIcon;

    private Button btnIcon;

    private Image redPointIcon;

    private Image selected;

    private UGUISprite frame;

    private int skinFlag;

    public int SkinState;

    /// <summary>
    /// Must be set by the owner before any click, since the click handler invokes it without a null
    /// check.
    /// </summary>
    public Action<MountSkinClientTpl, MountSkinItem> ShowPropFunc;

    public MountSkinClientTpl skin;

    public bool CanUnlock;

    protected override void OnInit()
    {
        txtName = gameObject.FindChild<Text>("SkinName");
        imageIcon = gameObject.FindChild<Image>("Image_Icon");
        frame = gameObject.FindChild<UGUISprite>("Image_Frame");
        btnIcon = gameObject.FindChild<Button>("Image_Frame");
        img_InUse = gameObject.FindChild<Image>("InUse");
        img_Haved = gameObject.FindChild<Image>("HaveIt");
        img_NotGet = gameObject.FindChild<Image>("NotHave");
        redPointIcon = gameObject.FindChild<Image>("RedPoint");
        selected = gameObject.FindChild<Image>("Selected");
    }

    public override void Open(params object[] args)
    {
        skin = (MountSkinClientTpl)args[0];
        // Reset here because ShowRedPoint only ever sets CanUnlock to true, so a reused cell would
        // otherwise keep the previous skin's value.
        CanUnlock = false;
        ShowRedPoint(skin.id, out SkinState, out skinFlag);
        // -1 means no skin data (greyed icon, NotHave marker), 0 owned, 1 in use; any other value
        // leaves the three markers as the last Open set them.
        if (SkinState == -1)
        {
            imageIcon.color = Color.gray;
            img_NotGet.gameObject.SetActive(true);
            img_InUse.gameObject.SetActive(false);
            img_Haved.gameObject.SetActive(false);
        }
        else if (SkinState == 0)
        {
            imageIcon.color = Color.white;
            img_InUse.gameObject.SetActive(false);
            img_NotGet.gameObject.SetActive(false);
            img_Haved.gameObject.SetActive(true);
        }
        else if (SkinState == 1)
        {
            imageIcon.color = Color.white;
            img_InUse.gameObject.SetActive(true);
            img_NotGet.gameObject.SetActive(false);
            img_Haved.gameObject.SetActive(false);
        }

        BindButton(btnIcon, delegate
        {
            ShowPropFunc(skin, this);
            // A flag of 0 is the unseen case for which ShowRedPoint turned the red point on.
            if (skinFlag == 0)
            {
                MessageHandler.OnMountSkinFlag(skin.id);
                MountRedPointTipper mountRedPointTipper =
                    Instance.Get<RedPointTiperManager>()
                        .GetRedPointTipper(
                            RedPointTiperManager.RedPointTippperKind.MountRedPointTipper) as MountRedPointTipper;
                mountRedPointTipper.ForceRefresh();
                if (redPointIcon != null)
                {
                    redPointIcon.gameObject.SetActive(false);
                }
            }
        });
        txtName.text = TextManager.GetNameString(skin.name);
        var icon = UtilTools.StringBuilder(ResourceDefine.IconItemPath, skin.Photo);
        BindImage(imageIcon, icon, null);
        // Levels 0 to 4 pick the frame sprite of that name and anything else falls back to "0",
        // e.g. 7 gives "0" and 3 gives "3".
        frame.spriteName = ((skin.ColorLevel >= 0 && skin.ColorLevel <= 4) ? skin.ColorLevel : 0).ToString();
    }

    public void SetSelected(bool isSelected)
    {
        if (selected != null)
        {
            selected.gameObject.SetActive(isSelected);
        }
    }

    /// <summary>
    /// Returns state 0 and newSkinFlag 0 without touching anything when the red point image is absent.
    /// With no skin data it returns state -1 and flag 1, so an unowned skin is never sent as newly
    /// seen.
    /// </summary>
    public void ShowRedPoint(string id, out int state, out int newSkinFlag)
    {
        state = 0;
        newSkinFlag = 0;
        if (redPointIcon == null)
        {
            return;
        }

        redPointIcon.gameObject.SetActive(false);
        var data =
            ObjectManager.mRole.GetNoRemoteSkinDataByID(id);
        if (data == null)
        {
            state = -1;
            newSkinFlag = 1;
        }
        else
        {
            state = data.state;
            newSkinFlag = data.newSkinFlag;
            if (data.newSkinFlag == 0)
            {
                redPointIcon.gameObject.SetActive(true);
            }
        }

        // An unowned skin that the role can unlock gets the red point even though its flag is 1.
        if (state == -1 && ObjectManager.mRole.CanHaveUnLockMountSkin(id))
        {
            redPointIcon.gameObject.SetActive(true);
            CanUnlock = true;
        }
    }
}
