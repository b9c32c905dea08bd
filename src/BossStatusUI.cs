/*
 * Drives a boss-style health bar for one target object. UpdateActiveObj picks the target, sets its
 * icon and name, and decides how much HP one bar line holds; Update then redraws the bar every
 * frame while a target is set. HP is scaled so that max HP fills a whole number of lines.
 * GetLineNumAndRate splits scaled HP into full lines plus a fraction of the top line, and the
 * front, back and yellow images show the current line, the line beneath it and a lagging damage
 * trail. HideMain clears the target, which stops the per-frame work.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class BossStatusUI : MonoBehaviour
{
    [SerializeField]
    public GameObject m_MainObj;

    [SerializeField]
    public GameObject m_GageCountObj;

    [SerializeField]
    public GameObject m_BackHPObj;

    public Text playerHPText;

    [SerializeField]
    public Slider m_SliderHP;
    public Slider m_SliderGaint;

    [SerializeField]
    public Text m_LabelCount;
    [SerializeField]
    public Text m_LabelCurLv;
    [SerializeField]
    public Text m_LabelLv;
    [SerializeField]
    public Text m_LabelName;

    [SerializeField]
    public Image m_SpriteBackHP;
    [SerializeField]
    public Image m_SpriteFrontHP;
    [SerializeField]
    public Image m_SpriteYellowHP;
    /// <summary>
    /// The object whose HP is shown; null means the bar is hidden and Update does nothing.
    /// </summary>
    private CGameObject m_ActiveObj;

    private string m_CurActiveName = string.Empty;
    private int m_HPPERLINE = 100;
    /// <summary>
    /// Divisor used by GetLineNumAndRate. UpdateActiveObj sets it to the same value as m_HPPERLINE,
    /// and it starts at zero, so that must happen before any bar calculation.
    /// </summary>
    private int m_HPPerLine;
    private List<Color> m_GageColorList = new List<Color>();
    /// <summary>
    /// True until the bar has been shown once since the last HideMain; the first appearance
    /// collapses the main panel's top-right buttons.
    /// </summary>
    private bool firstShow = true;
    /// <summary>
    /// Scaled HP from the previous frame, compared with the current value to detect damage.
    /// </summary>
    private float m_PrevHP;
    /// <summary>
    /// Multiplier applied to raw HP so that max HP fills a whole number of lines; see
    /// UpdateActiveObj.
    /// </summary>
    private float m_RateForLowHp;

    /// <summary>
    /// Pause before the yellow trail starts shrinking; it counts down to zero and stays there.
    /// </summary>
    private float m_YellowDelayTime = 0.3f;
    private float m_YellowHP;
    /// <summary>
    /// Blend weight from 1 (trail shows m_YellowHP) to 0 (trail matches current HP); with
    /// m_YellowGageSpeed at 2 it drops to zero in half a second.
    /// </summary>
    private float m_YellowTime;
    private float m_YellowGageSpeed = 2f;

    private void Awake()
    {
        this.HideMain();
    }

    private void Start()
    {
        m_LabelLv.text = "Lv";

        // Line colours, picked by line number modulo the count, running from red through orange to
        // yellow.
        m_GageColorList.Add(new Color(255f / 255.0f, 0.0f, 0.0f, 1f));
        m_GageColorList.Add(new Color(255f / 255.0f, 96f / 255.0f, 0f / 255.0f, 1f));
        m_GageColorList.Add(new Color(255f / 255.0f, 150f / 255.0f, 0f / 255.0f, 1f));
        m_GageColorList.Add(new Color(255f / 255.0f, 204f / 255.0f, 0f / 255.0f, 1f));
        m_GageColorList.Add(new Color(255f / 255.0f, 234f / 255.0f, 0f / 255.0f, 1f));
    }

    private void Update()
    {
        if (m_ActiveObj != null)
        {
            this.UpdateSlider();
        }
    }

    public void UpdateActiveObj(CGameObject obj)
    {
        // Dead targets and targets without a max HP clear the bar instead of being shown.
        if (obj.mHp <= 0 || obj.mMaxHP <= 0)
        {
            this.HideMain();
            return;
        }
        // Assigning the same target again, matched by identifier, keeps its scaling and trail
        // state as they are.
        if (m_ActiveObj != null && obj.mstrIdent.Equals(m_ActiveObj.mstrIdent))
        {
            return;
        }
        m_ActiveObj = obj;
        if (m_ActiveObj == null)
        {
            LogSystem.LogError("Not Found Active Boss - Name:" + m_CurActiveName);
        }
        else
        {
            string strName = string.Empty;
            // The display name falls back to the Config property when the wide-string Name is
            // empty.
            m_ActiveObj.mDataObject.QueryPropWideStr("Name", ref strName);
            if (string.IsNullOrEmpty(strName))
            {
                m_ActiveObj.mDataObject.QueryPropString("Config", ref strName);
            }
            // Default icon; the NPC type checks below may replace it.
            IconDefine icon = IconDefine.Monster_Boss;
            if (obj is CNpcObject)
            {
                switch (((CNpcObject)obj).mNpcInfo.NpcType)
                {
                    case (int)BaseDefine.EnumNpcType.NpcType_Boss:
                        icon = IconDefine.Monster_Boss;
                        break;
                    case (int)BaseDefine.EnumNpcType.NpcType_WorldBoss:
                        icon = IconDefine.Monster_WorldBoss;
                        break;
                    case (int)BaseDefine.EnumNpcType.NpcType_Elite:
                        icon = IconDefine.Monster_Elite;
                        break;
                    case (int)BaseDefine.EnumNpcType.NpcType_HoldAreaBuilding:
                        // Hold-area buildings map the NPC template ID to a building ID and take
                        // the flag colour from the role's camp for that building.
                        int buildingId = TemplateManager.GetTemplateData<BattleBuildingData>().GetBuildingId(((CNpcObject)obj).mNpcInfo.ID);
                        switch (ObjectManager.mRole.campBattleFlagInfo[buildingId].CampType)
                        {
                            case MessageDefine.EnumCamp.Attack:
                                icon = IconDefine.Flag_Red;
                                break;
                            case MessageDefine.EnumCamp.Defend:
                                icon = IconDefine.Flag_Blue;
                                break;
                            case MessageDefine.EnumCamp.None:
                                icon = IconDefine.Flag_White;
                                break;
                            default:
                                break;
                        }
                        break;
                    case (int)BaseDefine.EnumNpcType.NpcType_BattleJob:
                        switch (obj.job)
                        {
                            case 1:
                                icon = (obj.sex == 1) ? IconDefine.Hero_1 : IconDefine.Hero_1_n;
                                break;
                            case 2:
                                icon = (obj.sex == 1) ? IconDefine.Hero_2 : IconDefine.Hero_2_n;
                                break;
                            case 3:
                                icon = (obj.sex == 1) ? IconDefine.Hero_3 : IconDefine.Hero_3_n;
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
                // Battle NPCs get a hero icon chosen by job and sex, which overrides the
                // type-based choice above.
                if (CNpcObject.bBattleNpc(obj))
                {
                    switch (obj.job)
                    {
                        case 1:
                            icon = (obj.sex == 1) ? IconDefine.Hero_1 : IconDefine.Hero_1_n;
                            break;
                        case 2:
                            icon = (obj.sex == 1) ? IconDefine.Hero_2 : IconDefine.Hero_2_n;
                            break;
                        case 3:
                            icon = (obj.sex == 1) ? IconDefine.Hero_3 : IconDefine.Hero_3_n;
                            break;
                        default:
                            break;
                    }

                }
            }
            else if (obj is CPlayerObject || CNpcObject.bBattleNpc(obj))
            {
                switch (obj.job)
                {
                    case 1:
                        icon = (obj.sex == 1) ? IconDefine.Hero_1 : IconDefine.Hero_1_n;
                        break;
                    case 2:
                        icon = (obj.sex == 1) ? IconDefine.Hero_2 : IconDefine.Hero_2_n;
                        break;
                    case 3:
                        icon = (obj.sex == 1) ? IconDefine.Hero_3 : IconDefine.Hero_3_n;
                        break;
                    default:
                        break;
                }
            }


            // Only the icon object matching the chosen kind stays active.
            foreach (KeyValuePair<IconDefine, GameObject> kv in icons)
                kv.Value.SetActive(kv.Key == icon);

            this.m_LabelName.text = TextManager.GetNameString(strName);
            UIHelp.ShowLevel(this.m_LabelCurLv, this.m_ActiveObj, false);
            m_YellowTime = 0;

            float maxHP = m_ActiveObj.mMaxHP;
            float hpPerLine = 0;
            // Fortified points and unclassified targets use one line and show HP as text; elites
            // are split into three lines and bosses into five, and both show a line count instead.
            showPercentHP = false;
            if (CNpcObject.bFroTower(obj))
            {
                hpPerLine = maxHP;    //防守据点
                showPercentHP = true;
            }
            else if (CNpcObject.bCheckElite(obj))
            {
                hpPerLine = maxHP / 3;      //精英怪
                showPercentHP = false;
            }
            else if (CNpcObject.bCheckBoss(obj))
            {
                hpPerLine = maxHP / 5;
                showPercentHP = false;
            }
            else
            {
                hpPerLine = maxHP;      //其他
                showPercentHP = true;
            }
            // The cast truncates, so a boss with max HP 1003 gets 200 HP per line.
            m_HPPERLINE = (int)hpPerLine;
            m_HPPerLine = m_HPPERLINE;
            if (maxHP < m_HPPERLINE)
            {
                m_RateForLowHp = m_HPPERLINE / maxHP;
            }
            else
            {
                m_RateForLowHp = 1;
                int lineNum = 0;
                float rate = 0;
                // Continuing 1003 with 200 per line: five full lines plus a remainder make six
                // lines, so the rate is 200 * 6 / 1003, about 1.196, and the scaled max becomes
                // exactly 1200.
                GetLineNumAndRate(maxHP, out lineNum, out rate);
                if (rate > 0)
                {
                    lineNum++;
                }
                m_RateForLowHp =m_HPPERLINE * lineNum/maxHP;
            }

            // Previous HP and the trail start at the current value, so switching targets plays no
            // drop animation.
            m_PrevHP = m_ActiveObj.mHp * m_RateForLowHp;
            m_YellowHP = m_ActiveObj.mHp * m_RateForLowHp;

            if (m_ActiveObj != null)
            {
                this.UpdateSlider();
            }
        }
    }


    bool showPercentHP;

    private void UpdateSlider()
    {
        if (m_ActiveObj == null)
        {
            return;
        }
        // All bar calculations work on scaled HP.
        float curHP = m_ActiveObj.mHp * m_RateForLowHp;
        float maxHP = m_ActiveObj.mMaxHP * m_RateForLowHp;
        if (curHP <= 0)
        {
            this.HideMain();
            return;
        }
        this.m_MainObj.SetActive(true);
        if (firstShow)
        {
            // On the first appearance, the main panel's top-right buttons are collapsed if they
            // are open.
            PlayerMainPanel panel = UIManager.GetPanelScript<PlayerMainPanel>();
            if (panel != null)
                if (panel.isRightUpBtnsOpen)
                    panel.OnHideTopBtnClick();
            firstShow = false;
        }
        int hpLineNum = 0;
        float hpRate = 0;

        // For scaled HP 450 at 100 per line this gives 4 full lines and 0.5, so the slider is half
        // full and the counter below reads 5.
        GetLineNumAndRate(curHP, out hpLineNum, out hpRate);
        this.m_SliderHP.value = hpRate;

		if( this.m_SliderGaint != null){
			this.m_SliderGaint.value = (float)m_ActiveObj.gaintVal / (float)m_ActiveObj.maxGaintVal;
		}
        int lineNum = hpLineNum;
        // A partial top line counts as a line; an exact multiple leaves the rate at 0 and adds no
        // extra line.
        if (hpRate > 0)
        {
            lineNum++;
        }
        if (lineNum > 0)
        {
            if (!m_GageCountObj.activeSelf)
            {
                m_GageCountObj.SetActive(true);
            }
            if (!showPercentHP)
            {
                m_LabelCount.transform.parent.gameObject.SetActive(true);
                playerHPText.gameObject.SetActive(false);
                m_LabelCount.text = lineNum.ToString();
            }
            else
            {
                m_LabelCount.transform.parent.gameObject.SetActive(false);
                playerHPText.gameObject.SetActive(true);
                if (CNpcObject.bFroTower(m_ActiveObj))
                {
                    // Fortified points show the raw HP number.
                    playerHPText.text = m_ActiveObj.mHp.ToString();
                }
                else
                {
                    // The fraction is formatted to two decimals, parsed and multiplied by 100, so
                    // 0.456 shows as 46%.
                    string curPercent = ((float)m_ActiveObj.mHp / (float)m_ActiveObj.mMaxHP).ToString("0.00");
                    playerHPText.text = UtilTools.StringBuilder(UtilTools.FloatParse(curPercent, 0) * 100, "%");
                }
            }
        }
        else if (m_GageCountObj.activeSelf)
        {
            m_GageCountObj.SetActive(false);
        }

        // The front image takes the colour of the current line and the back image that of the line
        // beneath; at 4 full lines these are indices 4 and 3.
        int colorIndex = hpLineNum % m_GageColorList.Count;
        m_SpriteFrontHP.color = m_GageColorList[colorIndex];
        // With no full line below the current one, the back image is hidden.
        if (hpLineNum < 1)
        {
            if (m_BackHPObj != null && m_BackHPObj.activeSelf)
            {
                m_BackHPObj.SetActive(false);
            }
        }
        else
        {
            if (m_BackHPObj != null && !m_BackHPObj.activeSelf)
            {
                m_BackHPObj.SetActive(true);
            }
            colorIndex = (hpLineNum - 1) % m_GageColorList.Count;
            m_SpriteBackHP.color = m_GageColorList[colorIndex];
        }
        UpdateYellowGageHP(hpRate, curHP, maxHP);
    }

    private void UpdateYellowGageHP(float rate, float hp, float maxHp)
    {
        // Trail states: idle until HP falls, then wait out m_YellowDelayTime, then shrink
        // m_YellowTime to zero. Further drops while a trail is running do not move m_YellowHP.
        if (m_YellowTime <= 0f)
        {
            if (m_PrevHP > hp)
            {
                m_YellowTime = 1f;
                m_YellowHP = m_PrevHP;
            }
        }
        else if (m_YellowDelayTime > 0f)
        {
            m_YellowDelayTime -= Time.deltaTime;
            if (m_YellowDelayTime < 0f)
            {
                m_YellowDelayTime = 0f;
            }
        }
        else
        {
            m_YellowTime -= Time.deltaTime * m_YellowGageSpeed;
            if (m_YellowTime < 0f)
            {
                m_YellowTime = 0f;
            }
        }
        int hpLineNum = 0;
        float hpRate = 0;
        GetLineNumAndRate(hp, out hpLineNum, out hpRate);
        int yellowLineNum = 0;
        float yellowRate = 0;


        GetLineNumAndRate(m_YellowHP, out yellowLineNum, out yellowRate);

        // If the trail started on a higher line than current HP, the trail covers the whole
        // current line.
        if (hpLineNum != 0 && hpLineNum != yellowLineNum)
        {
            yellowRate = 1;
        }
        // The fill blends the current and trail rates; with rates 0.5 and 0.8 and m_YellowTime at
        // 0.5, the fill is 0.65.
        m_SpriteYellowHP.fillAmount = rate * (1 - m_YellowTime) + yellowRate * m_YellowTime;
        // Stored every frame, so the next frame's drop test compares against this frame.
        m_PrevHP = m_ActiveObj.mHp * m_RateForLowHp;
    }

    /// <summary>
    /// Splits HP into whole lines plus the fraction of the next one: 250 at 100 per line gives 2
    /// and 0.5, and 200 gives 2 and 0. Negative HP counts as zero.
    /// </summary>
    private void GetLineNumAndRate(float hp, out int lineNum, out float rate)
    {
        if (hp < 0)
        {
            hp = 0;
        }
        float mode = hp % m_HPPerLine;
        rate = mode / m_HPPerLine;
        lineNum = (int)(hp / m_HPPerLine);
        // A remainder that comes out as a full line would otherwise count one line too many.
        if (rate == 1)
        {
            lineNum -= 1;
        }
    }

    public void HideMain()
    {
        // Resetting firstShow lets the next appearance collapse the top buttons again.
        m_MainObj.SetActive(false);
        m_ActiveObj = null;
        firstShow = true;
    }

    private void OnDestroy()
    {
        // Drops references and empties the colour list when the component is destroyed.
        m_MainObj = null;
        m_LabelName = null;
        m_LabelLv = null;
        m_LabelCurLv = null;
        m_SliderHP = null;
        m_SpriteFrontHP = null;
        m_SpriteBackHP = null;
        m_SpriteYellowHP = null;
        m_GageCountObj = null;
        m_LabelCount = null;
        m_ActiveObj = null;
        m_ActiveObj = null;
        m_GageColorList.Clear();
        m_GageColorList = null;
    }
    [SerializeField]
    public Dictionary<IconDefine, GameObject> icons;
    public enum IconDefine
    {
        Monster_WorldBoss,
        Monster_Boss,
        Monster_Elite,
        Flag_White,
        Flag_Red,
        Flag_Blue,
        Hero_1,
        Hero_2,
        Hero_3,
        Hero_1_n,
        Hero_2_n,
        Hero_3_n,

    }
}
