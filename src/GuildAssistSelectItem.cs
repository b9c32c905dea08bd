/*
 * Provides a pooled tile for one item that can be requested for guild assistance, built from a
 * GuildMutualItemTpl. It shows the item's name, icon and a background sprite chosen by quality
 * level. Tapping marks the tile and reports the item ID and the tile itself to guildInfoPanel. The
 * creator assigns that public field, and the tap reports nothing while it is null. SetSelect is
 * public so the marker can be set or cleared from outside.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;

public class GuildAssistSelectItem : SubPanelLogic
{
    UGUISprite imageBG;
    GameObject selectGo;
    Image icon;
    Text textName;
    GuildMutualItemTpl data;
    public GuildInfoPanel guildInfoPanel;

    protected override void OnInit()
    {
        base.OnInit();

        imageBG = gameObject.FindChild<UGUISprite>("BG");
        selectGo = gameObject.FindChild("Selected");
        icon = gameObject.FindChild<Image>("Icon");
        textName = gameObject.FindChild<Text>("NameStr");

        BindButton(imageBG.GetComponent<Button>(), OnClickSelf, UIBase.ButtonAniType.none);

        selectGo.SetActive(false);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        if(args.Length != 1)
        {
            LogSystem.Log("GuildAssistSelectItem OpenParam Error");
            Hide();
            return;
        }

        data = (GuildMutualItemTpl)args[0];

        RefreshUI();
    }

    protected override void OnClose()
    {
        base.OnClose();
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_GuildAssistSelectItem, gameObject);
    }

    private void RefreshUI()
    {        
        var tempItem = UtilsProp.GetItemInfo(data.IteamID);
        BindText(textName, ObjectManager.mRole.GetName(tempItem));
        BindImage(icon, UtilsProp.GetItemIconPath(tempItem));
        // Color levels outside 0 to 4 fall back to sprite "0". For example, level 3 gives "3",
        // while 7 or -1 gives "0".
        imageBG.spriteName = (tempItem.iColorLevel < 0 || tempItem.iColorLevel > 4 ? 0 : tempItem.iColorLevel).ToString();
    }

    void OnClickSelf()
    {
        SetSelect(true);
        if(guildInfoPanel != null)
        {
            guildInfoPanel.SetSelectAssistItem(data.IteamID, this);
        }
    }

    public void SetSelect(bool b)
    {
        if(selectGo != null)
        {
            selectGo.SetActive(b);
        }
    }    
}
