/*
 * Reads game settings from the GameConfigData template by string key and converts each raw value
 * into the type a caller asks for. GetStrVal and GetConfigDataById both fall back to an empty
 * string when the template table or the key is absent, and the typed getters turn that, or
 * unparsable text, into zero or false. Several lookups scan a comma-separated list of pairs and
 * return the value paired with a matching key. The Init methods fill the static lists from
 * comma-separated entries, once per list while it is still null.
 */
using System.Collections.Generic;
using System.Globalization;


public class GameConfigManager
{
    public const string Config_NPC_XuKong_Hide_Time_Key = "NPC_XuKong_Hide_Time";
    /// <summary>
    /// These lists stay null until InitPostEffects or InitLeftTopFuncBtns runs, so reading them
    /// earlier gives null.
    /// </summary>
    public static List<string> postEffectsForLow = null;
    public static List<string> postEffectsForMiddle = null;
    public static List<string> postEffectsForHigh = null;
    public static List<string> postEffectsForAll = null;
    public static List<string> postEffectsForDefaultOn = null;
    public static List<string> postEffectsForSuperLow = null;
    public static List<int> needFuncBtnsForSecret = null;
    public static List<int> defaultOpenFuncBtns = null;
    /// <summary>
    /// Performs the same lookup as GetStrVal; the list parsers below read through this one.
    /// </summary>
    public static string GetConfigDataById(string id)
    {
        GameConfigData resource = TemplateManager.GetTemplateData<GameConfigData>();
        if (resource != null && resource.HasTemplate(id))
        {
            return resource.GetTemplate(id).Value;
        }

        return string.Empty;
    }

    public static int GetBossInvadeScene(int day)
    {
        // The value holds comma-separated "day|scene" pairs; with "3|1001,5|1002" and day 5 the
        // loop returns 1002, the first match wins, and 0 comes back when no day matches.
        string[] dateArr = GetStrVal("BossInvadeDataScene").Split(',');
        for (int i = 0; i < dateArr.Length; i++)
        {
            string[] data = dateArr[i].Split('|');
            int date = int.Parse(data[0]);
            string sceneId = data[1];
            if (date == day)
            {
                return int.Parse(sceneId);
            }
        }
        return 0;
    }
    //获取宠物话
    public static string GetSignGetPet(int month)
    {
        // Entries take the form "month:nameKey", and the matching entry's second part goes to
        // TextManager.GetNameString; null is returned when no month matches.
        string[] petData = GetStrVal("SignGetPet").Split(',');
        for (int i = 0;i < petData.Length;i++)
        {
            int v = int.Parse(petData[i].Split(':')[0]);
            if (v == month)
            {
                return TextManager.GetNameString(petData[i].Split(':')[1]);
            }
        }
        return null;
    }
    public static string GetStrVal(string id)
    {
        GameConfigData resource = TemplateManager.GetTemplateData<GameConfigData>();
        if (resource != null && resource.HasTemplate(id))
        {
            return resource.GetTemplate(id).Value;
        }

        return string.Empty;
    }

    public static bool GetBoolVal(string id)
    {
        string strVal = GetStrVal(id);
        if (string.IsNullOrEmpty(strVal)) return false;

        // Lowercasing lets "True" and "TRUE" count as true; any other text reads as false.
        return strVal.ToLower() == "true";
    }

    public static int GetIntVal(string id)
    {
        string strVal = GetStrVal(id);
        if (string.IsNullOrEmpty(strVal)) return 0;

        int tmpval = 0;
        // Non-numeric text yields 0, so a stored 0, a missing key and a bad value all look the
        // same to callers.
        if (!int.TryParse(strVal, out tmpval))
            return 0;

        return tmpval;
    }
    ///<summary>
    ///获取首冲奖励装备的解锁CG
    ///</summary>
    public static int GetEquipCG(int carrer)
    {
        // Entries take the form "career:cg"; with "1:10,2:15" and career 2 the result is 15, and 0
        // when no career matches.
        string[] desData = GetStrVal("FirstEquipCG").Split(',');
        for (int i = 0;i < desData.Length;i++)
        {
            int c = int.Parse(desData[i].Split(':')[0]);
            int q = int.Parse(desData[i].Split(':')[1]);
            if (c == carrer)
            {
                return q;
            }
        }
        return 0;
    }

    public static float GetFloatVal(string id)
    {
        string strVal = GetStrVal(id);
        if (string.IsNullOrEmpty(strVal)) return 0f;

        float tmpval = 0;
        // This parse uses the invariant culture, so a dot is always read as the decimal separator
        // whatever the device locale.
        if (!float.TryParse(strVal, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmpval))
            return 0f;

        return tmpval;
    }

    public static long GetLongVal(string id)
    {
        string strVal = GetStrVal(id);
        if (string.IsNullOrEmpty(strVal)) return 0L;

        long tmpval = 0;
        if (!long.TryParse(strVal, out tmpval))
            return 0L;

        return tmpval;
    }

    public static double GetDoubleVal(string id)
    {
        string strVal = GetStrVal(id);
        if (string.IsNullOrEmpty(strVal)) return 0d;

        double tmpval = 0;
        // AllowThousands together with the invariant culture means "1,234.5" reads as 1234.5, with
        // the comma taken as a group separator.
        if (!double.TryParse(strVal, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out tmpval))
            return 0d;

        return tmpval;
    }

    public static void InitPostEffects()
    {
        // Each list is built only while it is null, so repeated calls add nothing; a missing key
        // leaves an empty list rather than null, which marks that list as done.
        if (postEffectsForAll == null)
        {
            postEffectsForAll = new List<string>();
            ParseElementValueForString("PostEffect_All", ref postEffectsForAll);
        }

        if (postEffectsForDefaultOn == null)
        {
            postEffectsForDefaultOn = new List<string>();
            ParseElementValueForString("PostEffect_AtPrefab", ref postEffectsForDefaultOn);
        }

        if (postEffectsForSuperLow == null)
        {
            postEffectsForSuperLow = new List<string>();
            ParseElementValueForString("Quality_PostEffect_SuperLow", ref postEffectsForSuperLow);
        }

        if (postEffectsForLow == null)
        {
            postEffectsForLow = new List<string>();
            ParseElementValueForString("Quality_PostEffect_Low", ref postEffectsForLow);
        }

        if (postEffectsForMiddle == null)
        {
            postEffectsForMiddle = new List<string>();
            ParseElementValueForString("Quality_PostEffect_Middle", ref postEffectsForMiddle);
        }

        if (postEffectsForHigh == null)
        {
            postEffectsForHigh = new List<string>();
            ParseElementValueForString("Quality_PostEffect_High", ref postEffectsForHigh);
        }
    }

    /// <summary>
    /// Fills the two button-id lists the same way as InitPostEffects, each only while it is still
    /// null.
    /// </summary>
    public static void InitLeftTopFuncBtns()
    {
        if (needFuncBtnsForSecret == null)
        {
            needFuncBtnsForSecret = new List<int>();
            ParseElementValueForInt("SecretOpenFuncBtns", ref needFuncBtnsForSecret);
        }

        if (defaultOpenFuncBtns == null)
        {
            defaultOpenFuncBtns = new List<int>();
            ParseElementValueForInt("DefaultOpenFuncBtns", ref defaultOpenFuncBtns);
        }
    }

    public static void ParseElementValueForString(string key, ref List<string> elementList)
    {
        // Each comma-separated piece is appended exactly as written, without trimming, and
        // existing entries in the list are kept; an empty or missing value adds nothing.
        string val = GetConfigDataById(key);
        if (!string.IsNullOrEmpty(val))
        {
            string[] elements = val.Split(',');
            for (int i = 0; i < elements.Length; i++)
            {
                elementList.Add(elements[i]);
            }
        }
    }

    public static void ParseElementValueForInt(string key, ref List<int> elementList)
    {
        string val = GetConfigDataById(key);
        if (!string.IsNullOrEmpty(val))
        {
            string[] elements = val.Split(',');
            for (int i = 0; i < elements.Length; i++)
            {
                // int.Parse's default style accepts surrounding spaces, so "3, 7" adds 3 and 7.
                elementList.Add(int.Parse(elements[i]));
            }
        }
    }

}
