/*
 * Shows one skill slot in the skill panel. Open fills it by skill index from the skill data view
 * or, when the view has no entry, from the role's skill list with a lock label. OnRefresh swaps in
 * new data, plays a sound and restarts a level effect. The static currentSkill, shared by all
 * items, holds the highlighted slot; clicks move the highlight there and raise the static
 * onSelectedEvent. BUpgrade only checks whether the slot can level up.
 */
using System;
using Assets.Scripts.UI.Panel;
using UnityEngine;
using UnityEngine.UI;

public class SkillItem : SubPanelLogic
{
	/// <summary>
	/// The item whose selected background is shown; set only by OnClickSkillItem and read by Open
	/// to restore the highlight.
	/// </summary>
	public static SkillItem currentSkill;

	private Image selectedBg;

	private UGUISprite skillIcon;

	private Text skillLv;

	private Text unlockLv;

	private GameObject unlockImage;

	private UIText skillName;

	private Button bg;

	public SkillDataViewObjectItem info;

	/// <summary>
	/// Gets the skill template index and true after every background click, even when the click
	/// left the selection unchanged.
	/// </summary>
	public static Action<int, bool> onSelectedEvent;

	private GameObject lvEffect;

	public override void Init()
	{
		selectedBg = base.gameObject.FindChild<Image>("selectBg", null);
		skillIcon = base.gameObject.FindChild<UGUISprite>("skillIcon", null);
		skillLv = base.gameObject.FindChild<Text>("skillLevel", null);
		skillName = base.gameObject.FindChild<UIText>("skillName", null);
		bg = base.gameObject.FindChild<Button>("bg", null);
		unlockLv = base.gameObject.FindChild<Text>("UnLock", null);
		unlockImage = base.gameObject.FindChild("UnlockImage", null);
		BindButton(bg, delegate
		{
			OnClickSkillItem();
			if (onSelectedEvent != null)
			{
				onSelectedEvent(info.skillTpl.index, true);
			}
		}, UIBase.ButtonAniType.shake, true, 0f, 118);
	}

	public override void Open(params object[] args)
	{
		// args[0] must be a boxed int; any other argument type throws here.
		int cur = (int)args[0];
		info = Instance.Get<SkillDataView>().GetSkillByIndex(cur);
		if (info == null)
		{
			info = new SkillDataViewObjectItem();
			// Index cur is read at cur - 1 in the role list, so index 3 reads entry 2.
			Skill skillInfo = ObjectManager.mRole.GetSkillInfo(cur - 1);
			info.level = 1;
			info.skillID = skillInfo.oldSkillID;
			info.skillTpl = skillInfo;
			unlockLv.gameObject.SetActive(true);
			unlockImage.SetActive(true);
			unlockLv.text = string.Format(TextManager.GetString("UnLockSkill"), skillInfo.unLockLv);
			UIHelp.ShowLimitLevel(unlockLv, skillInfo.unLockLv, false, "UnLockSkill", true);
		}
		else
		{
			unlockLv.gameObject.SetActive(false);
			unlockImage.SetActive(false);
		}
		InitSkillProp(info);
		// Re-highlights the current item and clears this one unless it is current, so opening
		// items keeps the existing selection.
		if (currentSkill != null)
		{
			currentSkill.OnSelected();
		}
		if (currentSkill != this)
		{
			OnUnSelected();
		}
		skillIcon.spriteName = info.skillTpl.spriteName;
		skillName.text = TextManager.GetNameString(info.skillTpl.skillName);
	}

	protected override void OnRefresh(params object[] args)
	{
		SkillDataViewObjectItem newInfo = args[0] as SkillDataViewObjectItem;
		if (newInfo == null)
		{
			return;
		}
		info = newInfo;
		InitSkillProp(info);
		SoundControl.PlayUIAudio(135);
		// Removes the previous effect before spawning a new one, whose instance LoadEffectLink
		// stores for later removal.
		if (lvEffect != null)
		{
			DestroyUtils.GameDestory(lvEffect, false, null);
		}
		UtilTools.InstantiateUIEffect(transform, "EUI_Meridians09", Vector3.one, Vector3.zero, UIManager.GetPanelScript<SkillPanel>().UIFlag, LoadEffectLink);
	}

	private void LoadEffectLink(GameObject obj)
	{
		lvEffect = obj;
	}

	public void OnSelected()
	{
		if (selectedBg != null)
		{
			selectedBg.gameObject.SetActive(true);
		}
	}

	public void OnUnSelected()
	{
		if (selectedBg != null)
		{
			selectedBg.gameObject.SetActive(false);
		}
	}

	private void InitSkillProp(SkillDataViewObjectItem skillInfo)
	{
		skillLv.text = UtilTools.StringBuilder("Lv." + skillInfo.level);
	}

	public void OnClickSkillItem()
	{
		if (info != null && info.level != 0)
		{
			if (currentSkill != null)
			{
				currentSkill.OnUnSelected();
			}
			currentSkill = this;
			currentSkill.OnSelected();
		}
	}

	public bool BUpgrade(bool tip = true)
	{
		if (info == null)
		{
			return false;
		}
		if (ObjectManager.mRole == null)
		{
			return false;
		}
		// The failure tip shows (mLevel + 1) times UIShowLevelTimes, so level 10 with a factor of
		// 1 shows 11.
		if (!info.Upgrade(ObjectManager.mRole.mLevel))
		{
			if (tip)
			{
				SystemText.ShowMsgTips(string.Format(TextManager.GetString("sys_info_citta_001"), (ObjectManager.mRole.mLevel + 1) * UIHelp.UIShowLevelTimes), PromptType.Style.FAILED);
			}
			return false;
		}
		// Even after the level check passes, a missing upgrade template still makes this return
		// false.
		SkillLvUpTemplate skillUpGradeInfo = ObjectManager.mRole.GetSkillUpGradeInfo(info);
		if (skillUpGradeInfo == null)
		{
			return false;
		}
		return true;
	}

	protected override void OnClose()
	{
		base.OnClose();
		// Removes the effect so it does not stay behind after the item closes.
		if (lvEffect != null)
		{
			DestroyUtils.GameDestory(lvEffect, false, null);
		}
	}
}
