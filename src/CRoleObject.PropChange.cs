/*
 * Copies the player role's server-side properties into client fields and keeps the UI in step with
 * them. OnPropChangeCallBack runs the base handling and then sends each property name to a
 * handler, and most handlers re-read that property from mDataObject into a field by reference. The
 * combat-stat handlers compare the old value with the new one, show a floating difference and pass
 * the new value to CharacterMainPanel when it is open. Other handlers rebuild the
 * function-activity tables from a bitmask, track escort state and drive the first-pay button. The
 * qinggong members hook handlers into yMoveControl in InitYMoveControl, remove them in
 * ReleaseYMoveControl, and use the can-use and lock flags to decide whether CastQinggong and
 * ForceStopQinggong may act.
 */
using System;
using UnityEngine;
using Galletro.Client.Core.Util;
//using Game.UI;

public partial class CRoleObject : CGameObject
{
    /// <summary>
    /// The base handler runs before the switch. Matching is on the exact, case-sensitive property
    /// name, and any name not listed falls to default and does nothing, so a new server property
    /// needs both a case here and a handler below.
    /// </summary>
    protected override void OnPropChangeCallBack(string propName)
    {
        base.OnPropChangeCallBack(propName);

        switch (propName)
        {
            case "LastObject":
                {
                    OnPropLastObjectChange(propName);
                    break;
                }
            case "CantAttackNpc":
                {
                    OnPropCantAttackNpcChange(propName);
                    break;
                }
            case "CurHateTarget":
                {
                    OnPropCurHateTargetChange(propName);
                    break;
                }
            case "ContinueKillNum":
                {
                    OnPropContinueKillNumChange(propName);
                    break;
                }
            case "VipLevel":
                {
                    OnPropVipLevelChange(propName);
                    break;
                }
            case "GuildVoicePer":
                {
                    OnPropGuildVoicePerChange(propName);
                    break;
                }
            case "SkillPoint":
                {
                    OnPropSkillPointChange(propName);
                    break;
                }
            case "DayChaseNum":
                {
                    OnDayChaseNumChange(propName);
                    break;
                }
            case "GuildLevel":
                {
                    OnPropGuildLevelChange(propName);
                    break;
                }
            case "FightState":
                {
                    OnPropFightStateChange(propName);
                    break;
                }
            case "FunctionState":
                {
                    OnPropFuncActivityChange(propName);
                    break;                    
                }
            case "EscortID":
                {
                    OnPropEscortIDChange(propName);
                    break;
                }
            case "EscortState":
                {
                    OnPropEscortStateChange(propName);
                    break;
                }
            case "HighestFloor":
                {
                    OnPropTowerHighestFloorChange(propName);
                    break;
                }
            case "TowerResetNum":
                {
                    OnPropTowerResetNumChange(propName);
                    break;
                }
            case "TowerSweepNum":
                {
                    OnPropTowerSweepNumChange(propName);
                    break;
                }
            case "BattleAbility":
                {
                    OnBattleAbiliChanged(propName);
                    break;
                }
            case "Str":
                {
                    OnSTRChanged(propName);
                    break;
                }
            case "Dex":
                {
                    OnAGLChanged(propName);
                    break;
                }
            case "Sta":
                {
                    OnSTAChanged(propName);
                    break;
                }
            // Both attack bounds go to one handler, and that handler re-reads both, so a change to
            // either one refreshes the pair together.
            case "MinAttack":
            case "MaxAttack":
                {
                    OnATKChanged(propName);
                    break;
                }
            case "Defend":
                {
                    OnDEFChanged(propName);
                    break;
                }
            case "Hit":
                {
                    OnHitChanged(propName);
                    break;
                }
            case "Miss":
                {
                    OnDODGEChanged(propName);
                    break;
                }
            case "Crit":
                {
                    OnCritChanged(propName);
                    break;
                }
            case "Toug":
                {
                    OnCRITRChanged(propName);
                    break;
                }
            case "PlayerExp":
                {
                    OnExpChanged(propName);
                    break;
                }
            case "PlayerUpgradeExp":
                {
                    OnUpGradeExpChanged(propName);
                    break;
                }
            case "DailyTeamSecretTimes":
                {
                    DailyTeamSecretTimesChanged(propName);
                    break;
                }
            case "FillCheckTimes":
                {
                    OnFillCheckChanged(propName);
                    break;
                }
            case "CurFeeding":
                {
                    OnFeedingChanged(propName);
                    break;
                }
            case "SwitchWBSceneTimes":
                {
                    SwitchWBSceneNumChanged(propName);
                    break;
                }
            case "SumFlower":
                {
                    SumFlowerChanged(propName);
                    break;
                }
            case "WeekFlower":
                {
                    WeekFlowerChanged(propName);
                    break;
                }
            case "OfferTakeTaskPro":
                {
                    OnOfferTakeTaskProChange(propName);
                    break;
                }
            case "OfferScore":
                {
                    OnOfferScoreChange(propName);
                    break;
                }
            case "pSmeltLevel":
                {
                    SmeltLvChange(propName);
                    break;
                }
            case "AutoMatch":
                {
                    OnPropAutoMatchChange(propName);
                    break;
                }
            case "PleadNum":
                {
                    OnPropPleadNumChange(propName);
                    break;
                }
            case "InsultNum":
                {
                    OnPropInsultNumChange(propName);
                    break;
                }
            case "GroupID":
                {
                    OnPropGroupIDChange(propName);
                    break;
                }
            // FlyEnergy and MaxFlyEnergy have separate handlers, but the FlyEnergy handler also
            // re-reads the maximum.
            case "FlyEnergy":
                {
                    OnQinggongEnergyChange(propName);
                    break;
                }
            case "MaxFlyEnergy":
                {
                    OnMaxQinggongEnergyChange(propName);
                    break;
                }
            case "WorshipTimes":
                {
                    OnWorshipChange(propName);
                    break;
                }
			case "TeamSecretTimes":
                {
                    TeamSecretTimes(propName);
                    break;
                }
			// TotalPay and PlayerGlobalFlag both end in SetFirstPayButtonState, but they decode
			// the flag differently: TotalPayChanged passes the whole int, while
			// OnPlayerTotalPayReal passes only bit 0.
			case "TotalPay":
				{
					TotalPayChanged( propName );
					break;
				}
            case "BoughtVipItem":
                {
                    BoughtVipItemChanged(propName);
                    break;
                }
            case "AuctionStallNum":
                {
                    AuctionStallNumChanged(propName);
                    break;
                }
            case "AuctionProfit":
                {
                    AuctionProfitChanged(propName);
                    break;
                }
            case "PlayerGlobalFlag":
                {
                    OnPlayerTotalPayReal(propName);
                    break;
                }
            case "CumulativeDay":
                {
                    CumulativeDayCallBack(propName);
                    break;
                }
            case "CumulativeAwardsTimes":
                {
                    CumulativeAwardsTimesCallBack(propName);
                    break;
                }
            case "VipExp":
                {
                    VipExpChanged(propName);
                    break;
                }
            case "PickedVipItem":
                {
                    VipPickItemChanged(propName);
                    break;
                }
            case "VipPickedFlag":
                {
                    VipDayPickItemChanged(propName);
                    break;
                }
            case "SevenDayObjStarNum":
                {
                    SevenDayObjStarNumChange(propName);
                    break;
                }
            case "SevenDayObjStarAward":
                    SevenDayObjStarAwardChange(propName);
                    break;
            // The creation time is stored in OnLineDay, which is the input to OnCreateDay.
            case "RoleCreateTime":
                    OnLineDayChange(propName);
                    break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs after the base handler and calls BlackNameInfo.setInit with whatever mRoleName holds at
    /// that point.
    /// </summary>
    protected override void OnPropNameChange(string strPropName)
    {
        base.OnPropNameChange(strPropName);

        BlackNameInfo.setInit(mRoleName);
    }

    protected override void OnPropDeadChange(string strPropName)
    {
        base.OnPropDeadChange(strPropName);

        // A value of 1 takes the death branch. The die sound plays only when a visual transform
        // and a SoundControl exist, and the path tool is cleared. Any other value calls AsMainUint
        // on the dynamic unit when there is one.
        if (1 == mDead) // 死亡
        {
            if (mVisualTrans != null)
            {
                string dieStr = CPlayerObject.GetDieStr(mstrModel);
                SoundControl soundCtl = Instance.Get<SoundControl>();
                if( soundCtl != null )
                {
                    soundCtl.PlayObjectAudio(mVisualTrans.gameObject, dieStr, false);
                }
            }

            FindRoadTool.Clear();
        }
        else
        {
            if (mDynamicUnit != null)
                mDynamicUnit.AsMainUint();
        }
    }
    protected override void OnPropGuildNameChange(string strPropName)
    {
        base.OnPropGuildNameChange(strPropName);
        // An empty or null guild name removes the guild drink countdown. Any other name sends a
        // query for guild info, so a rename also triggers a query.
        if (string.IsNullOrEmpty(mstrGuildName))
        {
            DestroyActivityTimeDown(ATDSDefine.GuildDrink);
        }
        else
        {
            MessageHandler.OnLogicQueryGuildInfo();
        }
    }
    protected override void OnPropMoveSpeedChange(string strPropName)
    {
        base.OnPropMoveSpeedChange(strPropName);

        // The movement speed is recalculated first, then the animator speed, each time the server
        // changes MoveSpeed.
        RecalculateSpeed();
        CalculateAnimatorSpeed();
    }

    protected override void OnPropMaxHPChange(string strPropName)
    {
        base.OnPropMaxHPChange(strPropName);

        // The old maximum is kept before the query overwrites mRoleInfo.maxHP. An old value of 0
        // is treated as the first sync and shows no text. Example: going from 1000 to 1200 shows
        // +200 under the HP label.
        long maxHP = mRoleInfo.maxHP;
        mDataObject.QueryPropInt64("MaxHP", ref mRoleInfo.maxHP);
        if (maxHP != 0 && mRoleInfo.maxHP != maxHP)
        {
            SystemText.ShowBattleProp(TextManager.GetString("CharacterPanel_Hp"), mRoleInfo.maxHP-maxHP);
        }
        if (UIManager.HasPanel<CharacterMainPanel>())
        {
            UIManager.GetPanelScript<CharacterMainPanel>().OnHPChanged(mRoleInfo.maxHP);
        }
        return;
    }

    protected override void OnPropNationChange(string strPropName)
    {
        base.OnPropNationChange(strPropName);
        if (this.mPlayerMainPanel != null)
        {
            this.mPlayerMainPanel.InitFuncActivityPreBtn();
        }
    }

    protected override void OnPropLevelChange(string strPropName)
    {
        // Level is read before the base call, so mLevel still holds the previous level. For
        // example, 10 to 11 submits a level-up event to the SDK, but only once bSyncInited is set;
        // a level that stays the same or drops submits nothing.
        int level = 0;
        mDataObject.QueryPropInt("Level", ref level);
        if (level > mLevel && bSyncInited)
        {
            SubmitSDKRoleInfo(SDKRoleInfoSubmitEvent.LEVELUP);
        }
        base.OnPropLevelChange(strPropName);
    }

    protected override void OnPropHPChange(string strPropName)
    {
        base.OnPropHPChange(strPropName);
        // The HP warning effect is requested only once the role is ready. The callback checks the
        // cast because CallPanelFunc hands over the panel as a plain object.
        if (IsRoleReady)
        {
            UIManager.CallPanelFunc<PlayerMainPanel>((pl, args) =>
            {
                PlayerMainPanel panel = pl as PlayerMainPanel;
                if (panel == null)
                {
                    return;
                }
                panel.ShowHpWarningEffect();
            });
        }
    }

    public void OnPropLastObjectChange(string strPropName)
    {
        // mstrSelectIdent is reset to empty first, so a null target id clears the custom selection
        // rather than keeping the old one.
        ObjectID targetId = ObjectID.zero;
        mDataObject.QueryPropObject("LastObject", ref targetId);

        mstrSelectIdent = string.Empty;

        if (!targetId.IsNull())
        {
            mstrSelectIdent = targetId.ToString();
        }

        CustomSelection.SetSelection(mstrSelectIdent);
    }

    public void OnPropCantAttackNpcChange(string strPropName)
    {
        int useable = 0;
        mDataObject.QueryPropInt("CantAttackNpc", ref useable);
        mbCantAttackNpc = (useable==0);
    }

    public void OnPropCurHateTargetChange(string strPropName)
    {
        mDataObject.QueryPropString("CurHateTarget", ref mCurHateTarget);
    }

    public void OnPropContinueKillNumChange(string strPropName)
    {
        mDataObject.QueryPropInt("ContinueKillNum", ref mContinueKillNum);
    }

    public void OnPropVipLevelChange(string strPropName)
    {
        mDataObject.QueryPropInt("VipLevel", ref vipLevel);

        // When the role is ready, the activity tips are rebuilt at once. Otherwise a repeating
        // timer named "ActivityWaitRoleReady" with a 0 interval polls IsRoleReady, rebuilds the
        // tips once and then destroys itself by that name.
        if (IsRoleReady)
        {
            ChangeSceneRemoveActivityTip();
            InitActivityTip();
        }
        else
        {
            TimerManager.AddTimerRepeat("ActivityWaitRoleReady", 0, (args) => 
            {
                if (IsRoleReady)
                {
                    ChangeSceneRemoveActivityTip();
                    InitActivityTip();
                    TimerManager.Destroy("ActivityWaitRoleReady");
                }
            });
        }
    }

    public void OnPropGuildVoicePerChange(string strPropName)
    {
        mDataObject.QueryPropInt("GuildVoicePer", ref miGuildVoicePer);
    }
    public void SevenDayObjStarNumChange(string strPropName)
    {
        mDataObject.QueryPropInt("SevenDayObjStarNum", ref SevenDayObjStarNum);
    }

    public void SevenDayObjStarAwardChange(string strPropName)
    {
        mDataObject.QueryPropInt("SevenDayObjStarAward", ref SevenDayObjStarAward);
    }

    public void OnLineDayChange(string strPropName)
    {
        mDataObject.QueryPropInt64("RoleCreateTime", ref this.OnLineDay);
    }

    /// <summary>
    /// Day of the role since it was created, on the server's clock (the creation day is day 1).
    /// </summary>
    public int OnCreateDay
    {
        // Only calendar dates are compared, so the time of day does not count. Example: created
        // yesterday at 23:59 and checked today at 00:01 gives 1 + 1 = 2. A zero or negative
        // OnLineDay returns 1.
        get
        {
            if (OnLineDay <= 0)
            {
                return 1;
            }
            return (int)(UtilTools.GetLocalDataTime().Date - UtilTools.ConvertSecsToDateTime(OnLineDay).Date).TotalDays + 1;
        }
    }


    public override void RegistPropsChange()
    {
        base.RegistPropsChange();
        // The role's props arrive with it, before its listener: the points and the power are read here once.
        OnPropSkillPointChange(string.Empty);
        OnBattleAbiliChanged(string.Empty);
    }

    public void OnPropSkillPointChange(string strPropName)
    {
        mDataObject.QueryPropInt("SkillPoint", ref SkillPoint);
    }
    private void OnDayChaseNumChange(string strPropName)
    {
        mDataObject.QueryPropInt("DayChaseNum", ref dayChaseNum);
    }

    public void OnPropGuildLevelChange(string strPropName)
    {
        mDataObject.QueryPropInt("GuildLevel", ref mGuildLevel);
    }

    public void OnPropFightStateChange(string strPropName)
    {
        // A non-zero fight state sends true to the onFightStateChange listeners and locks
        // qinggong. A state of 0 unlocks it and, when the model and the frame events exist, sends
        // the animation back to idle.
        mDataObject.QueryPropInt("FightState", ref fightState);

        onFightStateChange.ExecuteCalls(new object[] { fightState != 0 });
        LockQinggong(QinggongLockType.FightStateLock, fightState != 0);

        if (mFBX != null && fightState == 0 && frameEvt != null)
        {
            frameEvt.RebackToIdleState();
        }
    }

    public void OnPropFuncActivityChange(string strPropName)
    {
        // FunctionState is a 64-bit mask with one bit per template row, at position
        // ActivityFunction. The preview, the two dictionaries and allFuncOpen are all rebuilt from
        // scratch on each change.
        long functionState = 0;
        mDataObject.QueryPropInt64("FunctionState", ref functionState);
        // The state is cleared before the template check, so a missing template leaves no
        // functions open and no preview.
        nextFa = null;
        mActivityFuncDic.Clear();
        mFuncSpriteDic.Clear();
        FuncActivityData data = TemplateManager.GetTemplateData<FuncActivityData>();
        if (data == null)
        {
            return;
        }
        for (int i = 0; i < data.data.Length; i++)
        {
            // Only rows whose Nation equals the role's Nation, or equals 8, are considered.
            if (this.Nation == data.data[i].Nation || data.data[i].Nation == 8)
            {
                // The shift uses 1L so that positions above 31 still test the right bit. Example:
                // ActivityFunction 3 with a mask of binary 1000 gives a non-zero result, so the
                // row counts as open.
                long funcState = functionState & (1L << data.data[i].ActivityFunction);

                // The first closed row in template order with NeedNotice 1 becomes the preview.
                // Later closed rows are ignored, and open rows are stored by function type and by
                // sprite name, so a duplicate key keeps the last row.
                if (funcState == 0 && nextFa == null && data.data[i].NeedNotice == 1)
                {
                    nextFa = data.data[i];
                }
                else if(funcState > 0)
                {
                    mActivityFuncDic[(FuncType)data.data[i]._funcType] = data.data[i];
                    mFuncSpriteDic[data.data[i]._spriteName] = data.data[i];
                }
            }
        }
        // allFuncOpen is true only when no closed row needed notice. In that case the preview
        // button is hidden and the function panel is refreshed.
        allFuncOpen = nextFa == null;
        if (mPlayerMainPanel != null)
        {
            if (nextFa != null)
            {
                this.mPlayerMainPanel.UpdateFuncActivityPreBtn(nextFa);
            }
            else
            {
                this.mPlayerMainPanel.ShowFuncActivityPreBtn(false);
            }
            this.mPlayerMainPanel.UpdateFunctionPanel();
        }

    }

    public void OnPropEscortIDChange(string strPropName)
    {
        // A non-zero EscortID is resolved through the escort template to its NPC and then to that
        // NPC's resource, which is stored in lastVan. A missing template or NPC, or an EscortID of
        // 0, leaves lastVan unchanged.
        mDataObject.QueryPropInt("EscortID", ref EscortID);

        if (EscortID != 0)
        {
            Escort escortTemplate = TemplateManager.GetTemplateData<EscortData>().GetTemplate(EscortID);
            if (escortTemplate != null)
            {
                string strNpcId = escortTemplate.EscortNpc;
                NpcClientTpl npcTpl = TemplateManager.GetTemplateData<NpcClientData>().GetTemplate(strNpcId);
                if ( npcTpl != null )
                {
                    lastVan = npcTpl.Resource;
                }
            }
        }

        if (mPlayerMainPanel != null)
        {
            mPlayerMainPanel.RefreshAllInfo();

            // The escort button is shown only during an escort, and the call-escort NPC button is
            // hidden when an escort starts. Note that this line indexes npcBtns with "CallEscort"
            // directly.
            this.mPlayerMainPanel.climbEscortBtn.gameObject.SetActive(EscortID != 0);
            if (EscortID != 0)
            {
                mPlayerMainPanel.npcBtns["CallEscort"].SetActive(false);
            }
        }

        // When an escort starts, the single and group escort selection panels are closed if they
        // are open. An EscortID of 0 leaves them as they are.
        EscortPanel escortPanel = UIManager.GetPanelScript<EscortPanel>();
        if (escortPanel != null && EscortID != 0)
        {
            escortPanel.HideSelf();
        }

        GroupEscortPanel groupEscortPanel = UIManager.GetPanelScript<GroupEscortPanel>();
        if (groupEscortPanel != null && EscortID != 0)
        {
            groupEscortPanel.HideSelf();
        }
    }

    public void OnPropEscortStateChange(string strPropName)
    {
        int escortState = 0;

        mDataObject.QueryPropInt("EscortState", ref escortState);

        // Only the EscortState value 4 looks up the object from EscortNpc. The field is set only
        // when ObjectManager finds it, so otherwise the previous EscortNpc stays.
        if (escortState == 4)
        {
            ObjectID id = new ObjectID();
            mDataObject.QueryPropObject("EscortNpc", ref id);

            CGameObject pObject = ObjectManager.FindObject(id.ToString());

            if (pObject != null)
            {
                EscortNpc = pObject;
            }
        }
    }

    private void OnPropTowerHighestFloorChange(string strPropName)
    {
        mDataObject.QueryPropInt("HighestFloor", ref HighestFloor);
    }

    private void OnPropTowerResetNumChange(string strPropName)
    {
        mDataObject.QueryPropInt("TowerResetNum", ref TowerResetNum);
    }

    private void OnPropTowerSweepNumChange(string strPropName)
    {
        mDataObject.QueryPropInt("TowerSweepNum", ref TowerSweepNum);
    }
    #region//玩家属性
    private void OnBattleAbiliChanged(string strPropName)
    {
        // A stored power of 0 counts as the first read, so the value is taken without sound or
        // text; RegistPropsChange relies on this for its initial call. Later changes play UI sound
        // 125 and show the old and new power, then the value is copied into power.
        if (mRoleInfo.power != 0)
        {
            SoundControl.PlayUIAudio(125);
            int lastPower = mRoleInfo.power;
            mDataObject.QueryPropInt("BattleAbility", ref mRoleInfo.power);
            SystemText.ShowBattleAbility(lastPower, mRoleInfo.power);
        }
        else
        {
            mDataObject.QueryPropInt("BattleAbility", ref mRoleInfo.power);
        }

        if (UIManager.HasPanel<CharacterMainPanel>())
            UIManager.GetPanelScript<CharacterMainPanel>().OnBattleAbilityChanged(mRoleInfo.power);
        power = mRoleInfo.power;
    }

    private void OnSTRChanged(string strPropName)
    {
        // The same pattern is used by every stat handler below. Keep the old value, read the new
        // one, and show the difference only when the old value was non-zero and has changed; for
        // example, 50 to 55 shows +5. The panel is always updated if it is open.
        int str = mRoleInfo.STR;
        mDataObject.QueryPropInt("Str", ref mRoleInfo.STR);
        if (str != 0 && mRoleInfo.STR != str)
        {
            SystemText.ShowBattleProp(TextManager.GetString("CharacterPanel_SNH"), mRoleInfo.STR - str);
        }
        if (UIManager.HasPanel<CharacterMainPanel>())
        {
            UIManager.GetPanelScript<CharacterMainPanel>().OnSTRChanged(mRoleInfo.STR);
        }
    }

    private void OnAGLChanged(string strPropName)
    {
        int dex = mRoleInfo.AGL;
        mDataObject.QueryPropInt("Dex", ref mRoleInfo.AGL);
        if (dex != 0 && mRoleInfo.AGL != dex)
        {
            SystemText.ShowBattleProp(TextManager.GetString("CharacterPanel_Agile"), mRoleInfo.AGL - dex);
        }
        if (UIManager.HasPanel<CharacterMainPanel>())
        {
            UIManager.GetPanelScript<CharacterMainPanel>().OnAGLChanged(mRoleInfo.AGL);
        }
    }

    private void OnSTAChanged(string strPropName)
    {
        int sta = mRoleInfo.STA;
        mDataObject.QueryPropInt("Sta", ref mRoleInfo.STA);
        if (sta != 0 && mRoleInfo.STA != sta)
        {
            SystemText.ShowBattleProp(TextManager.GetString("CharacterPanel_PNY"), mRoleInfo.STA - sta);
        }
        if (UIManager.HasPanel<CharacterMainPanel>())
        {
            UIManager.GetPanelScript<CharacterMainPanel>().OnSTAChanged(mRoleInfo.STA);
        }
    }

    private void OnATKChanged(string strPropName)
    {
        // Only the maximum attack decides whether the floating text appears, so a change to the
        // minimum alone shows nothing. The panel still receives both bounds.
        int atk = mRoleInfo.maxATK;
        mDataObject.QueryPropInt("MinAttack", ref mRoleInfo.minATK);
        mDataObject.QueryPropInt("MaxAttack", ref mRoleInfo.maxATK);
        if (atk != 0 && mRoleInfo.maxATK != atk)
        {
            SystemText.ShowBattleProp(TextManager.GetString("CharacterPanel_ATK"), mRoleInfo.maxATK - atk);
        }
        if (UIManager.HasPanel<CharacterMainPanel>())
        {
            UIManager.GetPanelScript<CharacterMainPanel>().OnATKChanged(mRoleInfo.minATK, mRoleInfo.maxATK);
        }
    }

    private void OnDEFChanged(string strPropName)
    {
        int def = mRoleInfo.DEF;
        mDataObject.QueryPropInt("Defend", ref mRoleInfo.DEF);
        if (def != 0 && mRoleInfo.DEF != def)
        {
            SystemText.ShowBattleProp(TextManager.GetString("CharacterPanel_DEF"), mRoleInfo.DEF - def);
        }
        if (UIManager.HasPanel<CharacterMainPanel>())
        {
            UIManager.GetPanelScript<CharacterMainPanel>().OnDEFChanged(mRoleInfo.DEF);
        }
    }

    private void OnHitChanged(string strPropName)
    {
        int hit = mRoleInfo.HIT;
        mDataObject.QueryPropInt("Hit", ref mRoleInfo.HIT);
        if (hit != 0 && mRoleInfo.HIT != hit)
        {
            SystemText.ShowBattleProp(TextManager.GetString("CharacterPanel_HIT"), mRoleInfo.HIT - hit);
        }
        if (UIManager.HasPanel<CharacterMainPanel>())
        {
            UIManager.GetPanelScript<CharacterMainPanel>().OnHitChanged(mRoleInfo.HIT);
        }
    }

    private void OnDODGEChanged(string strPropName)
    {
        int dodge = mRoleInfo.DODGE;
        mDataObject.QueryPropInt("Miss", ref mRoleInfo.DODGE);
        if (dodge != 0 && mRoleInfo.DODGE != dodge)
        {
            SystemText.ShowBattleProp(TextManager.GetString("CharacterPanel_Dodge"), mRoleInfo.DODGE - dodge);
        }
        if (UIManager.HasPanel<CharacterMainPanel>())
        {
            UIManager.GetPanelScript<CharacterMainPanel>().OnDODGEChanged(mRoleInfo.DODGE);
        }
    }

    private void OnCritChanged(string strPropName)
    {
        int crit = mRoleInfo.CRIT;
        mDataObject.QueryPropInt("Crit", ref mRoleInfo.CRIT);
        if (crit != 0 && mRoleInfo.CRIT != crit)
        {
            SystemText.ShowBattleProp(TextManager.GetString("CharacterPanel_Crit"), mRoleInfo.CRIT - crit);
        }
        if (UIManager.HasPanel<CharacterMainPanel>())
        {
            UIManager.GetPanelScript<CharacterMainPanel>().OnCritChanged(mRoleInfo.CRIT);
        }
    }

    private void OnCRITRChanged(string strPropName)
    {
        int critr = mRoleInfo.CRITR;
        mDataObject.QueryPropInt("Toug", ref mRoleInfo.CRITR);
        if (critr != 0 && mRoleInfo.CRITR != critr)
        {
            SystemText.ShowBattleProp(TextManager.GetString("CharacterPanel_Tenacity"), mRoleInfo.CRITR - critr);
        }
        if (UIManager.HasPanel<CharacterMainPanel>())
        {
            UIManager.GetPanelScript<CharacterMainPanel>().OnCRITRChanged(mRoleInfo.CRITR);
        }
    }

    private void OnExpChanged(string strPropName)
    {
        // Current and upgrade experience are stored as 64-bit values, with no UI refresh from this
        // file.
        mDataObject.QueryPropInt64("PlayerExp", ref mcurExp);
    }
    private void OnUpGradeExpChanged(string strPropName)
    {
        mDataObject.QueryPropInt64("PlayerUpgradeExp", ref mupgradeExp);
    }
    #endregion
    private void DailyTeamSecretTimesChanged(string strPropName)
    {
        mDataObject.QueryPropInt("DailyTeamSecretTimes", ref DailyTeamSecretTimes);
    }

    private void OnFillCheckChanged(string strPropName)
    {
        mDataObject.QueryPropInt("FillCheckTimes", ref mcurFillCheck);
    }

    private void OnFeedingChanged(string strPropName)
    {
        // The mount panel is told about feeding changes only when it is open.
        mDataObject.QueryPropInt("CurFeeding",ref mFeedVal);
        if (UIManager.HasPanel<MountPanel>())
        {
            UIManager.GetPanelScript<MountPanel>().MountChageCallback();
        }
    }

    private void SwitchWBSceneNumChanged(string strPropName)
    {
        mDataObject.QueryPropInt("SwitchWBSceneTimes", ref freeTransferWorldBossScene);
    }

    private void SumFlowerChanged(string strPropName)
    {
        // The effect check uses the count held before the read. The first sync, with the field at
        // 0, plays nothing, and after that any notification plays the gift effect at a fixed
        // screen offset, whatever the amount.
        if (sumFlower != 0)
        {
            SystemText systemText = UIManager.GetPanelScript<SystemText>();
            if (systemText != null)
            {
                systemText.AddEffect("EUI_Gifts02", new Vector3(0, -183, 0));
            }
        }
        mDataObject.QueryPropInt("SumFlower", ref sumFlower);
    }

    private void WeekFlowerChanged(string strPropName)
    {
        mDataObject.QueryPropInt("WeekFlower", ref weekFlower);
    }

    private void OnOfferTakeTaskProChange(string strPropName)
    {
        // A reward panel opens only when the progress moves from a non-zero value to a different
        // one. The reward comes from the template at the previous progress plus one. Example: 2 to
        // 3 shows the rewards of template 3.
        int lastOfferTask = offerTakeTaskPro;
        mDataObject.QueryPropInt("OfferTakeTaskPro", ref offerTakeTaskPro);

        if (lastOfferTask != 0 && lastOfferTask != offerTakeTaskPro)
        {
            OfferRewardTaskReward rewardTemplate = TemplateManager.GetTemplateData<OfferRewardTaskRewardData>().GetTemplate(lastOfferTask + 1);
            UIManager.CreatePanel<TaskAwardPanel>(true, new object[] { AwardManager.ConvertToList(rewardTemplate.RewardData, true), TaskAwardPanel.AwardType.wanted, true});
        }
    }

    private void OnOfferScoreChange(string strPropName)
    {
        mDataObject.QueryPropInt("OfferScore", ref offerScore);
    }

    private void SmeltLvChange(string strPropName)
    {
        mDataObject.QueryPropInt("pSmeltLevel", ref this.smeltLevel);
    }

    private void OnPropAutoMatchChange(string strPropName)
    {
        mDataObject.QueryPropInt("AutoMatch", ref autoMatch);
    }

    private void OnPropPleadNumChange(string strPropName)
    {
        mDataObject.QueryPropInt("PleadNum", ref pleadNum);
    }

    private void OnPropInsultNumChange(string strPropName)
    {
        mDataObject.QueryPropInt("InsultNum", ref insultNum);
    }


    private void OnPropGroupIDChange(string strPropName)
    {
        mDataObject.QueryPropInt("GroupID", ref groupID);
    }
    private void OnQinggongEnergyChange(string strPropName)
    {
        // The maximum is re-read together with the current energy, so the pair stays consistent
        // even if only FlyEnergy is sent.
        mDataObject.QueryPropInt("FlyEnergy", ref lastQinggongEnergy);
        mDataObject.QueryPropInt("MaxFlyEnergy", ref maxQinggongEnergy);
    }
    private void OnMaxQinggongEnergyChange(string strPropName)
    {
        mDataObject.QueryPropInt("MaxFlyEnergy", ref maxQinggongEnergy);
    }
    private void OnWorshipChange(string strPropName)
    {
        mDataObject.QueryPropInt("WorshipTimes", ref mWorshipNum); 
    }
    private void TeamSecretTimes(string strPropName)
    {
        mDataObject.QueryPropInt("TeamSecretTimes", ref mTeamScreteTimes); 
    }

	private void TotalPayChanged( string strPropName )
	{
		// TotalPay is read twice, as an int into mTotalPay and as a float for the button. The flag
		// is passed as a whole int here.
		mDataObject.QueryPropInt ("TotalPay", ref mTotalPay);
		float fPay = 0;
		int fPrFlag = 0;
		mDataObject.QueryPropFloat ("TotalPay", ref fPay);
		mDataObject.QueryPropInt ("PlayerGlobalFlag", ref fPrFlag);
        SetFirstPayButtonState(fPrFlag, fPay);
	}

    private void BoughtVipItemChanged(string strPropName)
    {
        mDataObject.QueryPropInt64("BoughtVipItem", ref BoughtVipItem);
    }

    private void VipPickItemChanged(string strPropName)
    {
        mDataObject.QueryPropInt64("PickedVipItem", ref vipPickItem);
    }
    private void AuctionStallNumChanged(string strPropName)
    {
        mDataObject.QueryPropInt("AuctionStallNum", ref auctionStallNum);
    }

    private void AuctionProfitChanged(string strPropName)
    {
        mDataObject.QueryPropInt("AuctionProfit", ref auctionProfit);
    }

    public void OnPlayerTotalPayReal(string strPropName)
    {
        float fPay = 0;
        mDataObject.QueryPropFloat("TotalPay", ref fPay);
        long fPrFlag = 0;
        mDataObject.QueryPropInt64("PlayerGlobalFlag", ref fPrFlag);
        // Only the lowest bit of the 64-bit flag is passed to the first-pay button. For example, a
        // flag of 5 passes 1 and a flag of 4 passes 0.
        SetFirstPayButtonState((int)(fPrFlag & 1), fPay);
    }

    private void CumulativeDayCallBack(string strPropName)
    {
        mDataObject.QueryPropInt("CumulativeDay", ref CumulativeDay);
    }

    private void CumulativeAwardsTimesCallBack(string strPropName)
    {
        mDataObject.QueryPropInt("CumulativeAwardsTimes", ref CumulativeAwardsTimes);
    }

    private void VipExpChanged(string strPropName)
    {
        mDataObject.QueryPropInt("VipExp", ref VipExp);
    }

    private void VipDayPickItemChanged(string strPropName)
    {
        mDataObject.QueryPropInt("VipPickedFlag", ref vipPickFlag);
    }

    public QinggongStage QingGongState
    {
        // Exposes nextQinggongState, the stage the movement controller moves to next, as
        // read-only.
        get { return nextQinggongState; }
    }
    /// <summary>
    /// The water effects are added to the start and end callbacks when those exist. Then the unit
    /// is allowed to fly and swim and is set up with the qinggong data for its job, four stage
    /// handlers are added in a fixed order, a 1-second repeating update timer starts, and hang-up
    /// is linked to LockQinggong. ReleaseYMoveControl removes the timer, the four handlers and the
    /// hang-up link.
    /// </summary>
    protected override void InitYMoveControl()
    {
        base.InitYMoveControl();
        if (startQinggongCallback != null)
        {
            startQinggongCallback.AppendCalls(StartQinggongEffectOnWater);
        }
        if (endQinggongCallback != null)
        {
            endQinggongCallback.AppendCalls(EndQinggongEffectOnWater);
        }
        mDynamicUnit.canQinggong = true;
        mDynamicUnit.canSwim = true;
        mDynamicUnit.InitYMoveControl(ObjectManager.GetQinggongInfos((RoleJob)job), true);
        if (mDynamicUnit.yMoveControl != null)
        {
            mDynamicUnit.yMoveControl.qinggongCallback.AppendCalls(EndQinggong);
            mDynamicUnit.yMoveControl.qinggongCallback.AppendCalls(EnterFlowDown);
            mDynamicUnit.yMoveControl.qinggongCallback.AppendCalls(EnterQinggongState);
            mDynamicUnit.yMoveControl.qinggongCallback.AppendCalls(EndAttackDown);
        }
        TimerManager.AddTimerRepeat(QinggongTimer, 1.0f, QinggongUpdate);

        // hangupCallback is a single slot, so this assignment replaces any previous callback.
        // ReleaseYMoveControl sets it back to null.
        HangUpManager.hangupCallback = LockQinggong;
    }
    protected void ReleaseYMoveControl()
    {
        // The timer is destroyed only if it exists, so a release without a prior init passes this
        // step.
        if (TimerManager.IsHaveTimer(QinggongTimer))
        {
            TimerManager.Destroy(QinggongTimer);
        }
        if (mDynamicUnit != null && mDynamicUnit.yMoveControl != null)
        {
            mDynamicUnit.yMoveControl.qinggongCallback.RemoveCalls(EndQinggong);
            mDynamicUnit.yMoveControl.qinggongCallback.RemoveCalls(EnterFlowDown);
            mDynamicUnit.yMoveControl.qinggongCallback.RemoveCalls(EnterQinggongState);
            mDynamicUnit.yMoveControl.qinggongCallback.RemoveCalls(EndAttackDown);
        }
        HangUpManager.hangupCallback = null;
    }
    public void CanUseQinggong(bool real)
    {
        // Stores the permission and turns the qinggong button to usable or unusable. The button is
        // not changed when the main panel is absent.
        canUseQinggong = real;
        if (mPlayerMainPanel != null)
        {
            if (canUseQinggong)
            {
                mPlayerMainPanel.SetQinggongBtnState(PlayerMainPanel.QinggongBtnState.CanUse);
            }
            else
            {
                mPlayerMainPanel.SetQinggongBtnState(PlayerMainPanel.QinggongBtnState.NoCanUse);
            }
        }
    }

    public void UnLockQinggong()
    {
        // Clears the lock flag only; the button state and the fight state are not changed.
        this.lockQinggong = false;
    }

    public void LockQinggong(QinggongLockType type, bool real)
    {
        // The lock stays on while fighting, whatever value is passed. Example: real false with
        // fightState 1 still locks. The button shows Lock or Unlock to match.
        lockQinggong = real || fightState != 0; 
        if (mPlayerMainPanel != null)
        {
            if (lockQinggong)
            {
                mPlayerMainPanel.SetQinggongBtnState(PlayerMainPanel.QinggongBtnState.Lock);
            }
            else
            {
                mPlayerMainPanel.SetQinggongBtnState(PlayerMainPanel.QinggongBtnState.Unlock);
            }
        }
    }

    /// <summary>
    /// Stopping is refused when qinggong cannot be used, is locked, or a skill is playing or cannot
    /// be used. Otherwise the controller's fixed update stops with true, auto control is cancelled
    /// and a stop at the current position, with the yaw converted to radians, goes to the server.
    /// It returns true even when there is no controller.
    /// </summary>
    public bool ForceStopQinggong()
    {
        if (!canUseQinggong)
        {
            return false;
        }
        if (lockQinggong)
        {
            return false;
        }
        if (IsPlaySkill || !CanUseSkill)
        {
            return false;
        }
        YMoveControl yControl = mDynamicUnit.yMoveControl;
        if (yControl != null)
        {
            yControl.StopMineFixedUpdate(true);
        }
        autoControl = false;
        GameCommand.RequstStop(mDynamicUnit.position.x, mDynamicUnit.position.y, mDynamicUnit.position.z, MathUtils.DegToRad(mDynamicUnit.rotation.eulerAngles.y));
        return true;
    }

	/// <summary>
	/// Refused when qinggong cannot be used or skills are busy. It returns false only when no
	/// controller exists; in every other case it returns true, whether or not an action started.
	/// </summary>
	public bool CastQinggong(bool startSprint)
	{
		if (!canUseQinggong)
		{
			return false;
		}
		if (IsPlaySkill || !CanUseSkill)
		{
            return false;
		}
        YMoveControl yControl = mDynamicUnit.yMoveControl;
		if (yControl != null)
		{
			yControl.StopMineFixedUpdate(false);
            // Sprint clears the action queue and forces the Sprint stage directly, skipping the
            // energy-based Action call.
            if (startSprint)
            {
                HideRoleArrow();
                BreakOffOtherEffect();
                yControl.ResetActionQue(true);
                EnterQinggongState(yControl.ForceToState(QinggongStage.Sprint, this));
                return true;
            }
            isSprint = false;
            BreakOffOtherEffect();
            // Action is given the current fly energy. A non-null result means a move started, so
            // joystick and auto control are dropped and a stop request holds the server position
            // where the flight begins.
            QinggongInfo info = yControl.Action(lastQinggongEnergy, this);
            if (info != null)
            {
                JoyControl = false;
                autoControl = false;
                GameCommand.RequstStop(mDynamicUnit.position.x, mDynamicUnit.position.y, mDynamicUnit.position.z, MathUtils.DegToRad(mDynamicUnit.rotation.eulerAngles.y));
            }
            return true;
        }
        return false;
	}
}
