/*
 * Shows the icon and name of one passive skill and reports its id through the static onSelectEvent
 * when tapped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CurrentPassiveSkill : SubPanelLogic
{
	private UGUISprite passiveSkillIcon;

	private Button passiveBtn;

	private Text passiveSkillName;

	public PassiveSkill passiveSkill;

	public static Action<int> onSelectEvent;

	public int passiveSkillId;

	public override void Init()
	{
		this.passiveSkillIcon = base.gameObject.FindChild<UGUISprite>("skillIcon", null);
		this.passiveBtn = base.gameObject.FindChild<Button>("skillIcon", null);
		this.passiveSkillName = base.gameObject.FindChild<Text>("skillName", null);
		base.BindButton(this.passiveBtn, delegate
		{
			this.OnClickPassiveSkill();
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
	}

	public override void Open(params object[] args)
	{
		if (args == null)
		{
			return;
		}
		// args[0] must be a numeric string: a non-string becomes null and int.Parse then throws.
		// An unknown id leaves the previous skill's fields and display in place.
		string idText = args[0] as string;
		this.passiveSkill = ObjectManager.mRole.GetPassivitySkill(int.Parse(idText));
		if (this.passiveSkill == null)
		{
			return;
		}
		this.passiveSkillId = this.passiveSkill.id;
		this.passiveSkillName.text = TextManager.GetNameString(this.passiveSkill.name);
		this.passiveSkillIcon.spriteName = this.passiveSkill.spriteName;
	}

	public void OnClickPassiveSkill()
	{
		// Uses the skill loaded in Open; the event fires only when something has subscribed.
		if (CurrentPassiveSkill.onSelectEvent != null)
		{
			CurrentPassiveSkill.onSelectEvent(this.passiveSkill.id);
		}
	}
}
