/*
 * Fills one row of the marriage candidate list from a FriendRecordItem passed as the first Open
 * argument: portrait, name, career, level, power, online state and intimacy progress. OnInit must
 * run first to look up the child widgets, and any widget that was not found is skipped. The
 * Confess button sends a confession request for that friend and hides the owning MarryListPanel,
 * which the list sets in fatherPanel before opening the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarryItem : SubPanelLogic
{
    private Text             lblName;
    private UGUISprite       icon;
    private Text             jobs;
    private Text             level;
    private Text             power;
    private Text             intimacyLevel;
    private Slider           intimacySlider;
    private Text             intimacyExp;
    private Text             state;
    private Button           confess;
    /// <summary>
    /// Set by MarryListPanel before Init so that Confess can close the whole list; if it is left
    /// null, the request is still sent but nothing is hidden.
    /// </summary>
    public  MarryListPanel   fatherPanel;

    protected override void OnInit()
    {
        base.OnInit();
        lblName        = gameObject.FindChild<Text>("Name");
        icon           = gameObject.FindChild<UGUISprite>("icon");
        jobs           = gameObject.FindChild<Text>("Job");
        level          = gameObject.FindChild<Text>("Level");
        intimacyLevel  = gameObject.FindChild<Text>("IntimacyLevel");
        intimacySlider = gameObject.FindChild<Slider>("IntimacySlider");
        intimacyExp    = gameObject.FindChild<Text>("IntimacyExp");
        power          = gameObject.FindChild<Text>("Power");
        state          = gameObject.FindChild<Text>("State");
        confess        = gameObject.FindChild<Button>("Confess");
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        // With no arguments, no widget is updated and the row keeps whatever it showed before.
        if(args.Length > 0)
        {
            FriendRecordItem friend = (FriendRecordItem)args[0];
            if(null != icon)
            {
                string iconStr = UtilTools.GetSpriteName(friend.job, friend.sex);
                if (!string.IsNullOrEmpty(iconStr))
                {
                    icon.spriteName = iconStr;
                }
            }

            if(null != lblName)
            {
                lblName.text = friend.name;
            }

            if(null != jobs)
            {
                jobs.text = TextManager.GetString(UtilTools.StringBuilder("CreateRole_Career_0", friend.job));
            }

            if(null != level)
            {
                UIHelp.ShowOtherLevel(level, friend.level, false, string.Empty , 0);
            }

			if(null != intimacyLevel)
			{
                intimacyLevel.text = friend.intimacyLevel.ToString();
			}

			if(null != intimacySlider && null != intimacyExp)
			{
				// Progress is measured against the template for the current intimacy level: 30 exp
				// against an Exp of 120 shows "30/120" with the slider at 0.25. A missing template
				// is treated as the top level and shows MAX with a full bar.
				IntimacyLevelUp intimacyUpData =
				TemplateManager.GetTemplateData<IntimacyLevelUpData>().GetTemplate(friend.intimacyLevel);
				if(null != intimacyUpData)
				{
                    intimacyExp.text = UtilTools.StringBuilder(friend.intimacyExp, "/", intimacyUpData.Exp);
                    intimacySlider.value = (float)friend.intimacyExp / (float)intimacyUpData.Exp;
				}
				else
				{
					intimacyExp.text = "MAX";
					intimacySlider.value = 1;
				}
			}

			if(null != power)
			{
                UIHelp.ShowPower(power, friend.power);
			}

			if(null != state)
			{
				if(friend.online == 1)
				{
					state.text = TextManager.GetString("FriendPanel_Title_Online");
				}
				else
				{
					state.text = TextManager.GetString("FriendPanel_Title_Offline");
				}
			}

			if(null != confess)
			{
                // The lambda captures this call's friend, so the button targets the record most
                // recently opened into this row.
                BindButton(confess, ()=>{ Confess(friend); }, ButtonAniType.shake);
			}
        }
    }

    private void Confess(FriendRecordItem player)
    {
        MessageHandler.OnLogicConfess(player.id);
        if (null != fatherPanel)
        {
            fatherPanel.Hide();
        }
    }
}
