/*
 * Adds partner (companion) handling to the client role, plus a few jewel, currency and item-frame
 * helpers. PartnerInit queues PartnerTimeInit on the time-correction delegate and calls
 * RoleDataManagerInit, which creates the UserDelegate channels that the Regist/UnRegist pairs fill
 * and the On* event methods fire. RoleClear drops those channels again, after which registration
 * calls do nothing. Rest cooldowns are computed from server-corrected time by UpdateFightTime,
 * which queues partner IDs in timerList. A one-second repeating timer (WorkCDTimer) counts them
 * down and reports through fightTimeFunc. The remaining methods turn level, step, star, awakening
 * and bond templates into property packs, power values and UI text, and forward server replies to
 * PartnerPanel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Defines;

public partial class CRoleObject : CGameObject
{
    /// <summary>
    /// Scans every jewel in the package view and looks up its JewelUsePosTpl by item type. That
    /// template lists equipment positions, with the gem slot for each position at the same index. A
    /// jewel is kept when JewelPos is in UseEquipPosList and the matching UseJewelPosList entry
    /// equals gemIndex; a gemIndex of -1 accepts any slot. Example: UseEquipPosList [3,5],
    /// UseJewelPosList [0,2], JewelPos 5 gives index 1 and slot 2, so the jewel is kept for
    /// gemIndex 2 or -1. The result is a new dictionary keyed as in the package view, and it is
    /// empty when nothing matches.
    /// </summary>
    public DictionaryEx<string, PackDataViewBaseItem> GetCertainJewel(int JewelPos, int gemIndex = -1)
    {
        DictionaryEx<string, PackDataViewBaseItem> getList = new DictionaryEx<string, PackDataViewBaseItem>();
        DictionaryEx<string, PackDataViewBaseItem> temp = Instance.Get<PackageDataView>().GetCertainKindOfItems(ItemInfoType.Jewel);
        foreach (var item in temp)
        {
            // Jewels whose item type has no position template are skipped.
            JewelUsePosTpl tpl = TemplateManager.GetTemplateData<JewelUsePosData>().GetTemplate(item.Value.itemInfo.iItemType);
            if (tpl != null)
            {
                if (tpl.UseEquipPosList.Contains(JewelPos))
                {
                    // IndexOf takes the first occurrence, so if a position is listed twice only
                    // its first slot is compared. The two lists are read as parallel, so
                    // UseJewelPosList needs an entry at this index.
                    int index = tpl.UseEquipPosList.IndexOf(JewelPos);
                    if (tpl.UseJewelPosList[index] == gemIndex || gemIndex == -1)
                    {
                        getList.Add(item.Key, item.Value);
                    }
                }
            }
        }
        return getList;
    }

    /// <summary>
    /// Applies the same match as GetCertainJewel with a fixed slot (no -1 wildcard). It stops at
    /// the first owned jewel that fits JewelPos at gemIndex and returns false when none does.
    /// </summary>
    public bool IsOwnGemByIndex(int JewelPos, int gemIndex)
    {
        DictionaryEx<string, PackDataViewBaseItem> temp = Instance.Get<PackageDataView>().GetCertainKindOfItems(ItemInfoType.Jewel);

        foreach (var item in temp)
        {
            JewelUsePosTpl tpl = TemplateManager.GetTemplateData<JewelUsePosData>().GetTemplate(item.Value.itemInfo.iItemType);
            if (tpl != null)
            {
                if (tpl.UseEquipPosList.Contains(JewelPos))
                {
                    int index = tpl.UseEquipPosList.IndexOf(JewelPos);
                    if (tpl.UseJewelPosList[index] == gemIndex)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public int GetCountOfKindItems(ItemInfoType type)
    {
        return GetCertainKindOfItems(type).Count;
    }

    /// <summary>
    /// Searches the CapitalExchange rows in order and returns the first whose SrcCapital and
    /// DesCapital equal the names GetCapitalName gives for the two types, or null when none does. A
    /// type without a mapped name yields an empty name, which only a row with empty names can
    /// match.
    /// </summary>
    public CapitalExchangeTpl GetExchangeRatio(MoneyRecordData.CapitalType srcType, MoneyRecordData.CapitalType exType)
    {
        CapitalExchangeTpl[] tpls = TemplateManager.GetTemplateData<CapitalExchangeData>().data;
        for (int i = 0; i < tpls.Length; i++)
        {
            if (tpls[i].SrcCapital.Equals(GetCapitalName(srcType))
                && tpls[i].DesCapital.Equals(GetCapitalName(exType)))
            {
                return tpls[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Maps three capital types to the names used in the exchange template rows; any other type
    /// gives string.Empty.
    /// </summary>
    private string GetCapitalName(MoneyRecordData.CapitalType srcType)
    {
        switch (srcType)
        {
            case MoneyRecordData.CapitalType.CAPITAL_COPPER:
                return "CapitalCopper";
            case MoneyRecordData.CapitalType.CAPITAL_TRADE_SILVER:
                return "CapitalTradeSilver";
            case MoneyRecordData.CapitalType.CAPITAL_Gold:
                return "CapitalSilver";
        }
        return string.Empty;
    }

    //是否启动计时器,手工清空背包
    public void StartClearBagTimer(TimerManager.TimerManagerCountHandler handler, int clearCD = 0)
    {
        // Destroying the named timer first means at most one clear-bag countdown runs, and a
        // second call restarts it rather than adding another.
        TimerManager.Destroy("ClearBtnUnClick");
        // With clearCD 0, the stored clearBagCD resumes the countdown. A non-zero clearCD starts a
        // fresh one. If both are 0, no timer starts. Each tick writes count back to clearBagCD, so
        // a later call with clearCD 0 resumes from the remaining value before it forwards the tick
        // to handler.
        if (clearCD == 0 && clearBagCD != 0)
        {
            TimerManager.AddTimerCount("ClearBtnUnClick", clearBagCD, (int count, object[] args) =>
            {
                clearBagCD = count;
                handler.Invoke(count, args);
            });
        }
        else if (clearCD != 0)
        {
            TimerManager.AddTimerCount("ClearBtnUnClick", clearCD, (int count, object[] args) =>
            {
                clearBagCD = count;
                handler.Invoke(count, args);
            });
        }
    }

    /// <summary>
    /// Lazily fills the cache from GetOnFightPartner. Because null also means that no partner is
    /// fighting, every read rescans the partner view while none fights. The setter replaces the
    /// cache without a scan.
    /// </summary>
    public PartnerDataViewObjectItem OnFightPartnerVo
    {
        get
        {
            if (onFightPartnerVo == null)
            { 
                onFightPartnerVo = GetOnFightPartner(); 
            }
            return onFightPartnerVo;
        }

        set
        {
            onFightPartnerVo = value;
        }
    }

    /// <summary>
    /// Remaining partner-state cooldown ticks. OnPartnerStateCDChange sets it, PartnerStateCDTimer
    /// updates it, and GetCurPartnerStateCD reads it.
    /// </summary>
    public int PartnerStateCDValue 
    { 
        get { return partnerStateCDValue; } 
    }
    /// <summary>
    /// Each Regist/UnRegist pair adds a callback to, or removes one from, one UserDelegate created
    /// in RoleDataManagerInit. Before that call, or after RoleClear, the field is null and the
    /// request is silently ignored, so listeners must register again after reinitialisation.
    /// </summary>
    public void RegistOnPartnerPropChangeCallBack(UserDelegate.OnCallBack callback)
    {
        if (onPropertyChangeFunc != null)
        {
            onPropertyChangeFunc.AppendCalls(callback);
        }
    }

    public void UnRegistOnPartnerPropChangeCallBack(UserDelegate.OnCallBack callback)
    {
        if (onPropertyChangeFunc != null)
        {
            onPropertyChangeFunc.RemoveCalls(callback);
        }
    }

    public void RegistOnPartnerViewAddCallBack(UserDelegate.OnCallBack callback)
    {
        if (onViewAddFunc != null)
        {
            onViewAddFunc.AppendCalls(callback);
        }
    }

    public void UnRegistOnViewAddCallBack(UserDelegate.OnCallBack callback)
    {
        if (onViewAddFunc != null)
        {
            onViewAddFunc.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// fightTimeFunc fires from WorkCDTimer once per second for each counting partner, with
    /// (partnerID, remaining seconds).
    /// </summary>
    public void RegistFightTimeCallBack(UserDelegate.OnCallBack callback)
    {
        if (fightTimeFunc != null)
        {
            fightTimeFunc.AppendCalls(callback);
        }
    }

    public void UnRegistFightTimeCallBack(UserDelegate.OnCallBack callback)
    {
        if (fightTimeFunc != null)
        {
            fightTimeFunc.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// The three gift-record channels receive (partnerID, row) from OnPartnerGiftRecordAdd,
    /// OnPartnerGiftRecordRemove and OnPartnerGiftRecordChange.
    /// </summary>
    public void RegistPartnerGiftRecordAdd(UserDelegate.OnCallBack callback)
    {
        if (partnerGiftRecordAdd != null)
        {
            partnerGiftRecordAdd.AppendCalls(callback);
        }
    }

    public void UnRegistPartnerGiftRecordAdd(UserDelegate.OnCallBack callback)
    {
        if (partnerGiftRecordAdd != null)
        {
            partnerGiftRecordAdd.RemoveCalls(callback);
        }
    }

    public void RegistPartnerGiftRecordRemove(UserDelegate.OnCallBack callback)
    {
        if (partnerGiftRecordRemove != null)
        {
            partnerGiftRecordRemove.AppendCalls(callback);
        }
    }

    public void UnRegistPartnerGiftRecordRemove(UserDelegate.OnCallBack callback)
    {
        if (partnerGiftRecordRemove != null)
        {
            partnerGiftRecordRemove.RemoveCalls(callback);
        }
    }

    public void RegistPartnerGiftRecordChange(UserDelegate.OnCallBack callback)
    {
        if (partnerGiftRecordChange != null)
        {
            partnerGiftRecordChange.AppendCalls(callback);
        }
    }

    public void UnRegistPartnerGiftRecordChange(UserDelegate.OnCallBack callback)
    {
        if (partnerGiftRecordChange != null)
        {
            partnerGiftRecordChange.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// partnerStateCD receives the remaining value on every PartnerStateCDTimer tick except the
    /// final zero tick.
    /// </summary>
    public void RegistPartnerStateCD(UserDelegate.OnCallBack callback)
    {
        if (partnerStateCD != null)
        {
            partnerStateCD.AppendCalls(callback);
        }
    }

    public void UnRegistPartnerStateCD(UserDelegate.OnCallBack callback)
    {
        if (partnerStateCD != null)
        {
            partnerStateCD.RemoveCalls(callback);
        }
    }

    /// <summary>
    /// Registered for PartnerSkillDataView skill-info changes. With an argument and a fighting
    /// partner, it refreshes the main panel only when args[0], as a string, equals that partner's
    /// awaken skill. With no argument, as OnPartnerPropChange calls it, or with no fighting
    /// partner, it always refreshes the panel and passes whatever OnFightPartnerVo holds, which may
    /// be null.
    /// </summary>
    public void OnPartnerSkillChange(params object[] args)
    {
        if (mPlayerMainPanel != null)
        {
            if (args.Length > 0 && OnFightPartnerVo != null)
            {
                string skillID = args[0].ToString();
                if (skillID == OnFightPartnerVo.GetPetMainTpl().AwakenSkill)
                {
                    mPlayerMainPanel.OnRoleChanged(OnFightPartnerVo);
                }
            }
            else
            {
                mPlayerMainPanel.OnRoleChanged(OnFightPartnerVo);
            }
        }
    }

    /// <summary>
    /// CorrectionTime calls PartnerTimeInit later, once time is corrected, while the callback
    /// channels are created right away. Regist calls only take effect after this.
    /// </summary>
    public void PartnerInit()
    {
        UtilTools.CorrectionTime.AppendCalls(PartnerTimeInit);
        RoleDataManagerInit();
    }

    /// <summary>
    /// Sets every channel to null, which discards their listeners, unhooks the skill callback and
    /// stops both the work-cooldown and state-cooldown timers. timerList and the cached fighting
    /// partner are left as they are.
    /// </summary>
    public void RoleClear()
    {
        onPropertyChangeFunc = null;
        onViewAddFunc = null;
        fightTimeFunc = null;
        partnerGiftRecordAdd = null;
        partnerGiftRecordRemove = null;
        partnerGiftRecordChange = null;
        partnerStateCD = null;
        Instance.Get<PartnerSkillDataView>().UnRegistOnSkillInfoChangedCallBack(OnPartnerSkillChange);
        TimerManager.Destroy(PARTNERWORKCD);
        TimerManager.Destroy(PARTNERSTATECDDELAY);

    }

    /// <summary>
    /// Replaces every channel with a new empty UserDelegate, so listeners registered before a
    /// repeat call are lost. If a partner object already exists, its HP is pushed to the main panel
    /// at once.
    /// </summary>
    public void RoleDataManagerInit()
    {
        onPropertyChangeFunc = new UserDelegate();
        onViewAddFunc = new UserDelegate();
        fightTimeFunc = new UserDelegate();
        partnerGiftRecordAdd = new UserDelegate();
        partnerGiftRecordRemove = new UserDelegate();
        partnerGiftRecordChange = new UserDelegate();
        partnerStateCD = new UserDelegate();

        if (ObjectManager.mRole.mPartner != null)
        {
            OnPartnerHpChanged(ObjectManager.mRole.mPartner.mDataObject);
        }
        Instance.Get<PartnerSkillDataView>().RegistOnSkillInfoChangedCallBack(OnPartnerSkillChange);
    }

    /// <summary>
    /// It removes itself from CorrectionTime first, so later time corrections do not run it again.
    /// It needs corrected time because UpdateFightTime compares lastRestTime with
    /// UtilTools.GetTotleSeconds. With no owned partners it does nothing. Otherwise it computes
    /// cooldowns, makes sure the work timer runs, requests the fighting partner's skills and
    /// refreshes the follow-role display.
    /// </summary>
    private void PartnerTimeInit(params object[] args)
    {
        UtilTools.CorrectionTime.RemoveCalls(PartnerTimeInit);

        if (Instance.Get<PartnerDataView>().dicPartnerDataViewObject.Count > 0)
        {
            CheckViewPartnerVo();

            // The IsHaveTimer guard keeps a single repeating WorkCDTimer, since
            // OnCreatPartnerViewCallBack can also start it.
            if (!TimerManager.IsHaveTimer(PARTNERWORKCD))
            {
                TimerManager.AddTimerRepeat(PARTNERWORKCD, 1f, WorkCDTimer);
            }

            if (OnFightPartnerVo != null)
            {
                MessageHandler.OnLogicQueryPartnerSkill(OnFightPartnerVo.partnerID);
            }

            if (mPlayerMainPanel != null)
            {
                mPlayerMainPanel.UpdateFollowRoleInfo();
            }
            
        }
    }

    /// <summary>
    /// Swaps the partner object, then moves the HP listeners from the old object to the new one;
    /// OnPartnerSetted reads its params as (new, old) in that order.
    /// </summary>
    public void SetMyPartner(CGameObject mRole)
    {
        CGameObject oldPartner = mPartner;
        mPartner = mRole;
        OnPartnerSetted(mPartner, oldPartner);
    }

    /// <summary>
    /// Returns the first view item with fightState 1 in the dictionary's enumeration order, or null
    /// when no partner is fighting.
    /// </summary>
    public PartnerDataViewObjectItem GetOnFightPartner()
    {
        var dicEnumerator = Instance.Get<PartnerDataView>().dicPartnerDataViewObject.GetEnumerator();
        while (dicEnumerator.MoveNext())
        {
            if (dicEnumerator.Current.Value.fightState == 1)
            {
                return dicEnumerator.Current.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// For a partner that is not fighting, the remaining rest time is lastRestTime + DeadCD - now.
    /// Example: lastRestTime 1000, DeadCD 300, now 1100 gives 200 seconds, and the partner ID is
    /// added to timerList once. When the time has run out the value is set to 0. A fighting partner
    /// is left unchanged. Without a main template, DeadCD counts as 0.
    /// </summary>
    public void UpdateFightTime(PartnerDataViewObjectItem piv)
    {
        int deadCD = 0;
        if (piv.GetPetMainTpl() != null)
        {
            deadCD = piv.GetPetMainTpl().DeadCD;
        }
        if (piv.fightState != 1)
        {
            long secondNow = UtilTools.GetTotleSeconds();
            if (secondNow < piv.lastRestTime + deadCD)
            {
                long result = piv.lastRestTime + deadCD - secondNow;

                // The cap matters when lastRestTime lies after local now. Example: lastRestTime
                // 1200, now 1100, DeadCD 300 gives 400, which is cut to 300.
                if (result > deadCD)
                {
                    result = deadCD;
                }
                piv.cdRemainSeconds = result;

                if (!timerList.Contains(piv.partnerID))
                {
                    timerList.Add(piv.partnerID);
                }
            }
            else
            {
                piv.cdRemainSeconds = 0;
            }
        }

    }

    /// <summary>
    /// Walks timerList backwards so that RemoveAt does not shift entries not yet visited. Each
    /// listed partner loses one second, leaves the list at 0 or below, and is still reported for
    /// that final tick.
    /// </summary>
    private void WorkCDTimer(params object[] args)
    {
        for (int i = (timerList.Count - 1); i >= 0; i--)
        {
            PartnerDataViewObjectItem piv = Instance.Get<PartnerDataView>().dicPartnerDataViewObject[timerList[i]];
            piv.cdRemainSeconds--;

            if (piv.cdRemainSeconds <= 0)
            {
                timerList.RemoveAt(i);
            }

            if (fightTimeFunc != null)
            {
                fightTimeFunc.ExecuteCalls(piv.partnerID, (int)piv.cdRemainSeconds);
            }
        }
    }

    /// <summary>
    /// HP and MaxHP both route to OnPartnerHpChanged, which rereads both values, so a change to
    /// either refreshes the whole HP display. Unbinding the old object first stops it from updating
    /// the panel after the swap.
    /// </summary>
    public void OnPartnerSetted(params object[] args)
    {
        CGameObject mPartner = args[0] as CGameObject;
        CGameObject oldPartner = args[1] as CGameObject;

        if (oldPartner != null)
        {
            BindPropManager.UnBindProp(oldPartner, "HP", OnPartnerHpChanged);
            BindPropManager.UnBindProp(oldPartner, "MaxHP", OnPartnerHpChanged);
        }

        BindPropManager.BindProp(mPartner, "HP", OnPartnerHpChanged, true);
        BindPropManager.BindProp(mPartner, "MaxHP", OnPartnerHpChanged, true);
    }

    /// <summary>
    /// Reads current and maximum HP as 64-bit values and forwards both to the main panel when it
    /// exists. A null object changes nothing.
    /// </summary>
    private void OnPartnerHpChanged(IGameSceneObject sceneObj)
    {
        Int64 curHP = 0;
        Int64 maxHP = 0;

        if (sceneObj == null)
            return;

        sceneObj.QueryPropInt64("HP", ref curHP);
        sceneObj.QueryPropInt64("MaxHP", ref maxHP);

        if (mPlayerMainPanel != null)
        {
            mPlayerMainPanel.UpdateRoleHp(curHP, maxHP);
        }
    }

    /// <summary>
    /// Recomputes the rest cooldown of every owned partner; PartnerTimeInit uses it to fill
    /// timerList.
    /// </summary>
    private void CheckViewPartnerVo()
    {
        foreach (PartnerDataViewObjectItem piv in Instance.Get<PartnerDataView>().dicPartnerDataViewObject.Values)
        {
            UpdateFightTime(piv);
        }
    }

    /// <summary>
    /// True when some partner with a template is idle (fightState 0) and lastRestTime + DeadCD
    /// &lt;= now. The check uses the clock, not cdRemainSeconds.
    /// </summary>
    public bool HasPartnerCanFight()
    {
        long secondNow = UtilTools.GetTotleSeconds();
        foreach (KeyValuePair<string, PartnerDataViewObjectItem> item in Instance.Get<PartnerDataView>().dicPartnerDataViewObject)
        {
            PartnerDataViewObjectItem piv = item.Value;
            if (piv.GetPetMainTpl() != null)
            {
                long result = piv.lastRestTime + piv.GetPetMainTpl().DeadCD - secondNow;
                if (result <= 0 && piv.fightState == 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Among partners with a positive remaining rest time, returns the ID with the smallest value,
    /// and an empty string when there is none. Example: remaining times 50, 20 and 80 return the
    /// second partner. On a tie the partner found first stays. The -1 sentinel marks that no
    /// candidate has been seen yet. Fight state is not checked, only the clock.
    /// </summary>
    public string GetMinCDPartnerID()
    {
        Int32 CD = -1;
        string partnerID = string.Empty;
        long secondNow = UtilTools.GetTotleSeconds();
        foreach (KeyValuePair<string, PartnerDataViewObjectItem> item in Instance.Get<PartnerDataView>().dicPartnerDataViewObject)
        {
            PartnerDataViewObjectItem piv = item.Value;
            if (piv.GetPetMainTpl() != null)
            {
                int result = (Int32)(piv.lastRestTime + piv.GetPetMainTpl().DeadCD - secondNow);
                if (result > 0)
                {
                    if (CD == -1)
                    {
                        CD = result;
                        partnerID = piv.partnerID;
                    }
                    if (result < CD)
                    {
                        CD = result;
                        partnerID = piv.partnerID;
                    }
                }
            }
        }
        return partnerID;
    }

    /// <summary>
    /// Adds one entry per partner template into the caller's dictionary, on top of whatever it
    /// already holds.
    /// </summary>
    public void GetAllDataDic(ref DictionaryEx<string, PartnerDataViewObjectItem> partnerInfoDic)
    {
        GetDicWithLocalData(ref partnerInfoDic);
    }

    /// <summary>
    /// Builds the same template-wide dictionary and replaces partnerInfoList with a new list of its
    /// keys.
    /// </summary>
    public void PartnerVoDicRefreshOperation(ref List<string> partnerInfoList)
    {
        DictionaryEx<string, PartnerDataViewObjectItem> tempDic = new DictionaryEx<string, PartnerDataViewObjectItem>();
        GetDicWithLocalData(ref tempDic);
        partnerInfoList = new List<string>(tempDic.Keys);
    }

    /// <summary>
    /// Walks the partner templates. An owned partner maps to its live view item from the partner
    /// view. A partner that is not owned gets a placeholder item with only partnerID set, so
    /// callers can list every partner.
    /// </summary>
    private void GetDicWithLocalData(ref DictionaryEx<string, PartnerDataViewObjectItem> tempDic)
    {
        PartnerMainTpl[] partnerTpls = TemplateManager.GetTemplateData<PartnerMainData>().GetPartnerMainTpls();
        for (int i = 0; i < partnerTpls.Length; i++)
        {
            if (Instance.Get<PartnerDataView>().dicPartnerDataViewObject.ContainsKey(partnerTpls[i].partnerID))
            {
                tempDic.Add(partnerTpls[i].partnerID, Instance.Get<PartnerDataView>().dicPartnerDataViewObject[partnerTpls[i].partnerID]);
            }
            else
            {
                PartnerDataViewObjectItem partnerNotHaveVo = new PartnerDataViewObjectItem();
                partnerNotHaveVo.partnerID = partnerTpls[i].partnerID;
                tempDic.Add(partnerNotHaveVo.partnerID, partnerNotHaveVo);
            }
        }
    }

    /// <summary>
    /// Unlike GetDicWithLocalData, this returns null for a partner that is not owned rather than a
    /// placeholder.
    /// </summary>
    public PartnerDataViewObjectItem GetViewPartnerInfoByID(string partnerID)
    {
        PartnerDataViewObjectItem viewPartnerVo = null;
        if (Instance.Get<PartnerDataView>().dicPartnerDataViewObject.ContainsKey(partnerID))
        {
            viewPartnerVo = Instance.Get<PartnerDataView>().dicPartnerDataViewObject[partnerID];
        }
        return viewPartnerVo;
    }

    /// <summary>
    /// Once the partner view exists, it refreshes the follow-role display and makes sure the
    /// one-second work timer is running.
    /// </summary>
    public void OnCreatPartnerViewCallBack()
    {
        if (mPlayerMainPanel != null)
        {
            mPlayerMainPanel.UpdateFollowRoleInfo();
        }

        if (!TimerManager.IsHaveTimer(PARTNERWORKCD))
        {
            TimerManager.AddTimerRepeat(PARTNERWORKCD, 1f, WorkCDTimer);
        }
    }

    /// <summary>
    /// A view item that arrives already fighting becomes the cached fighting partner and its skills
    /// are requested. Every added item is then passed to the onViewAddFunc listeners.
    /// </summary>
    public void OnPartnerViewAddObject(PartnerDataViewObjectItem partnerVo)
    {
        if (partnerVo.fightState == 1 && partnerVo.fightState == 1)
        {
            onFightPartnerVo = partnerVo;
            MessageHandler.OnLogicQueryPartnerSkill(onFightPartnerVo.partnerID);
        }

        if (onViewAddFunc != null)
        {
            onViewAddFunc.ExecuteCalls(partnerVo);
        }
    }

    /// <summary>
    /// A Work or WorkCD change can switch the fighting partner, so the cache is rebuilt. If a
    /// partner fights, its skills are requested. If none does, OnPartnerSkillChange with no
    /// argument refreshes the main panel straight away. Every property change, of any name, is then
    /// forwarded to listeners as (name, partnerID).
    /// </summary>
    public void OnPartnerPropChange(string name, string partnerID)
    {
        if (name == "Work" || name == "WorkCD")
        {
            onFightPartnerVo = GetOnFightPartner();

            if (onFightPartnerVo != null)
            {
                MessageHandler.OnLogicQueryPartnerSkill(onFightPartnerVo.partnerID);
            }
            else 
            {
                OnPartnerSkillChange();
            }

            if (mPlayerMainPanel != null)
            {
                mPlayerMainPanel.UpdateFollowRoleInfo();
            }
        }

        if (onPropertyChangeFunc != null)
        {
            onPropertyChangeFunc.ExecuteCalls(name, partnerID);
        }
    }

    public void OnPartnerGiftRecordAdd(string partnerID, int nRow)
    {
        if (partnerGiftRecordAdd != null)
        {
            partnerGiftRecordAdd.ExecuteCalls(partnerID, nRow);
        }
    }

    public void OnPartnerGiftRecordRemove(string partnerID, int nRow)
    {
        if (partnerGiftRecordRemove != null)
        {
            partnerGiftRecordRemove.ExecuteCalls(partnerID, nRow);
        }
    }

    public void OnPartnerGiftRecordChange(string partnerID, int nRow)
    {
        if (partnerGiftRecordChange != null)
        {
            partnerGiftRecordChange.ExecuteCalls(partnerID, nRow);
        }
    }

    /// <summary>
    /// Sets both the total and the remaining value to cdTime and starts a count timer that
    /// PartnerStateCDTimer handles; GetCurPartnerStateCD divides one by the other.
    /// </summary>
    public void OnPartnerStateCDChange(int cdTime)
    {
        partnerStateTotalCDValue = partnerStateCDValue = cdTime;
        TimerManager.AddTimerCount(PARTNERSTATECDDELAY, cdTime, PartnerStateCDTimer);
    }
    
    /// <summary>
    /// Example: 30 of 60 ticks left gives 0.5. When nothing remains it returns 0, which also avoids
    /// dividing by the zero total left after a reset.
    /// </summary>
    public float GetCurPartnerStateCD()
    {
        float result = 0;
        if (partnerStateCDValue > 0)
        {
            result = (float)partnerStateCDValue / (float)partnerStateTotalCDValue;
        }
        return result;
    }

    /// <summary>
    /// A count of 0 ends the cooldown: the timer is destroyed and both values are zeroed, so the
    /// fraction becomes 0, and listeners are not called for that tick. Any other count is stored
    /// and sent to the partnerStateCD listeners.
    /// </summary>
    private void PartnerStateCDTimer(int count, params object[] args)
    {
        if (count == 0)
        {
            TimerManager.Destroy(PARTNERSTATECDDELAY);
            partnerStateTotalCDValue = partnerStateCDValue = 0;
        }
        else
        {
            partnerStateCDValue = count--;
            if (partnerStateCD != null)
            {
                partnerStateCD.ExecuteCalls(partnerStateCDValue);
            }
        }
    }


    /// <summary>
    /// Formats with two-digit fields, taking minutes as count / 60 modulo 10 and seconds as count %
    /// 60. Example: 125 gives "02:05".
    /// </summary>
    public string ConvertToSecondsForPartner(int count)
    {
        int min = count / 60 % 10;
        int second = count % 60;
        string unusedPackConvertStr = string.Format("{0:D2}:{1:D2}", min, second);
        return unusedPackConvertStr;
    }

    /// <summary>
    /// OK callback of the prompt built by the other overload, whose okParam is "gold:partnerID". It
    /// returns when okParam is missing or does not split into exactly two parts; a partner ID that
    /// contains ':' is therefore rejected. The clear request is sent only if HaveEnoughMoney
    /// accepts the gold cost.
    /// </summary>
    public void ConfirmClearCD(PromptType data)
    {
        if (data.okParam == null)
        {
            return;
        }
        string[] temp = data.okParam.ToString().Split(':');
        if (temp.Length != 2)
        {
            return;
        }
        int needGold = UtilTools.IntParse(temp[0]);
        string partnerID = temp[1];
        if (HaveEnoughMoney(MoneyRecordData.CapitalType.CAPITAL_Gold, needGold, true))
        {
            MessageHandler.OnLogicRequestClearCD(partnerID);
        }
    }

    /// <summary>
    /// A resting partner (fightState 0) with time left gets a gold prompt to clear the cooldown. A
    /// rested partner is sent Home and its skills are queried. A fighting partner (fightState 1) is
    /// sent Back. Any other fightState does nothing.
    /// </summary>
    public void ConfirmClearCD(PartnerDataViewObjectItem piv)
    {
        if (piv.fightState == 0)
        {
            if (piv.cdRemainSeconds > 0)
            {
                // The division is integer division. Example with 200 seconds left: 200/60 = 3, 3 %
                // 5 = 3, 3*60 + 200 % 60 = 200, 200/5 = 40, plus 1 gives 41. The result is then
                // held between 1 and the template's clearDCD.
                int result = (Mathf.CeilToInt(((piv.cdRemainSeconds / 60) % 5 * 60 + piv.cdRemainSeconds % 60) / 5) + 1);
                if (result > piv.GetPetMainTpl().clearDCD)
                {
                    result = piv.GetPetMainTpl().clearDCD;
                }
                if (result < 1)
                {
                    result = 1;
                }
                string cdPrompString = string.Format(TextManager.GetSysString("UI210104"), result);
                // The prompt object is taken from the object pool instead of being created.
                PromptType promptData = PoolManagerUtils.PopObject<PromptType>(PoolManagerUtils.PoolKey.Object_PromptType);

                promptData.title = TextManager.GetUIString("CharacterPanel_Pet");
                promptData.style = PromptType.Style.CANCEL_OK;
                promptData.layer = 3;
                promptData.title = string.Empty;
                promptData.content = cdPrompString;
                promptData.callback_ok = ConfirmClearCD;
                // Joins the cost and the partner ID with ':', which the PromptType overload splits
                // again.
                promptData.okParam = UtilTools.StringBuilder(result, ":", piv.partnerID);
                UIManager.CreatePanel<SystemPrompt>(true, promptData);
            }
            else
            {
                GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, (int)PartnerCustomCmd.Home, piv.partnerID);
                MessageHandler.OnLogicQueryPartnerSkill(piv.partnerID);
            }
        }
        if (piv.fightState == 1)
        {
            GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_PET, (int)PartnerCustomCmd.Back, piv.partnerID);
        }
    }

    /// <summary>
    /// The frame path is IconFramePath followed by the item's colour level.
    /// </summary>
    public string GeneratePartnerFrameStr(string ItemID)
    {
        ItemInfo itemInfo = UtilsProp.GetItemInfo(ItemID);
        return UtilTools.StringBuilder(ResourceDefine.IconFramePath,itemInfo.iColorLevel);
    }

    /// <summary>
    /// Places ROLE between the frame path and the colour level; returns an empty string when the
    /// item is unknown.
    /// </summary>
    public string GeneratePartnerFrameStrSquare(string ItemID)
    {
        ItemInfo itemInfo = UtilsProp.GetItemInfo(ItemID);
        
        if (null!=itemInfo)
        {
            return UtilTools.StringBuilder(ResourceDefine.IconFramePath, UtilTools.StringBuilder(ROLE, itemInfo.iColorLevel));   
        }

        return string.Empty;

    }

    /// <summary>
    /// Looks up the next step's row. Returns true when the partner's level reaches that row's
    /// needPetLevel, and false at the last step (no next row) or for a null item.
    /// </summary>
    public bool CheckLevelStepCondition(PartnerDataViewObjectItem petVo)
    {
        if (petVo == null)
        {
            return false;
        }

        PartnerOrderTpl partnerOrderTpl = TemplateManager.GetTemplateData<PartnerOrderData>().GetStepsInfoByIDAndStepsLevel(petVo.partnerID, (petVo.stepLevel + 1));
        if (partnerOrderTpl == null)
        {
            return false;
        }

        if (petVo.level >= partnerOrderTpl.needPetLevel)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Linear search of the bond's partner array for curRoleID.
    /// </summary>
    public bool CheckCurPartnerInBond(string curRoleID, string bondID)
    {
        PartnerBondTpl partnerBondTpl = TemplateManager.GetTemplateData<PartnerBondData>().GetBondInfoByBondID(bondID);
        for (int i = 0; i < partnerBondTpl.bondPetArray.Length; i++)
        {
            if (partnerBondTpl.bondPetArray[i].Equals(curRoleID))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Fetches the PartnerAddPackage row by its parsed ID and returns one entry per non-zero stat,
    /// with a localised name, in the fixed order Dex, Sta, Str, MaxHP, MinAttack, Defend, Hit,
    /// Miss, Crit, Toug. An unknown row gives an empty list.
    /// </summary>
    public List<PartnerBondAddProperty> GetBondPackageAddValue(string bondAddpkgID)
    {

        PropPackNew BAPN = TemplateManager.GetTemplateData<PartnerAddPackageData>().GetTemplate(UtilTools.IntParse(bondAddpkgID));

        List<PartnerBondAddProperty> retList = new List<PartnerBondAddProperty>();
        float dex = 0;
        float sta = 0;
        float str = 0;
        float maxHP = 0;
        float minAtc = 0;
        float def = 0;
        float hit = 0;
        float miss = 0;
        float crit = 0;
        float toug = 0;
        if (BAPN != null)
        {
            dex = BAPN.Dex;
            if (dex != 0)
            {
                PartnerBondAddProperty pbap = new PartnerBondAddProperty();
                pbap.type = PartnerBondAddProperty.PartnerProperty.Dex;
                pbap.propertyName = TextManager.GetString("Dex");
                pbap.propertyValue = dex;
                retList.Add(pbap);
            }
            sta = BAPN.Sta;
            if (sta != 0)
            {
                PartnerBondAddProperty pbap = new PartnerBondAddProperty();
                pbap.type = PartnerBondAddProperty.PartnerProperty.Sta;
                pbap.propertyName = TextManager.GetString("Sta");
                pbap.propertyValue = sta;
                retList.Add(pbap);
            }
            str = BAPN.Str;
            if (str != 0)
            {
                PartnerBondAddProperty pbap = new PartnerBondAddProperty();
                pbap.type = PartnerBondAddProperty.PartnerProperty.Str;
                pbap.propertyName = TextManager.GetString("Str");
                pbap.propertyValue = str;
                retList.Add(pbap);
            }
            maxHP = BAPN.HPAdd;
            if (maxHP != 0)
            {
                PartnerBondAddProperty pbap = new PartnerBondAddProperty();
                pbap.type = PartnerBondAddProperty.PartnerProperty.MaxHP;
                pbap.propertyName = TextManager.GetString("MaxHP");
                pbap.propertyValue = maxHP;
                retList.Add(pbap);
            }
            minAtc = BAPN.AttackAdd;
            if (minAtc != 0)
            {
                PartnerBondAddProperty pbap = new PartnerBondAddProperty();
                pbap.type = PartnerBondAddProperty.PartnerProperty.MinAttack;
                pbap.propertyName = TextManager.GetString("MinAttack");
                pbap.propertyValue = minAtc;
                retList.Add(pbap);
            }
            def = BAPN.DefendAdd;
            if (def != 0)
            {
                PartnerBondAddProperty pbap = new PartnerBondAddProperty();
                pbap.type = PartnerBondAddProperty.PartnerProperty.Defend;
                pbap.propertyName = TextManager.GetString("Defend");
                pbap.propertyValue = def;
                retList.Add(pbap);
            }
            hit = BAPN.HitAdd;
            if (hit != 0)
            {
                PartnerBondAddProperty pbap = new PartnerBondAddProperty();
                pbap.type = PartnerBondAddProperty.PartnerProperty.Hit;
                pbap.propertyName = TextManager.GetString("Hit");
                pbap.propertyValue = hit;
                retList.Add(pbap);
            }
            miss = BAPN.MissAdd;
            if (miss != 0)
            {
                PartnerBondAddProperty pbap = new PartnerBondAddProperty();
                pbap.type = PartnerBondAddProperty.PartnerProperty.Miss;
                pbap.propertyName = TextManager.GetString("Miss");
                pbap.propertyValue = miss;
                retList.Add(pbap);
            }
            crit = BAPN.CritAdd;
            if (crit != 0)
            {
                PartnerBondAddProperty pbap = new PartnerBondAddProperty();
                pbap.type = PartnerBondAddProperty.PartnerProperty.Crit;
                pbap.propertyName = TextManager.GetString("Crit");
                pbap.propertyValue = crit;
                retList.Add(pbap);
            }
            toug = BAPN.TougAdd;
            if (toug != 0)
            {
                PartnerBondAddProperty pbap = new PartnerBondAddProperty();
                pbap.type = PartnerBondAddProperty.PartnerProperty.Toug;
                pbap.propertyName = TextManager.GetString("Toug");
                pbap.propertyValue = toug;
                retList.Add(pbap);
            }
        }

        // More than three entries are logged but still returned.
        if (retList.Count > 3)
        {
            LogSystem.Log("伙伴羁绊加成包错误" + bondAddpkgID);
        }

        return retList;
    }

    //一级属性加成包
    public PropPackNew GetLevelFightPackage(string partnerID, int level)
    {
        // Level 0 has no package. Otherwise the level row's FightAP is parsed as an ID into
        // PartnerAddPackage, and the result is null when the row is missing.
        if (level == 0)
        {
            return null;
        }
        PartnerLevelTpl partnerLevelTpl = TemplateManager.GetTemplateData<PartnerLevelData>().GetLevelInfoByIDAndLevel(partnerID, level);
        if (partnerLevelTpl != null)
        {
            return TemplateManager.GetTemplateData<PartnerAddPackageData>().GetTemplate(UtilTools.IntParse(partnerLevelTpl.FightAP));
        }
        return null;
    }

    //进化加成包
    public PropPackNew GetStepFightPackage(string partnerID, int step)
    {
        // Same as the level variant, but using the step row's FightAP and returning null at step
        // 0.
        if (step == 0)
        {
            return null;
        }
        PartnerOrderTpl partnerOrderTpl = TemplateManager.GetTemplateData<PartnerOrderData>().GetStepsInfoByIDAndStepsLevel(partnerID, step);
        if (partnerOrderTpl != null)
        {
            return TemplateManager.GetTemplateData<PartnerAddPackageData>().GetTemplate(UtilTools.IntParse(partnerOrderTpl.FightAP));
        }
        return null;
    }

    /// <summary>
    /// Self packages read ThisAP from the PartnerFightPackage table. There is no zero guard, so
    /// level 0 still looks up its row.
    /// </summary>
    public PartnerFightPackageTpl GetLevelSelfPackage(string partnerID, int level)
    {
        PartnerLevelTpl partnerLevelTpl = TemplateManager.GetTemplateData<PartnerLevelData>().GetLevelInfoByIDAndLevel(partnerID, level);
        if (partnerLevelTpl != null)
        {
            return TemplateManager.GetTemplateData<PartnerFightPackageData>().GetTemplate(UtilTools.IntParse(partnerLevelTpl.ThisAP));
        }
        return null;
    }

    public PartnerFightPackageTpl GetStepSelfPackage(string partnerID, int step)
    {
        PartnerOrderTpl partnerOrderTpl = TemplateManager.GetTemplateData<PartnerOrderData>().GetStepsInfoByIDAndStepsLevel(partnerID, step);
        if (partnerOrderTpl != null)
        {
            return TemplateManager.GetTemplateData<PartnerFightPackageData>().GetTemplate(UtilTools.IntParse(partnerOrderTpl.ThisAP));
        }
        return null;
    }

    /// <summary>
    /// Help packages read HelpAP and need both a row and a level above 0.
    /// </summary>
    public PropPackNew GetLevelHelpPackage(string partnerID, int level)
    {
        PartnerLevelTpl partnerLevelTpl = TemplateManager.GetTemplateData<PartnerLevelData>().GetLevelInfoByIDAndLevel(partnerID, level);
        if (partnerLevelTpl != null && level > 0)
        {
            return TemplateManager.GetTemplateData<PartnerAddPackageData>().GetTemplate(UtilTools.IntParse(partnerLevelTpl.HelpAP));
        }
        return null;
    }

    public PropPackNew GetStepHelpPackage(string partnerID, int step)
    {
        PartnerOrderTpl partnerOrderTpl = TemplateManager.GetTemplateData<PartnerOrderData>().GetStepsInfoByIDAndStepsLevel(partnerID, step);
        if (partnerOrderTpl != null && step > 0)
        {
            return TemplateManager.GetTemplateData<PartnerAddPackageData>().GetTemplate(UtilTools.IntParse(partnerOrderTpl.HelpAP));
        }
        return null;
    }

    /// <summary>
    /// Unlike the level and step variants, a missing star row or star 0 is logged.
    /// </summary>
    public PropPackNew GetStarHelpPackage(string partnerID, int star)
    {
        PartnerStarTpl partnerStarTpl = TemplateManager.GetTemplateData<PartnerStarData>().GetStarInfoByIDAndStarLevel(partnerID, star);
        if (partnerStarTpl != null && star > 0)
        {
            return TemplateManager.GetTemplateData<PartnerAddPackageData>().GetTemplate(UtilTools.IntParse(partnerStarTpl.HelpAP));
        }
        else
        {
            LogSystem.Log("Partner:" + partnerID + " StarHelpPackage Lost");
        }

        return null;
    }

    /// <summary>
    /// Builds a fresh PropPack for each helping partner's record and merges it into proPack with
    /// CombinePack.
    /// </summary>
    public void GetAllHelpPackageByPartnerInfo(ref PropPack proPack)
    {
        List<PartnerHelpRecordItem> partnerHelpRecordList = ObjectManager.mRole.partnerHelpRecordData.GetPartnerHelpList();
        for (int i = 0; i < partnerHelpRecordList.Count; i++)
        {
            PropPack tempProPack = new PropPack();
            GetHelpPackageByPartnerInfo(partnerHelpRecordList[i].GetPartnerVo(), ref tempProPack);
            proPack.CombinePack(tempProPack);
        }
    }

    /// <summary>
    /// Totals Str, Dex, Sta and HPAdd over the level, step and star help packages, with a missing
    /// package counting as 0. Only non-zero totals are set. Example: Str 5 + 3 + 0 gives "Str" = 8.
    /// Other stats in these packages are ignored.
    /// </summary>
    public void GetHelpPackageByPartnerInfo(PartnerDataViewObjectItem partnerData, ref PropPack proPack)
    {
        PropPackNew levelHelpPackageTpl = GetLevelHelpPackage(partnerData.partnerID, partnerData.level);
        PropPackNew stepHelpPackageTpl = GetStepHelpPackage(partnerData.partnerID, partnerData.stepLevel);
        PropPackNew starHelpPackageTpl = GetStarHelpPackage(partnerData.partnerID, partnerData.starLevel);

        int packageLevelMaxHPAdd = 0;
        int packageLevelStr = 0;
        int packageLevelSta = 0;
        int packageLevelDex = 0;
        if (levelHelpPackageTpl != null)
        {
            packageLevelMaxHPAdd = levelHelpPackageTpl.HPAdd;
            packageLevelStr = levelHelpPackageTpl.Str;
            packageLevelSta = levelHelpPackageTpl.Sta;
            packageLevelDex = levelHelpPackageTpl.Dex;
        }

        int packageStepMaxHPAdd = 0;
        int packageStepStr = 0;
        int packageStepSta = 0;
        int packageStepDex = 0;
        if (stepHelpPackageTpl != null)
        {
            packageStepMaxHPAdd = stepHelpPackageTpl.HPAdd;
            packageStepStr = stepHelpPackageTpl.Str;
            packageStepSta = stepHelpPackageTpl.Sta;
            packageStepDex = stepHelpPackageTpl.Dex;
        }

        int packageStarMaxHPAdd = 0;
        int packageStarStr = 0;
        int packageStarSta = 0;
        int packageStarDex = 0;
        if(starHelpPackageTpl != null)
        {
            packageStarMaxHPAdd = starHelpPackageTpl.HPAdd;
            packageStarStr = starHelpPackageTpl.Str;
            packageStarSta = starHelpPackageTpl.Sta;
            packageStarDex = starHelpPackageTpl.Dex;
        }

        int tempValue = packageStarStr + packageStepStr + packageLevelStr;
        if (tempValue != 0)
        {
            proPack.SetPropValue("Str", tempValue);
        }
        tempValue = packageStarDex + packageStepDex + packageLevelDex;
        if (tempValue != 0)
        {
            proPack.SetPropValue("Dex", tempValue);
        }
        tempValue = packageStarSta + packageStepSta + packageLevelSta;
        if (tempValue != 0)
        {
            proPack.SetPropValue("Sta", tempValue);
        }
        tempValue = packageStarMaxHPAdd + packageStepMaxHPAdd + packageLevelMaxHPAdd;
        if (tempValue != 0)
        {
            proPack.SetPropValue("HPAdd", tempValue);
        }
    }

    /// <summary>
    /// Star ratio of a partner: StarFightRatio scales its own stats (self), StarAddRatio the stats
    /// it adds to the role. 1 when the star has no row or no ratio.
    /// </summary>
    private float GetPartnerStarRatio(string partnerID, int star, bool self)
    {
        // The self flag picks ThisAPRadio, otherwise FightAPRadio. A zero or negative ratio also
        // falls back to 1. Example: 1.2 stays 1.2.
        PartnerStarTpl starTpl = TemplateManager.GetTemplateData<PartnerStarData>().GetStarInfoByIDAndStarLevel(partnerID, star);
        float ratio = starTpl == null ? 0f : (self ? starTpl.ThisAPRadio : starTpl.FightAPRadio);
        return ratio > 0f ? ratio : 1f;
    }

    /// <summary>
    /// Each stat is scaled, then truncated toward zero before it is added. Example: MaxHP 33 at
    /// ratio 1.5 gives 49.5, which becomes 49. BreakDefendRate is added unscaled, and a null
    /// template adds nothing.
    /// </summary>
    private static void AddSelfPackage(PropPackNew pack, PartnerFightPackageTpl tpl, float ratio)
    {
        if (tpl == null)
        {
            return;
        }
        pack.HPAdd += (int)(tpl.MaxHP * ratio);
        pack.MinAttackAdd += (int)(tpl.MinAttack * ratio);
        pack.MaxAttackAdd += (int)(tpl.MaxAttack * ratio);
        pack.DefendAdd += (int)(tpl.Defend * ratio);
        pack.HitAdd += (int)(tpl.Hit * ratio);
        pack.MissAdd += (int)(tpl.Miss * ratio);
        pack.CritAdd += (int)(tpl.Crit * ratio);
        pack.TougAdd += (int)(tpl.Toug * ratio);
        pack.BreakDefendRate += tpl.BreakDefendRate;
    }

    /// <summary>
    /// A partner's own stats: its level and step packages scaled by the star's StarFightRatio and,
    /// with PartnerAwakePropAdd.Add, the awakened weapon's stats at awakeLevel (its PlayerPropAdd
    /// entries, named after PropPackNew properties). A negative awakeLevel reads the own partner
    /// skill level; a level below 1 adds nothing.
    /// </summary>
    public PropPackNew GetSelfPackageByPartnerInfo(PartnerDataViewObjectServerItem partnerData, PartnerAwakePropAdd awakeAdd, int awakeLevel = -1)
    {
        // The same star ratio scales both the level and the step package.
        PropPackNew pack = new PropPackNew();
        float ratio = GetPartnerStarRatio(partnerData.partnerID, partnerData.starLevel, true);
        AddSelfPackage(pack, GetLevelSelfPackage(partnerData.partnerID, partnerData.level), ratio);
        AddSelfPackage(pack, GetStepSelfPackage(partnerData.partnerID, partnerData.stepLevel), ratio);

        PartnerMainTpl mainTpl = TemplateManager.GetTemplateData<PartnerMainData>().GetPartnerDataByID(partnerData.partnerID);
        if (awakeAdd == PartnerAwakePropAdd.Add && mainTpl != null && !string.IsNullOrEmpty(mainTpl.AwakenWeapon))
        {
            if (awakeLevel < 0)
            {
                awakeLevel = Instance.Get<PartnerSkillDataView>().GetPartnerSkillLevel(mainTpl.AwakenWeapon);
            }
            PassiveSkillLvUpTemplate awakeInfo = awakeLevel > 0 ? TemplateManager.GetTemplateData<PassiveSkillLvUpData>().GetPassivitySkillGradeInfo(UtilTools.IntParse(mainTpl.AwakenWeapon), awakeLevel) : null;
            // The loop stops at the shorter of the name and value lists, and runs no steps when
            // the awakening row is missing.
            for (int i = 0; awakeInfo != null && i < awakeInfo.attrNames.Count && i < awakeInfo.attrValues.Count; i++)
            {
                // Each attribute name is looked up as a public property of PropPackNew. Names that
                // are not found, or that are not int properties, are skipped silently. Matching
                // values are added to the current total, so awakening stacks on top of the level
                // and step stats.
                System.Reflection.PropertyInfo prop = typeof(PropPackNew).GetProperty(awakeInfo.attrNames[i]);
                if (prop != null && prop.PropertyType == typeof(int))
                {
                    prop.SetValue(pack, (int)prop.GetValue(pack) + awakeInfo.attrValues[i]);
                }
            }
        }
        return pack;
    }

    /// <summary>
    /// Writes a partner's own stats as "name:value" rows into curList (as it is now) and lastList
    /// (before the change that showType names: one level, step, star or awakening lower; Active has
    /// no earlier state, so both show the present stats). Rows past the last stat are cleared.
    /// </summary>
    public void RefreshPropertyTextList(PartnerShowType showType, PartnerDataViewObjectServerItem partner, ref List<UnityEngine.UI.Text> lastList, ref List<UnityEngine.UI.Text> curList)
    {
        if (partner == null)
            return;
        // The earlier-state item copies only the ID and the three levels. Example: star 5 shown
        // with Star gives star 4, with level and step unchanged.
        PartnerDataViewObjectServerItem last = new PartnerDataViewObjectServerItem
        {
            partnerID = partner.partnerID,
            level = partner.level - (showType == PartnerShowType.PowerUp ? 1 : 0),
            stepLevel = partner.stepLevel - (showType == PartnerShowType.Step ? 1 : 0),
            starLevel = partner.starLevel - (showType == PartnerShowType.Star ? 1 : 0),
        };
        PartnerMainTpl mainTpl = TemplateManager.GetTemplateData<PartnerMainData>().GetPartnerDataByID(partner.partnerID);
        // The awakening level is read once. Without an awaken weapon it is 0, and no awakening
        // stats are added.
        int awakeLevel = mainTpl != null && !string.IsNullOrEmpty(mainTpl.AwakenWeapon) ? Instance.Get<PartnerSkillDataView>().GetPartnerSkillLevel(mainTpl.AwakenWeapon) : 0;
        bool awakened = showType == PartnerShowType.Awake || showType == PartnerShowType.AwakeWeapon;
        // For the awakening show types, the earlier state uses one awakening level lower, floored
        // at 0, which adds nothing. Passing the level explicitly avoids the -1 lookup inside
        // GetSelfPackageByPartnerInfo.
        WritePropertyTexts(lastList, GetSelfPackageByPartnerInfo(last, PartnerAwakePropAdd.Add, awakened ? Math.Max(0, awakeLevel - 1) : awakeLevel));
        WritePropertyTexts(curList, GetSelfPackageByPartnerInfo(partner, PartnerAwakePropAdd.Add, awakeLevel));
    }

    /// <summary>
    /// Row i shows the i-th entry of UtilsProp.GetPropPack, labelled with the UI string for its
    /// ValueName. Null rows are skipped, and an entry that is not a BasePackInfo leaves its row
    /// empty.
    /// </summary>
    private static void WritePropertyTexts(List<UnityEngine.UI.Text> texts, PropPackNew pack)
    {
        List<object> props = UtilsProp.GetPropPack(pack);
        for (int i = 0; texts != null && i < texts.Count; i++)
        {
            BasePackInfo info = i < props.Count ? props[i] as BasePackInfo : null;
            if (texts[i] != null)
                texts[i].text = info == null ? string.Empty : string.Format("{0}:{1}", TextManager.GetUIString(info.ValueName), info.ValueNum);
        }
    }

    /// <summary>
    /// A partner's power: the battle ability of its own stats (GetSelfPackageByPartnerInfo).
    /// </summary>
    public int GetFightValueByPetInfo(PartnerDataViewObjectServerItem partnerData, PartnerAwakePropAdd awakeAdd)
    {
        // Uses the default awakeLevel of -1, so the current awakening level is read.
        return UtilsProp.GetBattleAbility(GetSelfPackageByPartnerInfo(partnerData, awakeAdd));
    }

    /// <summary>
    /// What a fighting partner adds to the role: its level and step fight packages scaled by the
    /// star's StarAddRatio. Non-zero totals go into proPack as ints.
    /// </summary>
    public void GetFightAddPackageByPartnerInfo(PartnerDataViewObjectItem partnerData, ref PropPack proPack)
    {
        // The level and step fight packages are merged first, and the pack CombinePack returns is
        // carried forward.
        PropPackNew pack = new PropPackNew();
        PropPackNew levelPack = GetLevelFightPackage(partnerData.partnerID, partnerData.level);
        PropPackNew stepPack = GetStepFightPackage(partnerData.partnerID, partnerData.stepLevel);
        if (levelPack != null)
        {
            pack = pack.CombinePack(levelPack);
        }
        if (stepPack != null)
        {
            pack = pack.CombinePack(stepPack);
        }
        float ratio = GetPartnerStarRatio(partnerData.partnerID, partnerData.starLevel, false);
        // Each merged stat is multiplied by the star ratio and truncated. Example: 15 at ratio 1.5
        // gives 22.5, which becomes 22. Values that truncate to 0 are skipped.
        foreach (KeyValuePair<string, float> prop in pack.GetPropsList())
        {
            int value = (int)(prop.Value * ratio);
            if (value != 0)
            {
                proPack.SetPropValue(prop.Key, value);
            }
        }
    }

    /// <summary>
    /// The bonus for owning count partners: the PartnerRecruit row of the highest partner count
    /// not above count names a PartnerAddPackage, whose non-zero stats go into proPack as ints.
    /// </summary>
    public void GetPartnerCountPackage(int count, ref PropPack proPack)
    {
        // Counts down from count to the first row that exists. Example: count 7 with rows only for
        // 5 and 3 uses row 5. A count of 0 or less adds nothing. The method returns after the
        // first row found even if its package is missing. Here zero values are written as well.
        PartnerRecruitData recruitData = TemplateManager.GetTemplateData<PartnerRecruitData>();
        for (int n = count; n > 0; n--)
        {
            if (recruitData.HasTemplate(n))
            {
                PropPackNew pack = TemplateManager.GetTemplateData<PartnerAddPackageData>().GetTemplate(recruitData.GetTemplate(n).MasterPackage);
                if (pack != null)
                {
                    foreach (KeyValuePair<string, float> prop in pack.GetPropsList())
                    {
                        proPack.SetPropValue(prop.Key, (int)prop.Value);
                    }
                }
                return;
            }
        }
    }

    /// <summary>
    /// Total power of the owned partners (the sum of their server scores).
    /// </summary>
    public int GetTotalRoleRatio()
    {
        int total = 0;
        foreach (PartnerDataViewObjectItem item in Instance.Get<PartnerDataView>().dicPartnerDataViewObject.Values)
        {
            total += item.score;
        }
        return total;
    }

    /// <summary>
    /// Awaken skill of the fighting partner once it is learnt (level 1 or more), else empty.
    /// </summary>
    public string GetFightPartnerAwakeSkill()
    {
        // Reading OnFightPartnerVo rescans the partner view when no partner is cached.
        PartnerDataViewObjectItem partner = OnFightPartnerVo;
        PartnerMainTpl tpl = partner == null ? null : partner.GetPetMainTpl();
        if (tpl == null || string.IsNullOrEmpty(tpl.AwakenSkill))
        {
            return string.Empty;
        }
        return Instance.Get<PartnerSkillDataView>().GetPartnerSkillLevel(tpl.AwakenSkill) > 0 ? tpl.AwakenSkill : string.Empty;
    }

    /// <summary>
    /// Rich-text colour of a partner's name: the quality colour of its activation item.
    /// </summary>
    public string GetPartnerColorName(string partnerID)
    {
        // An empty or unknown partner ID, or a missing activation item, falls back to colour level
        // 0.
        PartnerMainTpl tpl = string.IsNullOrEmpty(partnerID) ? null : TemplateManager.GetTemplateData<PartnerMainData>().GetPartnerDataByID(partnerID);
        ItemInfo itemInfo = tpl == null ? null : UtilsProp.GetItemInfo(tpl.activeItemID);
        return UtilsProp.GetItemColor(itemInfo == null ? 0 : itemInfo.iColorLevel);
    }

    /// <summary>
    /// A partner's name in its quality colour; empty for an unknown partner.
    /// </summary>
    public string GetPartnerColorNameStr(string partnerID)
    {
        PartnerMainTpl tpl = string.IsNullOrEmpty(partnerID) ? null : TemplateManager.GetTemplateData<PartnerMainData>().GetPartnerDataByID(partnerID);
        if (tpl == null)
        {
            return string.Empty;
        }
        return string.Format("<color={0}>{1}</color>", GetPartnerColorName(partnerID), TextManager.GetNameString(tpl.partnerName));
    }

    /// <summary>
    /// The bonus of a bond level as "name+value" entries; empty when the level has no row.
    /// </summary>
    public string ShowBondAddDesc(string bondID, int level)
    {
        // Entries are separated by two spaces. Example: two entries A with 12 and B with 5 give
        // "A+12  B+5".
        PartnerBondLevelTpl tpl = TemplateManager.GetTemplateData<PartnerBondLevelData>().GetBondLevelDataByBondIDAndLevel(bondID, level);
        if (tpl == null)
        {
            return string.Empty;
        }
        List<PartnerBondAddProperty> props = GetBondPackageAddValue(tpl.packageID);
        StringBuilder desc = new StringBuilder();
        for (int i = 0; i < props.Count; i++)
        {
            desc.Append(i > 0 ? "  " : string.Empty).Append(props[i].propertyName).Append('+').Append(props[i].propertyValue);
        }
        return desc.ToString();
    }

    /// <summary>
    /// Passes NotGet, so this overload never colours the text green.
    /// </summary>
    public string ShowBondDesc(string bondID, int level)
    {
        return ShowBondDesc(bondID, (int)BondStateEnum.NotGet, level);
    }

    /// <summary>
    /// A bond level's condition (a UI string key) and, on the next line, its bonus; level 0 shows
    /// level 1, the first one a bond reaches. Green once the bond is active (BondStateEnum.Get).
    /// </summary>
    public string ShowBondDesc(string bondID, int state, int level)
    {
        // Levels below 1 are raised to 1. The bonus text then uses the row's own bondLevel.
        PartnerBondLevelTpl tpl = TemplateManager.GetTemplateData<PartnerBondLevelData>().GetBondLevelDataByBondIDAndLevel(bondID, Math.Max(level, 1));
        if (tpl == null)
        {
            return string.Empty;
        }
        string desc = UtilTools.StringBuilder(TextManager.GetUIString(tpl.Condition), "\n", ShowBondAddDesc(bondID, tpl.bondLevel));
        return state == (int)BondStateEnum.Get ? LabelTool.GreenString(desc) : desc;
    }

    /// <summary>
    /// Opens the partner panel from a link: on the partner that itemID activates (or that itemID
    /// names) when it is set, otherwise on tab index tab.
    /// </summary>
    public void CreatePartnerPanel4TianGe(string itemID, int tab)
    {
        // The item ID is mapped to a partner. If no partner is found, the raw itemID is passed to
        // the panel instead; without an item, the tab index is passed.
        if (!string.IsNullOrEmpty(itemID))
        {
            string partnerID = TemplateManager.GetTemplateData<PartnerMainData>().GetPartnerIDByItemID(itemID);
            UIManager.CreatePanel<PartnerPanel>(true, string.IsNullOrEmpty(partnerID) ? itemID : partnerID);
        }
        else
        {
            UIManager.CreatePanel<PartnerPanel>(true, tab);
        }
    }

    /// <summary>
    /// A talent roll came back (partner id, comma-separated talent ids): the partner panel's
    /// baptize part shows it on its right side.
    /// </summary>
    public void OnGiftBaptizeSuccess(string partnerID, string gifts)
    {
        // Does nothing unless PartnerPanel is open.
        PartnerPanel panel = UIManager.GetPanelScript<PartnerPanel>();
        if (panel != null)
        {
            panel.OpenSubPanel(PartnerPanel.SubPanelType.Baptize, partnerID, gifts);
        }
    }

    /// <summary>
    /// The rolled talents were saved: the baptize part shows the new current talents.
    /// </summary>
    public void OnSuccessSaveGift()
    {
        PartnerPanel panel = UIManager.GetPanelScript<PartnerPanel>();
        // Both the panel and its baptize sub-UI must exist for the save result to be shown.
        SubPartnerBaptize baptize = panel == null ? null : panel.GetSubUI<SubPartnerBaptize>(PartnerPanel.SubPanelType.Baptize);
        if (baptize != null)
        {
            baptize.OnSaveGiftSuccess();
        }
    }
}
