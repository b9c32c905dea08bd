/*
 * Intro sub-panel whose only bound button asks the guild fight panel, assigned through the public
 * field, to open its glory aura info sub-UI.
 */
using UnityEngine;
using UnityEngine.UI;
using Galletro.GameData;
using Galletro.Client.Core.Util;

public class SubIntroduceInfoPanel : SubPanelLogic
{
    public GuildFightPanel guildFightPanel;

    protected override void OnInit()
    {
        base.OnInit();
        BindButton("BtnGloryAuraInfo", OnClickGloryAuraInfoBtn);
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    private void OnClickGloryAuraInfoBtn()
    {
        guildFightPanel.OpenSubUI(GuildFightPanel.SubUIType.GloryAuraInfo);
    }
}
