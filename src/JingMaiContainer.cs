/*
 * Builds one meridian page from its child objects: thirteen passive skill slots named Meridian01
 * to Meridian13 and six acupoint slots named Acupoint01 to Acupoint06. Init gives each child its
 * component and initialises it. Open takes a meridian type and a selected slot index, fills the
 * skill slots from the role's passive skills of that type, and opens every acupoint with the same
 * type. It then hooks that type's red-point tipper so the acupoint badges follow it. OnClose
 * closes every slot and unhooks the tipper callback.
 */
using RedPoint;
using System;
using System.Collections.Generic;
using UnityEngine;
using Logic;

public class JingMaiContainer : SubPanelLogic
{
	private List<PassiveSkillInfo> passiveSkillList = new List<PassiveSkillInfo>();

	public static JingMaiContainer currentJingMaiContainer;

	public PassiveSkillItem[] passiveSkillItems = new PassiveSkillItem[13];

	/// <summary>
	/// Init replaces this two-element array with a six-element one before anything else in this
	/// class uses it.
	/// </summary>
	public AcupointItem[] acupointItems = new AcupointItem[2];

	public Action<PassiveSkillInfo> callBack;

	public int type;

	private MeridianRedPointTipper meridianRedTipper;

	private GameObject[] redPoints;

	public override void Init()
	{
		// The loops below call Init on every slot, so all thirteen Meridian children and all six
		// Acupoint children must exist.
		this.acupointItems = new AcupointItem[6];
		this.passiveSkillItems = new PassiveSkillItem[13];
		this.passiveSkillList = new List<PassiveSkillInfo>();
		GameObject meridian1 = base.gameObject.FindChild("Meridian01", null);
		if (meridian1 != null)
		{
			this.passiveSkillItems[0] = meridian1.AddComponent<PassiveSkillItem>();
		}
		GameObject meridian2 = base.gameObject.FindChild("Meridian02", null);
		if (meridian2 != null)
		{
			this.passiveSkillItems[1] = meridian2.AddComponent<PassiveSkillItem>();
		}
		GameObject meridian3 = base.gameObject.FindChild("Meridian03", null);
		if (meridian3 != null)
		{
			this.passiveSkillItems[2] = meridian3.AddComponent<PassiveSkillItem>();
		}
		GameObject meridian4 = base.gameObject.FindChild("Meridian04", null);
		if (meridian4 != null)
		{
			this.passiveSkillItems[3] = meridian4.AddComponent<PassiveSkillItem>();
		}
		GameObject meridian5 = base.gameObject.FindChild("Meridian05", null);
		if (meridian5 != null)
		{
			this.passiveSkillItems[4] = meridian5.AddComponent<PassiveSkillItem>();
		}
		GameObject meridian6 = base.gameObject.FindChild("Meridian06", null);
		if (meridian6 != null)
		{
			this.passiveSkillItems[5] = meridian6.AddComponent<PassiveSkillItem>();
		}
		GameObject meridian7 = base.gameObject.FindChild("Meridian07", null);
		if (meridian7 != null)
		{
			this.passiveSkillItems[6] = meridian7.AddComponent<PassiveSkillItem>();
		}
		GameObject meridian8 = base.gameObject.FindChild("Meridian08", null);
		if (meridian8 != null)
		{
			this.passiveSkillItems[7] = meridian8.AddComponent<PassiveSkillItem>();
		}
		GameObject meridian9 = base.gameObject.FindChild("Meridian09", null);
		if (meridian9 != null)
		{
			this.passiveSkillItems[8] = meridian9.AddComponent<PassiveSkillItem>();
		}
		GameObject meridian10 = base.gameObject.FindChild("Meridian10", null);
		if (meridian10 != null)
		{
			this.passiveSkillItems[9] = meridian10.AddComponent<PassiveSkillItem>();
		}
		GameObject meridian11 = base.gameObject.FindChild("Meridian11", null);
		if (meridian11 != null)
		{
			this.passiveSkillItems[10] = meridian11.AddComponent<PassiveSkillItem>();
		}
		GameObject meridian12 = base.gameObject.FindChild("Meridian12", null);
		if (meridian12 != null)
		{
			this.passiveSkillItems[11] = meridian12.AddComponent<PassiveSkillItem>();
		}
		GameObject meridian13 = base.gameObject.FindChild("Meridian13", null);
		if (meridian13 != null)
		{
			this.passiveSkillItems[12] = meridian13.AddComponent<PassiveSkillItem>();
		}
		GameObject acupoint1 = base.gameObject.FindChild("Acupoint01", null);
		if (acupoint1 != null)
		{
			this.acupointItems[0] = acupoint1.AddComponent<AcupointItem>();
		}
		GameObject acupoint2 = base.gameObject.FindChild("Acupoint02", null);
		if (acupoint2 != null)
		{
			this.acupointItems[1] = acupoint2.AddComponent<AcupointItem>();
		}
		GameObject acupoint3 = base.gameObject.FindChild("Acupoint03", null);
		if (acupoint3 != null)
		{
			this.acupointItems[2] = acupoint3.AddComponent<AcupointItem>();
		}
		GameObject acupoint4 = base.gameObject.FindChild("Acupoint04", null);
		if (acupoint4 != null)
		{
			this.acupointItems[3] = acupoint4.AddComponent<AcupointItem>();
		}
		GameObject acupoint5 = base.gameObject.FindChild("Acupoint05", null);
		if (acupoint5 != null)
		{
			this.acupointItems[4] = acupoint5.AddComponent<AcupointItem>();
		}
		GameObject acupoint6 = base.gameObject.FindChild("Acupoint06", null);
		if (acupoint6 != null)
		{
			this.acupointItems[5] = acupoint6.AddComponent<AcupointItem>();
		}
		for (int i = 0; i < this.passiveSkillItems.Length; i++)
		{
			this.passiveSkillItems[i].Init();
		}
		for (int j = 0; j < this.acupointItems.Length; j++)
		{
			this.acupointItems[j].Init();
		}
		// Red points are kept in acupoint order, so redPoints[k] belongs to acupointItems[k].
		this.redPoints = new GameObject[]
		{
			acupoint1.FindChild("redPoint", null),
			acupoint2.FindChild("redPoint", null),
			acupoint3.FindChild("redPoint", null),
			acupoint4.FindChild("redPoint", null),
			acupoint5.FindChild("redPoint", null),
			acupoint6.FindChild("redPoint", null)
		};
	}

	public override void Open(params object[] args)
	{
		if (args == null)
		{
			return;
		}
		this.type = (int)args[0];
		int selectIndex = (int)args[1];
		// At most thirteen skills fit; entry i fills slot i and is opened with the skill's own
		// type and index.
		this.passiveSkillList = ObjectManager.mRole.passiveSkillRecordData.GetPassiveSkillInfoListByType(this.type);
		int openedCount = 0;
		for (int i = 0; i < this.passiveSkillList.Count; i++)
		{
			openedCount++;
			this.passiveSkillItems[i].Open(new object[]
			{
				this.passiveSkillList[i].passiveSkill.type,
				this.passiveSkillList[i].passiveSkill.index
			});
		}
		// Slots past the end of the list are opened with this page's type and their own slot
		// index; with 9 skills, slots 9 to 12 get (type, 9) to (type, 12).
		for (int j = openedCount; j < this.passiveSkillItems.Length; j++)
		{
			this.passiveSkillItems[j].Open(new object[]
			{
				this.type,
				j
			});
		}
		// selectIndex must lie between 0 and 12; it marks the chosen slot through the static
		// PassiveSkillItem.selectObj.
		PassiveSkillItem.selectObj = this.passiveSkillItems[selectIndex];
		for (int k = 0; k < this.acupointItems.Length; k++)
		{
			// Each acupoint receives (type, k) and derives its position type*6+k+1 from them.
			this.acupointItems[k].Open(new object[]
			{
				this.type,
				k
			});
		}
		this.InitAcupointRedPoint(this.type);
	}

	private void InitAcupointRedPoint(int type)
	{
		// The child tipper for this type is taken from the passive-skill red-point tipper.
		// ForceRefreshAllChild follows SetPanelAction so that its refresh can report through the
		// new callback.
		this.meridianRedTipper = Instance.Get<RedPointTiperManager>().GetRedPointTipper(RedPointTiperManager.RedPointTippperKind.PassiveSkillRedPointTipper).GetChild<MeridianRedPointTipper>(type);
		if (this.meridianRedTipper != null)
		{
			this.meridianRedTipper.SetPanelAction(new Action<int, bool>(this.MeridianRedCallBack));
			this.meridianRedTipper.ForceRefreshAllChild();
		}
	}

	/// <summary>
	/// Child indices from 13 upward belong to acupoints: 13 maps to redPoints[0] and 18 to
	/// redPoints[5]; lower indices are ignored here.
	/// </summary>
	private void MeridianRedCallBack(int arg1, bool arg2)
	{
		if (arg1 >= 13)
		{
			this.redPoints[arg1 - 13].SetActive(arg2);
		}
	}

	protected override void OnClose()
	{
		base.OnClose();
		this.HideJingmai();
	}

	public void HideJingmai()
	{
		// Every entry is checked for null, so this also works when some children were not found in
		// Init.
		if (this.acupointItems != null && this.acupointItems.Length > 0)
		{
			for (int i = 0; i < this.acupointItems.Length; i++)
			{
				if (this.acupointItems[i] != null)
				{
					this.acupointItems[i].Close();
				}
			}
		}
		if (this.passiveSkillItems != null && this.passiveSkillItems.Length > 0)
		{
			for (int j = 0; j < this.passiveSkillItems.Length; j++)
			{
				if (this.passiveSkillItems[j] != null)
				{
					this.passiveSkillItems[j].Close();
				}
			}
		}
		// Clearing the panel action stops the tipper from calling back into this page after it
		// closes.
		if (this.meridianRedTipper != null)
		{
			this.meridianRedTipper.SetPanelAction(null);
		}
	}
}
