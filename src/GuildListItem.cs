/*
 * Shows one row of a guild list and reports clicks to the GuildListPanel, which handles selection.
 * RefreshGuildListItem stores the GuildListUnit and fills the name, level, leader, member count
 * and power labels, and it shows the applied marker when apply is 1. OnClose clears the cached
 * labels and the stored data.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildListItem : SubPanelLogic
{
    Text textGuildName;
    Text textGuildLv;
    Text textLeaderName;
    Text textMemberCo;
    Text textPower;
    GameObject imageSelected;

    GameObject applyGo;

    public GuildListUnit data;

    protected override void OnInit()
    {
        base.OnInit();

        textGuildName = gameObject.FindChild<Text>("Name/GuildName");
        textGuildLv = gameObject.FindChild<Text>("Lv/GuildLv");
        textLeaderName = gameObject.FindChild<Text>("Leader/LeaderName");
        textMemberCo = gameObject.FindChild<Text>("Member/MemberCount");
        textPower = gameObject.FindChild<Text>("Fight/FightNum");
        imageSelected = gameObject.FindChild("Selected");
        applyGo = gameObject.FindChild("Applyed");

        // The panel is looked up on every click, so nothing happens when no GuildListPanel is
        // open.
        BindButton(gameObject.GetComponent<Button>(), () =>
        {
            GuildListPanel panel = UIManager.GetPanelScript<GuildListPanel>();
            if (panel != null)
            {
                panel.OnSelectGuildItem(this);
            }
        }, UIBase.ButtonAniType.none);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
    }

    protected override void OnClose()
    {
        base.OnClose();

        textGuildName = null;
        textGuildLv = null;
        textLeaderName = null;
        textMemberCo = null;
        textPower = null;
        data = null;
    }

    public void RefreshGuildListItem(GuildListUnit _data)
    {
        // Without a local role, or with null data, nothing is redrawn and the earlier row contents
        // stay.
        if (ObjectManager.mRole == null)
        {
            return;
        }
        if (_data == null)
        {
            return;
        }
        data = _data;
        this.BindText(textGuildName, data.guildName);
        this.BindText(textGuildLv, data.level.ToString());
        this.BindText(textLeaderName, data.captainName);
        // The member count is shown as current/max, e.g. 12 of 30 shows as "12/30".
        this.BindText(textMemberCo, string.Format("{0}/{1}", data.num, data.maxNum));
        this.BindText(textPower, data.guildPower.ToString());

        applyGo.SetActive(data.apply == 1);
    }

    public void SetSelected(bool show)
    {
        imageSelected.SetActive(show);
    }
}
