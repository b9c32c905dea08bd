/*
 * Shows one acupoint slot of a meridian page and passes clicks to whoever listens on the static
 * selection event. Open turns a type and index into a slot position, loads that slot's meridian
 * data and template, and then refreshes. Refresh uses the prerequisite passive skill to pick one
 * of three looks: locked, unlocked with a gem from MeridianDataView, or unlocked without a gem,
 * which loads a link effect. That effect loads asynchronously, so isLoadingEffect and
 * LoadEffectLink coordinate it with later refreshes and with OnClose, which destroys the effect
 * and the gem material.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using Logic;

public class AcupointItem : SubPanelLogic
{
	private Image gemSp;

	private UGUISprite acupointSp;

	private AcupointTemplate acuTemp;

	private Meridian info;

	private Image nextArrow;

	public static Action<Meridian> onSelectedEvent;

	public static Meridian curSelectMeridan;

	private GameObject effectObj;

	private GameObject openEffectObj;

	private Button acupointBtn;

	private GameObject effectLink;

	private int pos;

	private Text bianLv;

	private Image expProgress;

	/// <summary>
	/// True from the moment an effect load starts until LoadEffectLink receives the object, so a
	/// second load is not started while one is pending.
	/// </summary>
	private bool isLoadingEffect;

	private UGUISprite colorLevel;

	public override void Init()
	{
		this.isLoadingEffect = false;
		this.gemSp = base.gameObject.FindChild<Image>("GemIcon", null);
		this.acupointSp = base.gameObject.FindChild<UGUISprite>("acupoint", null);
		this.nextArrow = base.gameObject.FindChild<Image>("next", null);
		this.acupointBtn = base.gameObject.FindChild<Button>("acupoint", null);
		this.bianLv = base.gameObject.FindChild<Text>("bianLv", null);
		this.expProgress = base.gameObject.FindChild<Image>("progress", null);
		this.colorLevel = base.gameObject.FindChild<UGUISprite>("colorLevel", null);
		base.BindButton(this.acupointBtn, delegate
		{
			this.OnClickAcupoint();
		}, UIBase.ButtonAniType.none, true, 0f, 118);
	}

	public override void Open(params object[] args)
	{
		if (args == null)
		{
			return;
		}
		int type = (int)args[0];
		int index = (int)args[1];
		// Each type has six slots numbered from 1: type 2 and index 3 give 2*6+3+1 = 16, the key
		// later looked up in meridianPosItemDic.
		this.pos = type * 6 + index + 1;
		this.info = ObjectManager.mRole.GetAcupointInfo(type, index);
		if (this.info == null)
		{
			return;
		}
		this.acuTemp = TemplateManager.GetTemplateData<AcupointData>().GetAcupointInfoById(this.info.ID);
		this.Refresh(new object[]
		{
			this.pos
		});
	}

	protected override void OnClose()
	{
		base.OnClose();
		if (null != this.effectLink)
		{
			DestroyUtils.GameDestory(this.effectLink, false, null);
			this.effectLink = null;
		}
		if (this.gemSp.material != null)
		{
			DestroyUtils.AssetDestroy(this.gemSp.material);
		}
	}

	protected override void OnRefresh(params object[] args)
	{
		this.pos = (int)args[0];
		if (this.acuTemp == null)
		{
			LogSystem.LogWarning(new object[]
			{
				this.pos
			});
		}
		this.expProgress.gameObject.SetActive(false);
		this.bianLv.gameObject.SetActive(false);
		this.colorLevel.gameObject.SetActive(false);
		// The prerequisite skill sets the state: not learned, learned below prevSkillLv, or
		// learned high enough.
		PassiveSkillInfo passiveSkillInfoByID = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoByID(this.acuTemp.prevSkillId);
		if (passiveSkillInfoByID == null)
		{
			this.gemSp.gameObject.SetActive(false);
			// The sprite name holds two comma-separated names; the first is the locked look and
			// the second, used below, the unlocked one.
			this.acupointSp.spriteName = this.info.spriteName.Split(new char[]
			{
				','
			})[0];
		}
		else if (passiveSkillInfoByID.level < this.acuTemp.prevSkillLv)
		{
			this.gemSp.gameObject.SetActive(false);
			this.acupointSp.spriteName = this.info.spriteName.Split(new char[]
			{
				','
			})[0];
			if (null != this.effectLink)
			{
				DestroyUtils.GameDestory(this.effectLink, false, null);
				this.effectLink = null;
			}
			this.nextArrow.fillAmount = 0f;
		}
		else
		{
			MeridianItem meridianItem;
			if (Instance.Get<MeridianDataView>().meridianPosItemDic.TryGetValue(this.pos, out meridianItem))
			{
				if (null != this.effectLink)
				{
					DestroyUtils.GameDestory(this.effectLink, false, null);
					UIManager.GetPanelScript<SkillPanel>().effectDepth.Remove(this.effectLink);
					this.effectLink = null;
				}
				if (this.isLoadingEffect)
				{
					// A load started by an earlier refresh may still be pending, so this timer
					// destroys whatever effect it has delivered half a second from now.
					TimerManager.AddDelayTimer("destroyEffect", 0.5f, delegate(object[] data)
					{
						if (null != this.effectLink)
						{
							DestroyUtils.GameDestory(this.effectLink, false, null);
							UIManager.GetPanelScript<SkillPanel>().effectDepth.Remove(this.effectLink);
							this.effectLink = null;
						}
					}, new object[0]);
				}
				this.colorLevel.gameObject.SetActive(true);
				// Colour is zero-based while the sprite names start at 1: color 0 selects
				// "qixuepz_01".
				this.colorLevel.spriteName = "qixuepz_0" + (meridianItem.color + 1);
				this.expProgress.gameObject.SetActive(true);
				this.bianLv.gameObject.SetActive(true);
				// Progress is measured against the next level's requirement, and with no template
				// for totalLevel+1 the bar shows full; for example curExp 30 and NeedExp 120 give
				// 0.25, and the float casts avoid integer division.
				TplBainStoneLevel template = TemplateManager.GetTemplateData<BianstoneLevelData>().GetTemplate(meridianItem.totalLevel + 1);
				if (template == null)
				{
					this.expProgress.fillAmount = 1f;
				}
				else
				{
					this.expProgress.fillAmount = (float)meridianItem.curExp / (float)template.NeedExp;
				}
				this.bianLv.text = "Lv." + meridianItem.totalLevel;
				ItemInfo itemInfo = UtilsProp.GetItemInfo(meridianItem.itemID, 0);
				// The gem icon is made visible only once its image has loaded.
				base.BindImage(this.gemSp, ResourceDefine.IconItemPath + itemInfo.strPhoto, delegate
				{
					this.gemSp.gameObject.SetActive(true);
				});
				this.acupointSp.spriteName = this.info.spriteName.Split(new char[]
				{
					','
				})[1];
				this.nextArrow.DOFillAmount(1f, 0.5f).SetEase(Ease.InQuint);
			}
			else
			{
				this.nextArrow.DOFillAmount(1f, 0.5f).SetEase(Ease.InQuint);
				this.acupointSp.spriteName = this.info.spriteName.Split(new char[]
				{
					','
				})[1];
				this.gemSp.gameObject.SetActive(false);
				if (null == this.effectLink)
				{
					if (!this.isLoadingEffect)
					{
						// Only one load is started; refreshes that arrive while it is pending just
						// keep the flag set.
						UtilTools.InstantiateUIEffect(base.transform, "EUI_Meridians07", Vector3.one, Vector3.zero, UIManager.GetPanelScript<SkillPanel>().UIFlag, new Action<GameObject>(this.LoadEffectLink));
					}
					this.isLoadingEffect = true;
				}
			}
		}
	}

	private void LoadEffectLink(GameObject go)
	{
		// Registering with SkillPanel.effectDepth pairs with the Remove calls made when the gem
		// branch destroys this effect.
		this.effectLink = go;
		this.isLoadingEffect = false;
		UIManager.GetPanelScript<SkillPanel>().effectDepth.Add(go);
	}

	public void OnClickAcupoint()
	{
		if (AcupointItem.onSelectedEvent != null)
		{
			// This is set before the event fires, so handlers can read the selection from the
			// static field as well as from the argument.
			AcupointItem.curSelectMeridan = this.info;
			AcupointItem.onSelectedEvent(this.info);
		}
	}
}
