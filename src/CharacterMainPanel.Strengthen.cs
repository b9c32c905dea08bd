/*
 * Drives two equipment-upgrade views on the character panel: refining, with four lockable result
 * slots, and strengthening, with current and next stats, costs and strengthen-suit bonuses. Refine
 * lock state lives in blLockStates and is rebuilt only when the refine record changes, and lock
 * clicks only send a toggle message. Strengthening starts when an equip is selected:
 * OnShowStrengthenProp fills the labels and costs, and sets the shortfall flags that OnStrengthen
 * checks before StrengthenRequest sends the message. Server replies then show crit text through
 * StrengthenCallBack, and OnStrenghtenRefresh reselects the equip and redraws the suits.
 * _mSelectedEquipIndex, the cost counts and the b_ flags are shared by all these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Galletro.CharacterPackage;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.EquipSystem;
using Galletro.Monster;
using Galletro.NT;

public partial class CharacterMainPanel : PanelLogic
{
	/// <summary>
	/// Rebuilds oldDataDict from the whole refine record on each change, so mode, key and item are
	/// not read. Each equIndex in the record must be unique, since Dictionary.Add throws on a
	/// repeated key.
	/// </summary>
	private void OnRefineRecordChanged(RecordMode mode, int key, RefineApplyRecordItem item)
	{
		oldDataDict.Clear();
		for (int i = 0; i < ObjectManager.mRole.refineApplyRecordData.Data.Count; i++)
		{
			oldDataDict.Add(ObjectManager.mRole.refineApplyRecordData.Data[i].equIndex, ObjectManager.mRole.refineApplyRecordData.Data[i]);
		}
		// blLockStates always ends with exactly four entries, one per lock slot, because the other
		// methods index it 0 to 3 without bounds checks. A selected equip with no record gets four
		// zeros, meaning all unlocked.
		blLockStates.Clear();
		if (oldDataDict.ContainsKey(_mSelectedEquipIndex))
		{
			blLockStates.Add(oldDataDict[_mSelectedEquipIndex].lockData1);
			blLockStates.Add(oldDataDict[_mSelectedEquipIndex].lockData2);
			blLockStates.Add(oldDataDict[_mSelectedEquipIndex].lockData3);
			blLockStates.Add(oldDataDict[_mSelectedEquipIndex].lockData4);
		}
		else
		{
			blLockStates.Add(0);
			blLockStates.Add(0);
			blLockStates.Add(0);
			blLockStates.Add(0);
		}
		// Runs after the lock states are rebuilt, because the equip redraw and the cost rate below
		// both depend on the new lock count.
		PackDataViewBaseItem equipDataByIndex = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(_mSelectedEquipIndex);
		OnSetEquInfo(_mSelectedEquipIndex, equipDataByIndex, false);
		if (gaoJiCopperInfo != null && zhiZunYuanbaoInfo != null)
		{
			// Both cost widgets get the same multiplier, taken from the current number of locked
			// slots.
			gaoJiCopperInfo.ShowConsumeNums((int)ObjectManager.mRole.moneyData.MCopper, false, GetLockConsumeRate());
			zhiZunYuanbaoInfo.ShowConsumeNums((int)ObjectManager.mRole.moneyData.MGold, false, GetLockConsumeRate());
		}
	}

	/// <summary>
	/// Applies one refine result to the four slots. An unlocked slot shows its change: 5 becomes
	/// "+" in green and -3 shows red with its own minus sign. A locked slot keeps its display but
	/// has its Lock button disabled. updatas needs at least four entries, and any state other than
	/// 0 or 1 leaves a slot unchanged.
	/// </summary>
	private void ShowRefineAndUpdata(List<int> updatas)
	{
		for (int i = 0; i < 4; i++)
		{
			if (blLockStates[i] == 0)
			{
				GameObject unlockObj = _mRefinePropItems[i].FindChild("UnLock");
				if (updatas[i] >= 0)
				{
					_mPropUpValue[i].text = $"+<color=green>{updatas[i]}</color>";
				}
				else if (updatas[i] < 0)
				{
					_mPropUpValue[i].text = $"<color=red>{updatas[i]}</color>";
				}
				unlockObj.SetActive(false);
				_mPropUpValue[i].gameObject.SetActive(true);
			}
			else if (blLockStates[i] == 1)
			{
				Button button = _mRefinePropItems[i].FindChild<Button>("Lock");
				button.enabled = false;
			}
		}
	}

	/// <summary>
	/// Reads the role's BaptiseNum property into mRefineNum and shows it through a localized format
	/// string.
	/// </summary>
	private void RefineNumCallBack(IGameSceneObject sceneObject)
	{
		ObjectManager.mRole.mDataObject.QueryPropInt("BaptiseNum", ref mRefineNum);
		refineNum.text = string.Format(TextManager.GetUIString("RefinePanel_Desc2"), mRefineNum);
	}

	/// <summary>
	/// Returns every pooled prop item and clears the three parallel lists together, so that index i
	/// still refers to the same slot in each.
	/// </summary>
	private void ClearRefinePropItems()
	{
		for (int i = 0; i < _mRefinePropItems.Count; i++)
		{
			PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_RefinePropItem, _mRefinePropItems[i]);
		}
		_mRefinePropItems.Clear();
		_mPropUpValue.Clear();
		_mPropNowValue.Clear();
	}

	/// <summary>
	/// Each widget is destroyed and then set to null. The null check in OnRefineRecordChanged then
	/// skips cost updates until new widgets exist.
	/// </summary>
	private void ClearRefineCostItems()
	{
		if (gaoJiCopperInfo != null)
		{
			gaoJiCopperInfo.OnDestroy();
			gaoJiCopperInfo = null;
		}
		if (zhiZunYuanbaoInfo != null)
		{
			zhiZunYuanbaoInfo.OnDestroy();
			zhiZunYuanbaoInfo = null;
		}
	}

	/// <summary>
	/// lockConsumeRates is indexed by the number of locked slots. With two locks and entries
	/// "1","2","4", this returns 4. It returns 1 when the array is null or the count runs past its
	/// end.
	/// </summary>
	private int GetLockConsumeRate()
	{
		int lockNums = GetLockNums();
		if (lockConsumeRates != null && lockNums < lockConsumeRates.Length)
		{
			return UtilTools.IntParse(lockConsumeRates[lockNums]);
		}
		return 1;
	}

	/// <summary>
	/// Counts only entries equal to 1, so slots at 0 or any other value are treated as unlocked.
	/// </summary>
	private int GetLockNums()
	{
		int lockCount = 0;
		for (int i = 0; i < blLockStates.Count; i++)
		{
			if (blLockStates[i] == 1)
			{
				lockCount++;
			}
		}
		return lockCount;
	}

	/// <summary>
	/// Both buttons call the same toggle handler. Visibility shows the current state: Lock appears
	/// when the slot is locked and UnLock when it is unlocked.
	/// </summary>
	private void ShowLocks(int lockIndex, GameObject parentItem)
	{
		Button lockButton = parentItem.FindChild<Button>("Lock");
		Button unlockButton = parentItem.FindChild<Button>("UnLock");
		BindButton(lockButton, delegate
		{
			OnClickLockEvent(lockIndex);
		}, UIBase.ButtonAniType.shake);
		BindButton(unlockButton, delegate
		{
			OnClickLockEvent(lockIndex);
		}, UIBase.ButtonAniType.shake);
		lockButton.gameObject.SetActive(blLockStates[lockIndex] == 1);
		unlockButton.gameObject.SetActive(blLockStates[lockIndex] == 0);
	}

	/// <summary>
	/// Checks run in order. Without a month card nothing happens beyond a tip. Unlocking a locked
	/// slot is always allowed. A new lock needs the locked count to be below RefineLockNum, so with
	/// a limit of 2 and two slots locked, only the tip is shown.
	/// </summary>
	private void OnClickLockEvent(int index)
	{
		if (!CRoleObject.HaveMonthCard())
		{
			SystemText.ShowNoneSystemText("RefinePanel_LockTip2");
			return;
		}
		if (blLockStates[index] == 1)
		{
			OnMsgLock(index);
			return;
		}
		int lockNums = GetLockNums();
		if (lockNums >= GameConfigManager.GetIntVal("RefineLockNum"))
		{
			SystemText.ShowNoneSystemText(string.Format(TextManager.GetString("RefinePanel_LockTip1"), GameConfigManager.GetIntVal("RefineLockNum")));
		}
		else
		{
			OnMsgLock(index);
		}
	}

	/// <summary>
	/// If the template is missing, lockVipLevels keeps whatever value it had before.
	/// </summary>
	private void InitLocks()
	{
		TplVipRight template = TemplateManager.GetTemplateData<VipRightData>().GetTemplate("baptise_vip_lock_num");
		if (template != null)
		{
			lockVipLevels = template.valueArray;
		}
	}

	/// <summary>
	/// Looks up the lock allowance by VIP level, and levels past the end of the array use the last
	/// entry. lockVipLevels must not be empty, since Last throws on an empty sequence.
	/// </summary>
	private int GetCanLockNums()
	{
		int vipLevel = ObjectManager.mRole.VipLevel;
		if (vipLevel < lockVipLevels.Length)
		{
			return UtilTools.IntParse(lockVipLevels[vipLevel]);
		}
		return UtilTools.IntParse(lockVipLevels.Last());
	}

	/// <summary>
	/// Finds the first higher VIP level that allows more locks than now. With entries
	/// "0","1","1","2" and VIP 1, the current allowance is 1: level 2 gives no gain, so this
	/// returns 3. It returns -1 when no higher level gives more.
	/// </summary>
	private int GetNextVipLevel()
	{
		int vipLevel = ObjectManager.mRole.VipLevel;
		int canLockNums = GetCanLockNums();
		for (int i = vipLevel + 1; i < lockVipLevels.Length; i++)
		{
			if (canLockNums < UtilTools.IntParse(lockVipLevels[i]))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Math.Abs(state - 1) flips 0 to 1 and 1 to 0. The slot is sent 1-based. blLockStates is not
	/// changed here, since it is only rebuilt in OnRefineRecordChanged.
	/// </summary>
	private void OnMsgLock(int index)
	{
		int wantedState = Math.Abs(blLockStates[index] - 1);
		GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_EQUIP_Refine_LOCK_Click, (int)mNowRefineType, _mSelectedEquipIndex, index + 1, wantedState);
	}

	/// <summary>
	/// Shows strengthen info for one equip slot. An empty slot switches to the not-strengthen part
	/// and returns, keeping the previous selection and m_packItemInfo.
	/// </summary>
	private void OnShowStrengthenProp(NormalItem normalItem, int equipIndex)
	{
		PackDataViewBaseItem equipDataByIndex = Instance.Get<RoleEquipmentInfo>().GetEquipDataByIndex(equipIndex);
		if (equipDataByIndex == null)
		{
			_mStrengthenPart.SetActive(value: false);
			_mNotStrengthenPart.SetActive(value: true);
			return;
		}
		_mStrengthenPart.SetActive(value: true);
		_mNotStrengthenPart.SetActive(value: false);
		_mSelectedEquipIndex = equipIndex;
		// With the default argument this recycles the current middle item and sets it to null
		// before a new one is made.
		ClearPropSlotContent();
		_mEquipSelectedEff.transform.AttachTo(normalItem.transform, toZero: true);
		_mEquipSelectedEff.gameObject.SetActive(value: true);
		if (_mMidEquipItem != null)
		{
			UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, _mMidEquipItem.gameObject);
		}
		// Each created item opens the equip info when clicked. An existing strengthen item is
		// returned to the pool first, so every pooled object keeps a single owner.
		_mMidEquipItem = UIManager.CreateNormalItem(equipDataByIndex.itemInfo, 1, delegate
		{
			ShowEquipInfo(equipDataByIndex);
		});
		if (strEquipItem1 != null)
		{
			UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, strEquipItem1.gameObject);
		}
		strEquipItem1 = UIManager.CreateNormalItem(equipDataByIndex.itemInfo, 1, delegate
		{
			ShowEquipInfo(equipDataByIndex);
		});
		strEquipItem1.transform.AttachTo(strPoint, toZero: true);
		UIHelp.ShowLimitLevel(lblStrItemLv, equipDataByIndex.itemInfo.iLimitLevel, true, string.Empty, true);
		m_lblEquipName.text = ObjectManager.mRole.GetColorName(equipDataByIndex.itemInfo);
		int equipStrenMaxLv = ObjectManager.mRole.GetEquipStrenMaxLv(equipDataByIndex.itemInfo.strID, equipDataByIndex.itemInfo.quality);
		m_lblStrengthenLimitLv.text = string.Format(TextManager.GetUIString("StrengthenPanel_StrLimitLv"), equipStrenMaxLv);
		int equipBoxLvByIndex = Instance.Get<RoleEquipmentInfo>().GetEquipBoxLvByIndex(equipDataByIndex.index);
		normalItem.SetStrenLv(equipBoxLvByIndex);
		ClearPropSlotContent(clearItem: false);
		lblStrCurLv.text = $"+{equipBoxLvByIndex}";
		lblTopStrLv.text = $"+{equipBoxLvByIndex}";
		// At or above the maximum level, the buttons and cost items are hidden. Both costs are set
		// to zero so the refreshes clear the shortfall flags. The buttons are still rebound to
		// show the max-level tip.
		if (equipBoxLvByIndex >= equipStrenMaxLv)
		{
			lblStrLvMax.gameObject.SetActive(value: true);
			m_strengthenOne.gameObject.SetActive(value: false);
			m_strengthenFive.gameObject.SetActive(value: false);
			moneyItemObj.SetActive(false);
			stoneItemObj.SetActive(false);
			curReqMoneyCount = 0;
			curReqStoneCount = 0;
			RefreshCoinCost();
			RefreshStoneCost();
			strNextLv.gameObject.SetActive(value: false);
			EquipPropShow(equipDataByIndex, equipBoxLvByIndex, isMaxLv: true);
			BindButton(m_strengthenFive, OnStrengthenMax, UIBase.ButtonAniType.shake);
			BindButton(m_strengthenOne, OnStrengthenMax, UIBase.ButtonAniType.shake);
		}
		else
		{
			moneyItemObj.SetActive(true);
			stoneItemObj.SetActive(true);
			lblStrLvMax.gameObject.SetActive(value: false);
			m_strengthenOne.gameObject.SetActive(value: true);
			m_strengthenFive.gameObject.SetActive(value: true);
			BindButton(m_strengthenFive, delegate
			{
				OnStrengthen(EQUIP_STRENGTHEN_TYPE.EQUIP_STRENGTHEN_AUTO);
			}, UIBase.ButtonAniType.shake);
			BindButton(m_strengthenOne, delegate
			{
				OnStrengthen(EQUIP_STRENGTHEN_TYPE.EQUIP_STRENGTHEN_ONCE);
			}, UIBase.ButtonAniType.shake);
			m_strengehArrow.SetActive(value: true);
			strNextLv.gameObject.SetActive(value: true);
			lblStrNextLv.text = $"+{equipBoxLvByIndex + 1}";
			EquipPropShow(equipDataByIndex, equipBoxLvByIndex, isMaxLv: false);
			// Costs come from the template for the next level: at level 4, template 5 gives Money
			// and Material. Without a template both costs are zero, so nothing counts as short.
			EquipStrengthen template = TemplateManager.GetTemplateData<EquipStrengthenData>().GetTemplate(equipBoxLvByIndex + 1);
			if (template != null)
			{
				curReqMoneyCount = template.Money;
				curReqStoneCount = template.Material;
			}
			else
			{
				curReqMoneyCount = 0;
				curReqStoneCount = 0;
			}
			RefreshCoinCost();
			RefreshStoneCost();
		}
		// m_packItemInfo is stored for StrengthenRequest, which reads the item's id and quality
		// from it.
		_mSelectedEquipIndex = equipIndex;
		m_packItemInfo = equipDataByIndex;
	}

	/// <summary>
	/// b_moneyRequired is true when there is a shortfall. With a cost of 5000 and 3000 copper it is
	/// set, and the cost is drawn in red.
	/// </summary>
	private void RefreshCoinCost()
	{
		long mCopper = ObjectManager.mRole.moneyData.MCopper;
		if (curReqMoneyCount > mCopper)
		{
			b_moneyRequired = true;
			m_lblStrengthenCost.text = $"<color=red>{UtilsProp.GetBigNum(curReqMoneyCount)}</color>";
		}
		else
		{
			b_moneyRequired = false;
			m_lblStrengthenCost.text = $"{UtilsProp.GetBigNum(curReqMoneyCount)}";
		}
	}

	/// <summary>
	/// The cost icon is recycled and recreated on every refresh. b_stoneRequired and bEnough are
	/// opposites, both taken from the same comparison against the held count.
	/// </summary>
	private void RefreshStoneCost()
	{
		if (strCostItem != null)
		{
			UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, strCostItem);
		}
		int itemCountByItemId = ObjectManager.mRole.GetItemCountByItemId("Item2010001");
		if (curReqStoneCount > itemCountByItemId)
		{
			b_stoneRequired = true;
		}
		else
		{
			b_stoneRequired = false;
		}
		m_lblStrengthenStone.text = UtilTools.BuildConsumeString(itemCountByItemId, curReqStoneCount);
		NormalItem.NormalItemParam normalItemParam = new NormalItem.NormalItemParam
		{
			itemInfo = UtilsProp.GetItemInfo("Item2010001", 0),
			showLink = true,
			bEnough = (curReqStoneCount <= itemCountByItemId)
		};
		NormalItem normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
		normalItem.Open(normalItemParam);
		normalItem.transform.AttachTo(strItemPoint, toZero: true);
		strCostItem = normalItem.gameObject;
	}

	/// <summary>
	/// Shows up to three base properties. Each value is the base plus the strengthen increment for
	/// the current level, and for the next level. At level 0 the current increment is 0. The loop
	/// stops early when an increment list is shorter than the base list.
	/// </summary>
	private void EquipPropShow(PackDataViewBaseItem packinfo, int currentLv, bool isMaxLv)
	{
		List<object> equipBaseProperty = UtilsProp.GetEquipBaseProperty(packinfo.itemInfo.strID, (int)packinfo.itemInfo.quality);
		List<object> equipStrengthenIncrementByLv = UtilsProp.GetEquipStrengthenIncrementByLv(packinfo, currentLv);
		List<object> equipStrengthenIncrementByNextLv = UtilsProp.GetEquipStrengthenIncrementByLv(packinfo, currentLv + 1);
		if (equipBaseProperty.Count == 0)
		{
			LogSystem.Log("equip does not have base prop.");
			return;
		}
		int shownCount = equipBaseProperty.Count;
		if (shownCount >= 3)
		{
			shownCount = 3;
		}
		bool isLevelZero = ((currentLv != 0) ? false : true);
		for (int i = 0; i < shownCount; i++)
		{
			BasePackInfo basePackInfo = (BasePackInfo)equipBaseProperty[i];
			string propName = UtilTools.StringBuilder(TextManager.GetUIString(basePackInfo.ValueName), TextManager.GetUIString("Colon"));
			string valueNum = basePackInfo.ValueNum;
			int curIncrement = 0;
			if (!isLevelZero)
			{
				if (equipStrengthenIncrementByLv.Count <= i)
				{
					break;
				}
				BasePackInfo curIncrementInfo = (BasePackInfo)equipStrengthenIncrementByLv[i];
				curIncrement = UtilTools.IntParse(curIncrementInfo.ValueNum);
			}
			if (i >= equipStrengthenIncrementByNextLv.Count)
			{
				break;
			}
			BasePackInfo nextIncrementInfo = (BasePackInfo)equipStrengthenIncrementByNextLv[i];
			int nextIncrement = UtilTools.IntParse(nextIncrementInfo.ValueNum);
			string curValue = string.Empty;
			string nextValue = string.Empty;
			// Attack is stored as "min~max", and the increment is added to both ends. "10~20" with
			// +3 shows as "13-23". Any other shape leaves both values empty.
			if (basePackInfo.ValueName.Equals("Attack"))
			{
				string[] range = valueNum.Split('~');
				if (range.Length == 2)
				{
					int curMin = UtilTools.IntParse(range[0]) + curIncrement;
					int curMax = UtilTools.IntParse(range[1]) + curIncrement;
					curValue = UtilTools.StringBuilder(curMin.ToString(), "-", curMax.ToString());
					int nextMin = UtilTools.IntParse(range[0]) + nextIncrement;
					int nextMax = UtilTools.IntParse(range[1]) + nextIncrement;
					nextValue = UtilTools.StringBuilder(nextMin.ToString(), "-", nextMax.ToString());
				}
			}
			else
			{
				int curTotal = UtilTools.IntParse(valueNum) + curIncrement;
				curValue = curTotal.ToString();
				int nextTotal = UtilTools.IntParse(valueNum) + nextIncrement;
				nextValue = nextTotal.ToString();
			}
			// At max level the next value is blanked, which makes SetPropSlotContent hide the
			// next-value label.
			if (isMaxLv)
			{
				nextValue = string.Empty;
			}
			SetPropSlotContent(propName, curValue, nextValue);
		}
	}

	/// <summary>
	/// Every call writes to the same three labels, so after EquipPropShow's loop they hold the last
	/// property processed.
	/// </summary>
	private void SetPropSlotContent(string propName, string curPropValue, string nextPropValue)
	{
		lblStrProp.text = propName;
		lblStrProp.gameObject.SetActive(value: true);
		lblStrPropNum.text = curPropValue;
		lblStrPropNum.GetComponent<RectTransform>().anchoredPosition = new Vector3(-66.6f, 0f, 0f);
		if (!string.IsNullOrEmpty(nextPropValue))
		{
			lblPropAddNum.text = nextPropValue;
			lblPropAddNum.gameObject.SetActive(value: true);
		}
		else
		{
			lblPropAddNum.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// With no shortfall the request goes out directly. Otherwise the money check runs first, the
	/// stone check is nested in its callback, and the request is sent only from the innermost
	/// callback.
	/// </summary>
	private void OnStrengthen(EQUIP_STRENGTHEN_TYPE type)
	{
		if (!b_moneyRequired && !b_stoneRequired)
		{
			StrengthenRequest((int)type);
			return;
		}
		if (b_moneyRequired)
		{
			ObjectManager.mRole.HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_COPPER, curReqMoneyCount, jumpTo: true, delegate
			{
				if (b_stoneRequired)
				{
					ObjectManager.mRole.HaveEnoughItem("Item2010001", curReqStoneCount, jumpTo: true, delegate
					{
						StrengthenRequest((int)type);
					});
				}
				else
				{
					StrengthenRequest((int)type);
				}
			});
		}
		else if (b_stoneRequired)
		{
			ObjectManager.mRole.HaveEnoughItem("Item2010001", curReqStoneCount, jumpTo: true, delegate
			{
				StrengthenRequest((int)type);
			});
		}
	}

	private void OnStrengthenMax()
	{
		SystemText.ShowNoneSystemText(TextManager.GetString("Equip_Tip7"));
	}

	/// <summary>
	/// Wings may be strengthened only while their level is below the role level. Other equips must
	/// pass CanStrenEquip, which takes the limit level, quality and current level. Nothing is sent
	/// when the equip template is missing.
	/// </summary>
	private void StrengthenRequest(int nStrengthenType)
	{
		int roleLevel = 0;
		ObjectManager.GetRoleDataObj().QueryPropInt("Level", ref roleLevel);
		int equipBoxLvByIndex = Instance.Get<RoleEquipmentInfo>().GetEquipBoxLvByIndex(_mSelectedEquipIndex);
		EquipItemInfo equipItemInfo = TemplateManager.GetTemplateData<EquipClientData>().GetEquipItemInfo(m_packItemInfo.itemInfo.strID);
		if (equipItemInfo != null)
		{
			if (equipItemInfo.strEquipType.Equals("Wing"))
			{
				if (equipBoxLvByIndex >= roleLevel)
				{
					return;
				}
			}
			else
			{
				string desc = string.Empty;
				if (!TemplateManager.GetTemplateData<BuildStrLevelConfigData>().CanStrenEquip(equipItemInfo.iLimitLevel, (int)m_packItemInfo.itemInfo.quality, equipBoxLvByIndex, ref desc))
				{
					return;
				}
			}
			GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_EQUIP_STRENGTHEN, nStrengthenType, _mSelectedEquipIndex);
			// Stores which equip the request was for, so OnStrenghtenRefresh reacts only to that
			// equip.
			m_selectedStrengthenIndex = _mSelectedEquipIndex;
		}
	}

	/// <summary>
	/// A single argument is a crit multiplier, shown only when above 1. With two or more arguments
	/// the first two are read, and the text is shown when the second is positive, with the second
	/// passed to the format before the first. An empty reply shows nothing.
	/// </summary>
	private void StrengthenCallBack(int nid, VarList args, object context)
	{
		int index = 0;
		int count = args.GetCount();
		if (count == 1)
		{
			int @int = args.GetInt32(index++);
			if (@int > 1)
			{
				SystemText.ShowNoneSystemText(string.Format(TextManager.GetString("StrengthenPanel_Crit"), @int));
			}
		}
		else
		{
			if (count <= 1)
			{
				return;
			}
			int int2 = args.GetInt32(index++);
			int int3 = args.GetInt32(index++);
			if (int3 > 0)
			{
				SystemText.ShowNoneSystemText(string.Format(TextManager.GetString("StrengthenPanel_Crit2"), int3, int2));
			}
		}
	}

	/// <summary>
	/// Acts only when the last request was for the equip still selected. The selection is reset to
	/// 0 before TriggerClick(key) so that the reselection redraws the equip, then the suits are
	/// refreshed.
	/// </summary>
	private void OnStrenghtenRefresh(RecordMode mode, int key, EquipRecordItem item)
	{
		if (m_selectedStrengthenIndex == _mSelectedEquipIndex)
		{
			_mSelectedEquipIndex = 0;
			TriggerClick(key);
			OnStrSuitCallBack(null);
		}
	}

	/// <summary>
	/// A StrenSuitPkg of 0 means no active suit, so only template 1 is shown as the next suit.
	/// Otherwise the template whose StrActivePkg matches becomes current and ID + 1 becomes next: a
	/// match on ID 3 shows ID 4. A missing template hides its panel.
	/// </summary>
	private void OnStrSuitCallBack(IGameSceneObject sceneObject)
	{
		int strenSuitPkg = 0;
		ObjectManager.mRole.mDataObject.QueryPropInt("StrenSuitPkg", ref strenSuitPkg);
		EquipStrengthenSuit equipStrengthenSuit = null;
		EquipStrengthenSuit equipStrengthenSuit2 = null;
		if (strenSuitPkg == 0)
		{
			equipStrengthenSuit2 = TemplateManager.GetTemplateData<EquipStrengthenSuitData>().GetTemplate(1);
		}
		else
		{
			equipStrengthenSuit = TemplateManager.GetTemplateData<EquipStrengthenSuitData>().Query((EquipStrengthenSuit suit) => (suit.StrActivePkg == strenSuitPkg) ? true : false);
			if (equipStrengthenSuit != null)
			{
				equipStrengthenSuit2 = TemplateManager.GetTemplateData<EquipStrengthenSuitData>().GetTemplate(equipStrengthenSuit.ID + 1);
			}
		}
		ShowSingleSuit(curSuit, equipStrengthenSuit, next: false);
		ShowSingleSuit(nextSuit, equipStrengthenSuit2, next: true);
	}

	private void ShowSingleSuit(GameObject root, EquipStrengthenSuit suitTpl, bool next)
	{
		if (suitTpl == null)
		{
			root.SetActive(value: false);
			return;
		}
		root.SetActive(value: true);
		Text nameText = root.FindChild<Text>("Name");
		Text titleText = root.FindChild<Text>("Title");
		Text stateText = root.FindChild<Text>("State");
		GameObject propsRoot = root.FindChild("Props");
		// The child count is read before the loop. Object.Destroy takes effect at the end of the
		// frame, so indexes stay valid while the loop runs.
		int childCount = propsRoot.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			UnityEngine.Object.Destroy(propsRoot.transform.GetChild(i).gameObject);
		}
		int reachedCount = 0;
		// Counts equip slots 1 through 8 whose strengthen level reaches the suit's StrLowerLvl.
		for (int j = 1; j < 9; j++)
		{
			int equipBoxLvByIndex = Instance.Get<RoleEquipmentInfo>().GetEquipBoxLvByIndex(j);
			if (equipBoxLvByIndex >= suitTpl.StrLowerLvl)
			{
				reachedCount++;
			}
		}
		if (next)
		{
			nameText.text = string.Format(TextManager.GetUIString("StrengthenPanel_NextSuitTitle"));
			stateText.text = string.Format(TextManager.GetUIString("StrengthenPanel_SuitN"), reachedCount);
		}
		else
		{
			nameText.text = string.Format(TextManager.GetUIString("StrengthenPanel_SuitTitle"));
			stateText.text = string.Format(TextManager.GetUIString("StrengthenPanel_SuitY"), reachedCount);
		}
		titleText.text = string.Format(TextManager.GetUIString("StrengthenPanel_SuitLvTilte"), suitTpl.StrLowerLvl);
		List<object> equipSuitBaseProperty = UtilsProp.GetEquipSuitBaseProperty(suitTpl.StrActivePkg);
		for (int k = 0; k < equipSuitBaseProperty.Count; k++)
		{
			BasePackInfo basePackInfo = equipSuitBaseProperty[k] as BasePackInfo;
			GameObject propLabel = UnityEngine.Object.Instantiate(lblSuitProp.gameObject);
			propLabel.transform.AttachTo(propsRoot.transform, toZero: true);
			propLabel.SetActive(value: true);
			// The next suit's properties use the white-grey style, and the current suit's use
			// plain white.
			if (next)
			{
				propLabel.GetComponent<Text>().text = LabelTool.EquipWhiteGreyString(UtilTools.StringBuilder(TextManager.GetUIString(basePackInfo.ValueName), "+", basePackInfo.ValueNum));
			}
			else
			{
				propLabel.GetComponent<Text>().text = LabelTool.EquipWhiteString(UtilTools.StringBuilder(TextManager.GetUIString(basePackInfo.ValueName), "+", basePackInfo.ValueNum));
			}
		}
	}

	/// <summary>
	/// With clearItem false this does nothing.
	/// </summary>
	private void ClearPropSlotContent(bool clearItem = true)
	{
		if (_mMidEquipItem != null && clearItem)
		{
			UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, _mMidEquipItem.gameObject);
			_mMidEquipItem = null;
		}
	}
}
