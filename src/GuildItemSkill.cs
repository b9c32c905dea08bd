/*
 * Shows one guild skill tile and keeps it in step with the player's guild skill levels. OnInit
 * registers an upgrade callback on the role's passive skill record, and OnClose unregisters the
 * same method, so the two must stay paired. OnOpen expects exactly one argument, the skill
 * template, and draws from it. Clicks are passed to the owning GuildInfoPanel, which must be
 * assigned before RefreshUI runs because the lock check goes through it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildItemSkill : SubPanelLogic
{
    UGUISprite imageIcon;
    Text textSkillName;
    Text textDesc;
    GameObject selectGo;
    GameObject lockGo;
    public GuildSkillInfoTpl skillData;

    public GuildInfoPanel guildInfoPanel;

	protected override void OnInit()
    {
        base.OnInit();
        imageIcon = gameObject.FindChild<UGUISprite>("SkillIcon");
        textSkillName = gameObject.FindChild<Text>("SkillName");
        textDesc = gameObject.FindChild<Text>("SkillDesc");
        selectGo = gameObject.FindChild("Selected");
        lockGo = gameObject.FindChild("Lock");

        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.passiveSkillRecordData.RegistGuildSkillUpgradeCallBack(OnGuildSkillRecordChange);
        }
		BindButton(this.gameObject.GetComponent<Button>(), OnClickSelf, UIBase.ButtonAniType.shake);
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // Any other argument count logs, closes the tile and skips drawing.
        if (args.Length != 1)
        {
            LogSystem.Log("GuildItemSkill OpenParam Error");
            Close();
            return;
        }
        skillData = args[0] as GuildSkillInfoTpl;
        RefreshUI();
    }

    protected override void OnClose()
    {
        base.OnClose();
        if (ObjectManager.mRole != null)
        {
            ObjectManager.mRole.passiveSkillRecordData.UnRegistGuildSkillUpgradeCallBack(OnGuildSkillRecordChange);
        }
    }

    public void RefreshUI()
    {
       BindText(textSkillName, TextManager.GetNameString(skillData.SkillID +"_Name"));
       imageIcon.spriteName = skillData.Icon;
       // An unlocked skill shows its current and maximum level; a locked skill shows the guild
       // level needed and turns the lock overlay on.
       if (guildInfoPanel.CheckSkillUnLock(skillData.SkillID))
       {
           int currLv = ObjectManager.mRole.passiveSkillRecordData.GetActiveGuildSkillLevel(skillData.SkillID.ToString());
           BindText(textDesc, string.Format(TextManager.GetUIString("GuildFightTimesFormat"),currLv,skillData.MaxLevel));
           lockGo.SetActive(false);
       }
       else
       {
           BindText(textDesc, string.Format(TextManager.GetString("GuildInfoPanel_SkillUnLockTips"),
               skillData.UnLockGuildLevel));
           lockGo.SetActive(true);
       }  
    }

    void OnClickSelf()
    {
        if (guildInfoPanel != null)
        {
            guildInfoPanel.SetCurSelectSkillItem(this);
        }
    }


    public void RefreshItem()
    {
        RefreshUI();
    }

    public void SetSelect(bool b)
    {
        if (selectGo != null)
            selectGo.SetActive(b);
    }


    void OnGuildSkillRecordChange(params object[] args)
    {
        // The callback's first argument is a skill ID compared as text, so only the tile for the
        // upgraded skill redraws.
        string skillID = args[0].ToString();
        if (skillID == skillData.SkillID.ToString())
        {
            RefreshUI();
        }
    }
}
