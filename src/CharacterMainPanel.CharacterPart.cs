/*
 * Builds and fills the character part of this panel: a property page with the role's name, level,
 * camp, guild, experience and combat stats, and a bag page with four item sub-tabs.
 * InitCharacterPart runs once to cache UI references, build both tab lists and bind buttons.
 * OpenCharacterPart picks a tab each time the part is shown, and CloseCharacterPart drops the
 * cached items. BindAttribution subscribes the text-based handlers to role property changes and
 * pushes the current numeric stats into their handlers. Every handler stores its value in
 * mRoleInfo before drawing, so mRoleInfo mirrors what the labels show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Galletro.Client.Core;
using Galletro.Client.Logic;

public partial class CharacterMainPanel : PanelLogic
{
    #region Character

    /// <summary>
    /// Caches every label, slider and button of the property page under characterPart, then wires
    /// the simple show/hide and open-panel buttons. The stat labels come in pairs, one in the
    /// summary block and one in the detail layer (PropBG), so several handlers below must write
    /// both. changeHead is searched from the panel root rather than from characterPart.
    /// </summary>
    private void InitCharacter()
    {
        mlblName = characterPart.FindChild<Text>("PropertyPanelMid/BG_Top/Name");
        mlblLv = characterPart.FindChild<Text>("PropertyPanelMid/BG_Top/ExpPanel/Lv");
        mlblBattleAbility = characterPart.FindChild<Text>("PropertyPanelMid/BG_Top/Fight");

        mImgCampIcon = characterPart.FindChild<Button>("PropertyPanelMid/BG_Mid/CampIcon");
        lblJangName = characterPart.FindChild<Text>("PropertyPanelMid/BG_Mid/JiangName");
        lblChaoName = characterPart.FindChild<Text>("PropertyPanelMid/BG_Mid/ChaoName");
        lblNoneName = characterPart.FindChild<Text>("PropertyPanelMid/BG_Mid/NoneName");

        mlblGuild = characterPart.FindChild<Text>("PropertyPanelMid/BG_Mid/GuildName");

        mlblHP = characterPart.FindChild<Text>("PropertyPanelMid/BG_Bottom/PropertyNumPanel/Viewport/Content/HP/BG/HPNum");
        mlblATK = characterPart.FindChild<Text>("PropertyPanelMid/BG_Bottom/PropertyNumPanel/Viewport/Content/ATK/BG/ATKNum");
        mlblDEF = characterPart.FindChild<Text>("PropertyPanelMid/BG_Bottom/PropertyNumPanel/Viewport/Content/DEF/BG/DEFNum");

        mlblSNH = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/PropLayer/BaseProp/SNH/BG/SNHNum");
        mlblAGL = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/PropLayer/BaseProp/Agile/BG/AgileNum");
        mlblPNY = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/PropLayer/BaseProp/PNY/BG/PNYNum");

        mlblSNH2 = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/PropLayer/BaseProp/SNH/Text");
        mlblAGL2 = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/PropLayer/BaseProp/Agile/Text");
        mlblPNY2 = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/PropLayer/BaseProp/PNY/Text");

        mlblHP2 = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/PropLayer/SpecialProp/HP/BG/HPNum");
        mlblATK2 = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/PropLayer/SpecialProp/ATK/BG/ATKNum");
        mlblDEF2 = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/PropLayer/SpecialProp/DEF/BG/DEFNum");

        mlblHIT = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/PropLayer/SpecialProp/HIT/BG/HITNum");
        mlblDodge = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/PropLayer/SpecialProp/Dodge/BG/DodgeNum");
        mlblCRT = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/PropLayer/SpecialProp/Crit/BG/CritNum");
        mlblCRTR = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/PropLayer/SpecialProp/Tenacity/BG/TenacityNum");

        mlblExp = characterPart.FindChild<Text>("PropertyPanelMid/BG_Top/ExpPanel/ExpNum");
        mSliderExp = characterPart.FindChild<Slider>("PropertyPanelMid/BG_Top/ExpPanel/ExpSlider");

        addFightBtn = characterPart.FindChild<Button>("PropertyPanelMid/BG_Top/AddFightBtn");

        btnPropInfo = characterPart.FindChild<Button>("PropertyPanelMid/BG_Bottom/PropInfo");
        propInfo = characterPart.FindChild("PropertyPanelMid/PropBG");
        btnClosedInfo = characterPart.FindChild<Button>("PropertyPanelMid/PropBG/Closed");
        propPopup = characterPart.FindChild<Button>("PropertyPanelMid/PropBG/PopUp");
        propDesc = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/PopUp/BG/Desc");
        popupBg = characterPart.FindChild<Transform>("PropertyPanelMid/PropBG/PopUp/BG");
        btnHelp = characterPart.FindChild<Button>("PropertyPanelMid/PropBG/help");

        helpObj = characterPart.FindChild<Button>("PropertyPanelMid/PropBG/AllPopUp");
        lblHelpSNH = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/AllPopUp/BG/SNH/Text");
        lblHelpAgile = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/AllPopUp/BG/Agile/Text");
        lblHelpPNY = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/AllPopUp/BG/PNY/Text");

        lblHelpSNHDesc = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/AllPopUp/BG/SNH/Desc");
        lblHelpAgileDesc = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/AllPopUp/BG/Agile/Desc");
        lblHelpPNYDesc = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/AllPopUp/BG/PNY/Desc");
        lblHelpDesc = characterPart.FindChild<Text>("PropertyPanelMid/PropBG/AllPopUp/BG/Desc/Text");

        changeHead = FindChild<Button>("AllPanel/Right/ChangeHead");

        // The detail layer (propInfo) and the all-stats help popup (helpObj) are shown and hidden
        // only by these toggles. helpObj is itself a button, so tapping anywhere on it closes it.
        BindButton(addFightBtn, () => UIManager.CreatePanel<PromotePowerPanel>(), UIBase.ButtonAniType.shake);
        BindButton(btnPropInfo, () => propInfo.SetActive(true), UIBase.ButtonAniType.shake);
        BindButton(btnClosedInfo, () => propInfo.SetActive(false), UIBase.ButtonAniType.shake);
        BindButton(btnHelp, () => helpObj.gameObject.SetActive(true), UIBase.ButtonAniType.shake);
        BindButton(helpObj, () => helpObj.gameObject.SetActive(false), UIBase.ButtonAniType.shake);
        BindButton(changeHead, () => UIManager.CreatePanel<ChangeHeadIconPanel>(), UIBase.ButtonAniType.shake);

        // Must run last because SetPropInfo recolors and fills labels cached above and binds
        // propPopup.
        SetPropInfo();
    }

    /// <summary>
    /// Makes the three base-stat rows clickable for a per-stat popup, then uses the role's job
    /// template to highlight the main stat and fill the help texts.
    /// </summary>
    private void SetPropInfo()
    {
        Button mSNH = characterPart.FindChild<Button>("PropertyPanelMid/PropBG/PropLayer/BaseProp/SNH");
        Button mAGL = characterPart.FindChild<Button>("PropertyPanelMid/PropBG/PropLayer/BaseProp/Agile");
        Button mPNY = characterPart.FindChild<Button>("PropertyPanelMid/PropBG/PropLayer/BaseProp/PNY");

        // The popup is a full button, so any tap on it hides it again.
        BindButton(propPopup, () => propPopup.gameObject.SetActive(false), UIBase.ButtonAniType.shake);
        BindButton(mSNH, () =>
        {
            ShowPropInfo("SNH", mSNH.transform);
        }, UIBase.ButtonAniType.shake);

        BindButton(mAGL, () =>
        {
            ShowPropInfo("Agile", mAGL.transform);
        }, UIBase.ButtonAniType.shake);

        BindButton(mPNY, () =>
        {
            ShowPropInfo("PNY", mPNY.transform);
        }, UIBase.ButtonAniType.shake);

        //主副属性文字颜色
        RolePropByJobTpl template = TemplateManager.GetTemplateData<RolePropByJobData>().GetTemplate(ObjectManager.mRole.job);
        // With no template for the job, the labels keep their default colour and the help texts
        // stay as they are.
        if (template != null)
        {
            // Only the stat named by MainProp gets the highlight colour on its summary label,
            // detail label and help label; any other value leaves all three stats uncoloured.
            switch (template.MainProp)
            {
                case "SNH":
                    mlblSNH.color = new Color32(177, 100, 0, 255);
                    mlblSNH2.color = new Color32(177, 100, 0, 255);
                    lblHelpSNH.color = new Color32(177, 100, 0, 255);
                    break;
                case "Agile":
                    mlblAGL.color = new Color32(177, 100, 0, 255);
                    mlblAGL2.color = new Color32(177, 100, 0, 255);
                    lblHelpAgile.color = new Color32(177, 100, 0, 255);
                    break;
                case "PNY":
                    mlblPNY.color = new Color32(177, 100, 0, 255);
                    mlblPNY2.color = new Color32(177, 100, 0, 255);
                    lblHelpPNY.color = new Color32(177, 100, 0, 255);
                    break;
            }

            //帮助文字
            lblHelpSNHDesc.text = TextManager.GetUIString(template.SNHDesc);
            // The help descriptions are text keys read from the template and resolved through
            // TextManager, not literal strings.
            lblHelpAgileDesc.text = TextManager.GetUIString(template.AgileDesc);
            lblHelpPNYDesc.text = TextManager.GetUIString(template.PNYDesc);
            lblHelpDesc.text = TextManager.GetUIString(template.TotalDesc);
        }
    }

    /// <summary>
    /// Shows the single shared popup for one stat. The description key is built from the stat name,
    /// so ShowPropInfo("Agile", t) looks up "CharacterPanel_Agile_PopupDesc".
    /// </summary>
    void ShowPropInfo(string propName, Transform prop)
    {
        propDesc.text = TextManager.GetUIString(string.Format("CharacterPanel_{0}_PopupDesc", propName));
        propPopup.gameObject.SetActive(true);
        // Moves the popup background to 0.5 world units above the tapped row, so the bubble
        // appears over whichever stat was pressed.
        popupBg.transform.position = prop.position + new Vector3(0.0f, 0.5f, 0.0f);
    }

    /// <summary>
    /// Two update paths meet here: name, level, nation, guild and both experience properties are
    /// bound to change callbacks, while the numeric stats are read once from the role data object
    /// and passed straight into their On...Changed handlers. Those handlers are public so other
    /// code can push later values into them. Nothing happens without a current role.
    /// </summary>
    private void BindAttribution()
    {
        CGameObject mRole = ObjectManager.mRole;
        if (mRole != null)
        {
            BindPropManager.BindProp(mRole, "Name", new BindCallBackDelelage(this.OnNameChanged), true);
            BindPropManager.BindProp(mRole, "Level", new BindCallBackDelelage(this.OnLevelChanged), true);
            BindPropManager.BindProp(mRole, "Nation", new BindCallBackDelelage(this.OnNationChanged), true);
            BindPropManager.BindProp(mRole, "GuildName", new BindCallBackDelelage(this.OnGuildChanged), true);
            // Both experience properties share one handler, because the bar needs current and
            // upgrade experience together; a change to either redraws it.
            BindPropManager.BindProp(mRole, "PlayerExp", OnExpChanged, true);
            BindPropManager.BindProp(mRole, "PlayerUpgradeExp", OnExpChanged, true);

            // Each QueryPropInt fills a field of mRoleInfo by reference, and the matching handler
            // then writes that value back and draws it.
            ObjectManager.GetRoleDataObj().QueryPropInt("BattleAbility", ref mRoleInfo.power);
            OnBattleAbilityChanged(mRoleInfo.power);
            ObjectManager.GetRoleDataObj().QueryPropInt("Str", ref mRoleInfo.STR);
            OnSTRChanged(mRoleInfo.STR);
            // The value read into mRoleInfo.INT has no handler here and no label in this part.
            ObjectManager.GetRoleDataObj().QueryPropInt("Ing", ref mRoleInfo.INT);
            ObjectManager.GetRoleDataObj().QueryPropInt("Dex", ref mRoleInfo.AGL);
            OnAGLChanged(mRoleInfo.AGL);
            ObjectManager.GetRoleDataObj().QueryPropInt("Sta", ref mRoleInfo.STA);
            OnSTAChanged(mRoleInfo.STA);
            ObjectManager.GetRoleDataObj().QueryPropInt("MinAttack", ref mRoleInfo.minATK);
            ObjectManager.GetRoleDataObj().QueryPropInt("MaxAttack", ref mRoleInfo.maxATK);
            // Attack is a range, so both bounds are read before the single handler call that
            // formats them together.
            OnATKChanged(mRoleInfo.minATK, mRoleInfo.maxATK);
            ObjectManager.GetRoleDataObj().QueryPropInt("Defend", ref mRoleInfo.DEF);
            OnDEFChanged(mRoleInfo.DEF);
            ObjectManager.GetRoleDataObj().QueryPropInt("Hit", ref mRoleInfo.HIT);
            OnHitChanged(mRoleInfo.HIT);
            ObjectManager.GetRoleDataObj().QueryPropInt("Miss", ref mRoleInfo.DODGE);
            OnDODGEChanged(mRoleInfo.DODGE);
            ObjectManager.GetRoleDataObj().QueryPropInt("Crit", ref mRoleInfo.CRIT);
            OnCritChanged(mRoleInfo.CRIT);
            ObjectManager.GetRoleDataObj().QueryPropInt("Toug", ref mRoleInfo.CRITR);
            OnCRITRChanged(mRoleInfo.CRITR);
            // Max HP is read as a 64-bit value and goes to the long handler.
            ObjectManager.GetRoleDataObj().QueryPropInt64("MaxHP", ref mRoleInfo.maxHP);
            OnHPChanged(mRoleInfo.maxHP);
        }
    }

    /// <summary>
    /// Removes the six callbacks bound in BindAttribution, using the same property names and
    /// handler methods. The stats that were only pushed once have nothing to unbind.
    /// </summary>
    private void UnBindAttribution()
    {
        CGameObject mRole = ObjectManager.mRole;
        if (mRole != null)
        {
            BindPropManager.UnBindProp(mRole, "Name", new BindCallBackDelelage(this.OnNameChanged));
            BindPropManager.UnBindProp(mRole, "Level", new BindCallBackDelelage(this.OnLevelChanged));
            BindPropManager.UnBindProp(mRole, "Nation", new BindCallBackDelelage(this.OnNationChanged));
            BindPropManager.UnBindProp(mRole, "GuildName", new BindCallBackDelelage(this.OnGuildChanged));
            BindPropManager.UnBindProp(mRole, "PlayerExp", OnExpChanged);
            BindPropManager.UnBindProp(mRole, "PlayerUpgradeExp", OnExpChanged);
        }
    }

    private void OnNameChanged(IGameSceneObject sceneObj)
    {
        // Reads the wide-string name into the cache before binding it to the name label.
        sceneObj.QueryPropWideStr("Name", ref mRoleInfo.name);
        BindText(mlblName, mRoleInfo.name);
    }

    private void OnLevelChanged(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt("Level", ref mRoleInfo.level);
        // The level label is drawn by UIHelp from the scene object itself; the cached level is
        // only kept in mRoleInfo.
        UIHelp.ShowLevel(mlblLv, sceneObj, false);
    }

    public void OnBattleAbilityChanged(int value)
    {
        // Stores the new value first; the power text is drawn by UIHelp using the given text key.
        mRoleInfo.power = value;
        UIHelp.ShowSelfPower(mlblBattleAbility, "CharacterPanel_Zhan");
    }
    #region 国家 行会
    /// <summary>
    /// Shows exactly one of the three camp name labels for nation 0, 1 or 2; any other value hides
    /// all three and leaves the icon as it was.
    /// </summary>
    private void OnNationChanged(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt("Nation", ref mRoleInfo.nation);
        lblNoneName.gameObject.SetActive(mRoleInfo.nation == 0);
        lblJangName.gameObject.SetActive(mRoleInfo.nation == 1);
        lblChaoName.gameObject.SetActive(mRoleInfo.nation == 2);

        if (mRoleInfo.nation == 0)
        {
            // For nation 0 the icon's Button component is disabled, so it no longer reacts to
            // taps, but its sprite is still set.
            mImgCampIcon.enabled = false;
            mImgCampIcon.GetComponent<UGUISprite>().spriteName = "zhongli";
        }
        else if (mRoleInfo.nation == 1)
        {
            mImgCampIcon.enabled = true;
            mImgCampIcon.GetComponent<UGUISprite>().spriteName = "buff_001jianghu";
            // Nations 1 and 2 set different sprites but both open the camp panel on its info page.
            BindButton(mImgCampIcon, () => UIManager.CreatePanel<CampPanel>(true, ECampPage.Info), UIBase.ButtonAniType.shake);
        }
        else if (mRoleInfo.nation == 2)
        {
            mImgCampIcon.enabled = true;
            mImgCampIcon.GetComponent<UGUISprite>().spriteName = "buff_001chaoting";
            BindButton(mImgCampIcon, () => UIManager.CreatePanel<CampPanel>(true, ECampPage.Info), UIBase.ButtonAniType.shake);
        }
    }

    private void OnGuildChanged(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropString("GuildName", ref mRoleInfo.guildName);
        // A null or empty guild name shows the localized no-guild text instead of a blank label.
        if (String.IsNullOrEmpty(mRoleInfo.guildName))
        {
            mlblGuild.text = TextManager.GetUIString("CharacterPanel_NoGuild");
        }
        else
        {
            mlblGuild.text = mRoleInfo.guildName;
        }
    }
    #endregion

    /// <summary>
    /// The three base-stat handlers clamp only for display: a negative value is kept in mRoleInfo
    /// but drawn as "0".
    /// </summary>
    public void OnSTRChanged(int value)
    {
        mRoleInfo.STR = value;
        if (mRoleInfo.STR < 0)
        {
            mlblSNH.text = "0";
        }
        else
            mlblSNH.text = mRoleInfo.STR.ToString();
    }

    public void OnAGLChanged(int value)
    {
        mRoleInfo.AGL = value;
        if (mRoleInfo.AGL < 0)
        {
            mlblAGL.text = "0";
        }
        else
            mlblAGL.text = mRoleInfo.AGL.ToString();
    }

    public void OnSTAChanged(int value)
    {
        mRoleInfo.STA = value;
        if (mRoleInfo.STA < 0)
        {
            mlblPNY.text = "0";
        }
        else
            mlblPNY.text = mRoleInfo.STA.ToString();
    }

    /// <summary>
    /// Formats attack as "min ~ max" after clamping: min is raised to 0 and max is raised to min.
    /// For example min -5 and max -2 show "0 ~ 0", and min 10 with max 8 shows "10 ~ 10". The raw
    /// values stay in mRoleInfo.
    /// </summary>
    public void OnATKChanged(int minValue, int maxValue)
    {
        mRoleInfo.minATK = minValue;
        mRoleInfo.maxATK = maxValue;
        int minatk = mRoleInfo.minATK;
        int maxatk = mRoleInfo.maxATK;
        if (minatk < 0)
        {
            minatk = 0;
        }
        if (maxatk < minatk)
        {
            maxatk = minatk;
        }

        mlblATK.text = UtilTools.StringBuilder(minatk.ToString(), " ~ ", maxatk.ToString());
        mlblATK2.text = UtilTools.StringBuilder(minatk.ToString(), " ~ ", maxatk.ToString());
    }

    /// <summary>
    /// Defence and max HP are drawn unclamped in both the summary and detail labels.
    /// </summary>
    public void OnDEFChanged(int value)
    {
        mRoleInfo.DEF = value;
        mlblDEF.text = mRoleInfo.DEF.ToString();
        mlblDEF2.text = mRoleInfo.DEF.ToString();
    }

    /// <summary>
    /// Hit, dodge, crit and CRITR are drawn with a "%" suffix when non-negative, but a negative
    /// value shows a bare "0" with no suffix.
    /// </summary>
    public void OnHitChanged(int value)
    {
        mRoleInfo.HIT = value;
        if (mRoleInfo.HIT < 0)
        {
            mlblHIT.text = "0";
        }
        else
            mlblHIT.text = UtilTools.StringBuilder(mRoleInfo.HIT.ToString(string.Empty), "%");
    }

    public void OnDODGEChanged(int value)
    {
        mRoleInfo.DODGE = value;
        if (mRoleInfo.DODGE < 0)
        {
            mlblDodge.text = "0";
        }
        else
            mlblDodge.text = UtilTools.StringBuilder(mRoleInfo.DODGE.ToString(string.Empty), "%");
    }

    public void OnCritChanged(int value)
    {
        mRoleInfo.CRIT = value;
        if (mRoleInfo.CRIT < 0)
        {
            mlblCRT.text = "0";
        }
        else
            mlblCRT.text = UtilTools.StringBuilder(mRoleInfo.CRIT.ToString(string.Empty), "%");
    }

    public void OnCRITRChanged(int value)
    {
        mRoleInfo.CRITR = value;
        if (mRoleInfo.CRITR < 0)
        {
            mlblCRTR.text = "0";
        }
        else
            mlblCRTR.text = UtilTools.StringBuilder(mRoleInfo.CRITR.ToString(string.Empty), "%");
    }

    public void OnHPChanged(long value)
    {
        mRoleInfo.maxHP = value;
        mlblHP.text = mRoleInfo.maxHP.ToString();
        mlblHP2.text = mRoleInfo.maxHP.ToString();
    }

    /// <summary>
    /// Redraws the experience text and slider from both experience properties, whichever of them
    /// changed. The raw values are cut into UIHelp.UIShowLevelTimes display segments, and only the
    /// progress inside the current segment is shown. For example, with upgrade experience 1000, a
    /// divisor of 10 and current experience 250, a segment is 100, so the label reads "50/100" and
    /// the slider is 0.5.
    /// </summary>
    public void OnExpChanged(IGameSceneObject sceneObj)
    {
        sceneObj.QueryPropInt64("PlayerExp", ref mRoleInfo.EXP);
        sceneObj.QueryPropInt64("PlayerUpgradeExp", ref mRoleInfo.upLevelEXP);

        // An upgrade target of 0 is replaced by the current experience, so the segment is sized
        // from the experience already held.
        if (mRoleInfo.upLevelEXP == 0)
                mRoleInfo.upLevelEXP = mRoleInfo.EXP;

        // Math.Max keeps the segment at least 1, so the modulo and the division below never divide
        // by zero. With both values 0 the bar shows "0/1" and stays empty.
        long mShowExp = Math.Max(1L, mRoleInfo.upLevelEXP / UIHelp.UIShowLevelTimes);
        long mCurExp = mRoleInfo.EXP % mShowExp;

        mlblExp.text = UtilTools.StringBuilder(mCurExp.ToString(), "/", mShowExp.ToString());
        mSliderExp.value = (float)mCurExp / (float)mShowExp;
    }
    #endregion

    #region CharacterPart

    //初始化角色界面
    private void InitCharacterPart()
    {
        // The order matters: the bag tab image and text must be cached before InitBagTabDic passes
        // them to BindTab. The character tab's bag action reads m_bagTabActions only when it runs,
        // so building it after the character tabs is fine.
        mPlayer = Instance.Get<Game>().GetCore().GetCurrentPlayer();
        m_characterTabActions = InitCharacterTabDic();
        m_bagActiveImg = characterPart.FindChild<Image>("BagPanelMid/Right/ActiveTabImg");
        m_bagActiveText = characterPart.FindChild<Text>("BagPanelMid/Right/ActiveText");
        m_bagTabActions = InitBagTabDic();
        InitCharacter();
        InitBag();
        BindAllButtons();
    }

    //初始化角色界面内容(打开时调用)
    private void OpenCharacterPart(object[] showParams)
    {
        // The forge button is shown only while the role's forge function is active.
        btnForge.gameObject.SetActive(ObjectManager.mRole.CheckFuncActivity(CRoleObject.FuncType.Forge, false));
        ObjectManager.mRole.StartClearBagTimer(ClearBagTimer, 0);
        // showParams[0] must be a boxed int that is a valid index into the character tab list (0
        // property, 1 bag). It is ignored while bInEquipPart is set, and with no parameters the
        // property tab is opened.
        if (!bInEquipPart && showParams.Length >= 1)
        {
            m_characterTabActions[(int)showParams[0]]();
        }
        else
        {
            m_characterTabActions[0]();
        }
    }

    private void CloseCharacterPart()
    {
        // Replacing the item array with an empty one drops the item data kept from the last
        // opening before the scroll view is cleared.
        m_currentItems = new NormalItem[0];//清空Item的数据
        HideCharacterPart();
    }

    private void HideCharacterPart()
    {
        LoopScrollManager.Clear(m_scrollRect);
    }

    //绑定所有事件
    private void BindAllButtons()
    {
        // The clear-up button runs OnClearBag; the forge button below hides this panel, if one
        // exists, before it opens the forge panel.
        BindButton(m_clearUp, OnClearBag, UIBase.ButtonAniType.shake, true, 0f, 143);
        BindButton(btnForge, () =>
        {
            if (UIManager.HasPanel<CharacterMainPanel>())
                UIManager.GetPanelScript<CharacterMainPanel>().HideSelf();

            UIManager.CreatePanel<ForgePanel>();
        });
    }
    #endregion

    /// <summary>
    /// Builds the two character tabs in fixed order, property at index 0 and bag at index 1.
    /// OpenCharacterPart indexes the list that BindTab returns by these positions.
    /// </summary>
    private List<Action> InitCharacterTabDic()
    {
        ToggleTab[] toggleTabs = new ToggleTab[2];
        ToggleTab tab;

        tab = new ToggleTab();
        tab.m_TabBtn = FindChild<Button>("AllPanel/Right/Bottom/CharacterBottom/PropertyTab");
        tab.m_ActiveObj = FindChild("AllPanel/Right/Bottom/CharacterBottom/PropertyTab/Select");
        tab.m_NoActiveObj = FindChild("AllPanel/Right/Bottom/CharacterBottom/PropertyTab/NoSelect");
        tab.m_TabPanel = characterPart.FindChild("PropertyPanelMid");
        tab.m_ToggleAction = () =>
        {
            // The title is replaced only outside the equip part, so a title set there is not
            // overwritten.
            if (!bInEquipPart)
            {
                title.text = TextManager.GetUIString("CharacterPanel_Title");
            }
        };
        toggleTabs[0] = tab;

        tab = new ToggleTab();
        tab.m_TabBtn = FindChild<Button>("AllPanel/Right/Bottom/CharacterBottom/BagTab");
        tab.m_ActiveObj = FindChild("AllPanel/Right/Bottom/CharacterBottom/BagTab/Select");
        tab.m_NoActiveObj = FindChild("AllPanel/Right/Bottom/CharacterBottom/BagTab/NoSelect");
        tab.m_TabPanel = characterPart.FindChild("BagPanelMid");
        tab.m_ToggleAction = () =>
        {
            // Opening the bag tab reloads bag data and then always selects bag sub-tab 0 (all
            // items), whatever sub-tab was shown before.
            FreshBagData();
            m_bagTabActions[0]();
            if (!bInEquipPart)
            {
                title.text = TextManager.GetUIString("CharacterPanel_Bag");
            }
        };
        toggleTabs[1] = tab;

        return BindTab(toggleTabs);
    }

    //背包Tab
    private List<Action> InitBagTabDic()
    {
        // Builds four bag sub-tabs: index 0 shows all items and indexes 1 to 3 filter by
        // Equipment, Material and Other. Index 0 is the one the bag tab opens.
        ToggleTab[] toggleTabs = new ToggleTab[4];
        ToggleTab tab;

        tab = new ToggleTab();
        tab.m_TabBtn = characterPart.FindChild<Button>("BagPanelMid/Right/TabGrid/All");
        tab.m_TabText = characterPart.FindChild<Text>("BagPanelMid/Right/TabGrid/All/Text");
        tab.m_ToggleAction = SwithBagAllTab;
        toggleTabs[0] = tab;

        tab = new ToggleTab();
        tab.m_TabBtn = characterPart.FindChild<Button>("BagPanelMid/Right/TabGrid/Equip");
        tab.m_TabText = characterPart.FindChild<Text>("BagPanelMid/Right/TabGrid/Equip/Text");
        tab.m_ToggleAction = () => { SwitchBagTab(PackItemTab.Equipment); };
        toggleTabs[1] = tab;

        tab = new ToggleTab();
        tab.m_TabBtn = characterPart.FindChild<Button>("BagPanelMid/Right/TabGrid/Material");
        tab.m_TabText = characterPart.FindChild<Text>("BagPanelMid/Right/TabGrid/Material/Text");
        tab.m_ToggleAction = () => { SwitchBagTab(PackItemTab.Material); };
        toggleTabs[2] = tab;

        tab = new ToggleTab();
        tab.m_TabBtn = characterPart.FindChild<Button>("BagPanelMid/Right/TabGrid/Other");
        tab.m_TabText = characterPart.FindChild<Text>("BagPanelMid/Right/TabGrid/Other/Text");
        tab.m_ToggleAction = () => { SwitchBagTab(PackItemTab.Other); };
        toggleTabs[3] = tab;

        // Unlike the character tabs, these tabs use a shared active image and text passed to
        // BindTab instead of per-tab select objects.
        return BindTab(toggleTabs, m_bagActiveImg, m_bagActiveText);
    }
}
