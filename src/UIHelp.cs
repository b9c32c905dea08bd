/*
 * Text extensions and formatters that turn raw power and level values into display strings. Each
 * shown number is multiplied by a factor that is read from GameConfigManager on every access.
 * Level displays can add fractional progress from experience. The limit variants color the value
 * red or green against the local role from ObjectManager.mRole. A value can then be wrapped in a
 * localized template through TextManager.GetUIString and FormatEx. ExpSlider tracks progress
 * across a table of level thresholds for an experience bar.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Galletro.Client.Core;

public static class UIHelp
{
    /// <summary>
    /// Read from config on every access and never cached; all the level and power displays below
    /// multiply by these factors.
    /// </summary>
    public static int UIShowLevelTimes { get { return GameConfigManager.GetIntVal("UIShowLevelTimes"); } }
    public static int UIShowPowerTimes { get { return GameConfigManager.GetIntVal("UIShowPowerTimes"); } }
    /// <summary>
    /// Queries BattleAbility starting from 0 and shows it scaled, with no template.
    /// </summary>
    public static void ShowPower(this Text text, IGameSceneObject iObj)
    {
        int power = 0;
        iObj.QueryPropInt("BattleAbility", ref power);
        text.text = (power * UIShowPowerTimes).ToIntValue(true);
    }

    public static void ShowSelfPower(this Text text, string content = "")
    {
        text.ShowPower(ObjectManager.mRole.power, content);
    }
    /// <summary>
    /// Shows red when the player's own power, or the team total when bTeamPower is set, is below
    /// the required power. The comparison uses unscaled values, while the number shown is scaled.
    /// </summary>
    public static void ShowLimitPower(this Text text, int power, string content = "", bool bTeamPower = false)
    {        
        string value = (power * UIShowPowerTimes).ToIntValue(true);
        int cur = bTeamPower ? ObjectManager.mRole.teamMemberRecordData.GetTeamTotalPower() : ObjectManager.mRole.power;
        value = cur < power ? value.RedString() : value.GreenString();
        if (!string.IsNullOrEmpty(content))
        {
            value = TextManager.GetUIString(content).FormatEx(value);
        }
        text.text = value;
    }
    public static void ShowPower(this Text text, int power, string content = "")
    {
        string value = (power * UIShowPowerTimes).ToIntValue(true);

        if (!string.IsNullOrEmpty(content))
        {
            value = TextManager.GetUIString(content).FormatEx(value);
        }
        text.text = value;
    }

    /// <summary>
    /// When the localized string holds a ':PlayerLevel}' marker and the first argument parses as an
    /// int, the marker is cut to '}' and only that int is formatted, scaled. For example,
    /// '{0:PlayerLevel}' with 12 and a factor of 10 becomes '{0}' showing 120. Otherwise the string
    /// is formatted with all of vars.
    /// </summary>
    public static string GetSystemText(string key, object[] vars)
    {
        var str = TextManager.GetString(key);
        int level = 0;
        if (vars.Length > 0 && str.Contains(":PlayerLevel}") && int.TryParse(vars[0].ToString(), out level))
        {
            return str.Replace(":PlayerLevel}", "}").FormatEx(level * UIShowLevelTimes);
        }
        return TextManager.GetString(key, vars);
    }

    public static void ShowLevel(this Text text, bool suffix = false, string content = "")
    {
        text.ShowLevel(ObjectManager.mRole, suffix, content);
    }

    /// <summary>
    /// Progress is passed in ten-thousandths of a level, computed as exp * 10000 / maxexp in
    /// integer math, so 30 of 120 becomes 2500; a maxexp of 0 makes this division throw. The max
    /// parameter is unused here.
    /// </summary>
    public static void ShowLevel(this Text text, IGameObject iObj, bool suffix = false, string content = "", int max = 0)
    {
        int level = 1;
        long exp = 1;
        long maxexp = 1;
        iObj.QueryPropInt("Level", ref level);
        iObj.QueryPropInt64("PlayerExp", ref exp);
        iObj.QueryPropInt64("PlayerUpgradeExp", ref maxexp);
        text.text = GetTextValue(GetLevelValue(level, exp * 10000 / maxexp), suffix, content);
    }

    /// <summary>
    /// A null object shows level 1 without querying any progress.
    /// </summary>
    public static void ShowLevel(this Text text, CGameObject cObj, bool suffix = false, string content = "")
    {
        long exp = 1;
        long maxexp = 1;
        if (cObj != null)
        {
            cObj.mDataObject.QueryPropInt64("PlayerExp", ref exp);
            cObj.mDataObject.QueryPropInt64("PlayerUpgradeExp", ref maxexp);
        }
        int showLevel = cObj != null ? GetLevelValue(cObj.mLevel, exp * 10000 / maxexp) : 1;
        text.text = GetTextValue(showLevel, suffix, content);
    }

    public static int GetLevel()
    {
        long exp = 1;
        long maxexp = 1;
        ObjectManager.mRole.mDataObject.QueryPropInt64("PlayerExp", ref exp);
        ObjectManager.mRole.mDataObject.QueryPropInt64("PlayerUpgradeExp", ref maxexp);
        return GetLevelValue(ObjectManager.mRole.mLevel, exp * 10000 / maxexp);
    }

    /// <summary>
    /// Levels of 1 or below show the literal 1, unscaled. When max is above 0, the text is
    /// 'value/max' with max scaled too, and suffix is ignored.
    /// </summary>
    public static void ShowOtherLevel(this Text text, int level, bool suffix = false, string content = "", int max = 0)
    {
        string value = level > 1 ? (level * UIShowLevelTimes).ToString() : "1";
        if (max > 0)
        {
            value = "{0}/{1}".FormatEx(value, max * UIShowLevelTimes);
        }
        else if (suffix)
        {
            value = TextManager.GetUIString("ItemTipPanel_Level").FormatEx(value);
        }
        if (!string.IsNullOrEmpty(content))
        {
            text.text = TextManager.GetUIString(content).FormatEx(value);
        }
        else
        {
            text.text = value;
        }
    }

    public static void ShowLimitLevel(this Text text, int level, bool suffix = false, string content = "", bool needLevelTimes = true)
    {
        text.text = GetLimitLevelText(level, suffix, content, needLevelTimes);
    }

    public static string GetLimitLevelText(int level, bool suffix = false, string content = "", bool needLevelTimes = true)
    {
        // Level 1 or below stays unscaled even when needLevelTimes is set. The red or green check
        // compares the role's stored level with the unscaled requirement.
        string value = needLevelTimes && level > 1 ? (level * UIShowLevelTimes).ToString() : level.ToString();
        if (suffix)
        {
            value = TextManager.GetUIString("ItemTipPanel_Level").FormatEx(value);
        }
        if (ObjectManager.mRole.mLevel < level)
        {
            value = value.RedString();
        }
        else
        {
            value = value.GreenString();
        }
        if (!string.IsNullOrEmpty(content))
        {
            value = TextManager.GetUIString(content).FormatEx(value);
        }
        return value;
    }

    /// <summary>
    /// value is progress through the level in ten-thousandths. Level 1 doubles it and subtracts
    /// 10000, so the first half of level 1 gives a negative offset, and the result is floored at 1.
    /// With a factor of 10: level 3 at 5000 gives 30 + 5 = 35; level 1 at 2500 becomes -5000,
    /// giving 10 - 5 = 5; level 1 at 0 gives 0, which is raised to 1.
    /// </summary>
    public static int GetLevelValue(int level, float value = 0)
    {
        if (level == 1)
        {
            value = value * 2 - 10000;
        }
        return Mathf.Max(1, level * UIHelp.UIShowLevelTimes + (int)(value * UIHelp.UIShowLevelTimes / 10000));
    }

    private static string GetTextValue(int showLevel, bool suffix = false, string content = "")
    {
        string value = showLevel.ToIntValue(true);
        if (suffix)
        {
            value = TextManager.GetUIString("ItemTipPanel_Level").FormatEx(value);
        }
        if (!string.IsNullOrEmpty(content))
        {
            value = TextManager.GetUIString(content).FormatEx(value);
        }
        return value;
    }

    /// <summary>
    /// A positive Level takes priority. Otherwise Type 1 treats Value as a required level, and any
    /// other type treats it as a task id whose title is shown; the result is empty when no task
    /// template matches.
    /// </summary>
    public static string GetFuncUnLock(FuncActivityTpl info)
    {
        if (info.Level > 0)
        {
            return GetLimitLevelText(info.Level, true);
        }

        string name = string.Empty;
        if (info.Type == 1)
        {
            name = GetLimitLevelText(info.Value, true);
        }
        else
        {
            Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(info.Value);
            if (task != null)
            {
                name = TaskManager.GetString(task.Title);
            }
        }
        return name;
    }
}

/// <summary>
/// maxExpDict maps each level to the cumulative experience that ends it. Progress within a level
/// subtracts the entry of the level before it, so the keys are expected to run consecutively from 1
/// in enumeration order.
/// </summary>
public class ExpSlider
{
    public int curLevel;
    public long curExp;
    public int maxLevel;
    public Dictionary<int, long> maxExpDict = new Dictionary<int, long>();

    /// <summary>
    /// Keeps the given dictionary instance itself, not a copy. maxLevel becomes the last key
    /// enumerated, and curLevel the first level whose threshold is above exp; if exp reaches every
    /// threshold, curLevel stays 0. Example: {1:100, 2:250, 3:450} with exp 120 gives maxLevel 3
    /// and curLevel 2.
    /// </summary>
    public ExpSlider(long exp, Dictionary<int, long> dict)
    {
        curExp = exp;
        maxExpDict = dict;

        int index = 0;
        foreach(var pair in maxExpDict)
        {
            index ++;
            if(index == maxExpDict.Count)
            {
                maxLevel = pair.Key;
            }
            if(exp < pair.Value && curLevel == 0)
            {
                curLevel = pair.Key;
            }
        }
    }

    public bool TryGetShowValue(long exp, ref int level, ref long cur, ref long max, Action cb = null)
    {
        curExp = exp;
        // At or past the last threshold the bar is shown full, and the false result tells the
        // caller that progress has ended.
        if (exp >= maxExpDict[maxLevel])
        {
            level = maxLevel;
            max = maxExpDict[maxLevel];
            cur = max;
            return false;
        }
        // Advances at most one level per call and invokes cb for that level-up; a value exactly
        // equal to the threshold does not advance. A jump across several levels takes several
        // calls to catch up.
        if (exp > maxExpDict[curLevel] && curLevel < maxExpDict.Count)
        {
            if(cb != null)
            {
                cb();
            }
            curLevel ++;
        }
        level = curLevel;
        // Continuing the example, exp 260 moves curLevel from 2 to 3, so pre is 250, cur is 10 and
        // max is 200.
        long pre = curLevel > 1 ? maxExpDict[curLevel - 1] : 0;
        cur = exp - pre;
        max = maxExpDict[curLevel] - pre;
        return true;
    }
}
