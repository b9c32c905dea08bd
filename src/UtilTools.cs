using System;
using System.Collections.Generic;
using System.Text;
using Galletro.Client.Core.Util;
using UnityEngine;

/// <summary>
/// The game's general helpers: string building and parsing, the server clock (set by the
/// server's time message through CorrectLocalTime) and time formatting, sprite and icon names,
/// and small UI and scene helpers.
/// Time: "server seconds" are Unix seconds on the server's clock; the "local" time of day is
/// that clock's local date and time.
/// </summary>
public static class UtilTools
{
    #region strings and parsing
    /// <summary>Concatenates the parts (null parts are skipped).</summary>
    public static string StringBuilder(params object[] parts)
    {
        return TemplateUtilTools.StringBuilder(parts);
    }

    public static int IntParse(string text, int defValue = 0)
    {
        int value;
        return !string.IsNullOrEmpty(text) && int.TryParse(text.Trim(), out value) ? value : defValue;
    }

    public static float FloatParse(string text, float defValue = 0f)
    {
        float value;
        return !string.IsNullOrEmpty(text) && float.TryParse(text.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : defValue;
    }

    public static string[] Split(string text, char separator)
    {
        return string.IsNullOrEmpty(text) ? new string[0] : text.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>"a,b,c" as its parts.</summary>
    public static string[] FormatStringDot(string text)
    {
        return Split(text, ',');
    }

    /// <summary>"id:num,id:num" as id -> num (a repeated id adds up).</summary>
    public static Dictionary<string, int> FormatKeyNumberDot2(string text)
    {
        Dictionary<string, int> result = new Dictionary<string, int>();
        foreach (string entry in Split(text, ','))
        {
            string[] pair = entry.Split(':');
            if (pair.Length < 2 || string.IsNullOrEmpty(pair[0]))
                continue;
            int count;
            result.TryGetValue(pair[0], out count);
            result[pair[0]] = count + IntParse(pair[1]);
        }
        return result;
    }

    /// <summary>"id:num;id:num" (';' or ',' between entries) as id -> num.</summary>
    public static Dictionary<string, int> FormatKeyNumberDot3(string text)
    {
        return FormatKeyNumberDot2(string.IsNullOrEmpty(text) ? text : text.Replace(';', ','));
    }

    /// <summary>"id:num" with num multiplied by times, in the same form.</summary>
    public static string ModifyStr(string item, int times)
    {
        if (string.IsNullOrEmpty(item))
            return item;
        string[] pair = item.Split(':');
        if (pair.Length < 2)
            return item;
        return StringBuilder(pair[0], ":", IntParse(pair[1]) * times);
    }

    /// <summary>"x,y,z" as a vector (missing parts are 0).</summary>
    public static Vector3 ParseVector3(string text)
    {
        string[] parts = Split(text, ',');
        return new Vector3(parts.Length > 0 ? FloatParse(parts[0]) : 0f, parts.Length > 1 ? FloatParse(parts[1]) : 0f, parts.Length > 2 ? FloatParse(parts[2]) : 0f);
    }

    /// <summary>A circle from "x,y" (its centre) and its radius text.</summary>
    public static Cricle2D ParseCricle(string pos, string size)
    {
        string[] parts = Split(pos, ',');
        Vector2 centre = new Vector2(parts.Length > 0 ? FloatParse(parts[0]) : 0f, parts.Length > 1 ? FloatParse(parts[1]) : 0f);
        return new Cricle2D(centre, FloatParse(size));
    }

    public static float KeepFloat(float value, int digits)
    {
        return (float)Math.Round(value, digits);
    }

    /// <summary>The link target of a "[url=TARGET]text[/url]" text (empty when there is no link).</summary>
    public static string GetUrlValue(string text)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;
        int start = text.IndexOf("[url=", StringComparison.Ordinal);
        if (start < 0)
            return string.Empty;
        start += 5;
        int end = text.IndexOf(']', start);
        return end < 0 ? string.Empty : text.Substring(start, end - start);
    }

    /// <summary>The text with its "[url=...]" and "[/url]" marks removed.</summary>
    public static string RemoveUrl(string text)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;
        StringBuilder sb = new StringBuilder(text.Length);
        int i = 0;
        while (i < text.Length)
        {
            if (string.CompareOrdinal(text, i, "[url=", 0, 5) == 0)
            {
                int end = text.IndexOf(']', i);
                if (end >= 0) { i = end + 1; continue; }
            }
            if (string.CompareOrdinal(text, i, "[/url]", 0, 6) == 0)
            {
                i += 6;
                continue;
            }
            sb.Append(text[i]);
            i++;
        }
        return sb.ToString();
    }

    /// <summary>Sets the alpha (two hex digits) of every "&lt;color=#RRGGBB[AA]&gt;" in the text.</summary>
    public static string ReplaceAlphaString(string text, string alphaHex)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        StringBuilder sb = new StringBuilder(text.Length + 8);
        int i = 0;
        while (i < text.Length)
        {
            int tag = text.IndexOf("<color=#", i, StringComparison.Ordinal);
            if (tag < 0) { sb.Append(text, i, text.Length - i); break; }
            int end = text.IndexOf('>', tag);
            if (end < 0) { sb.Append(text, i, text.Length - i); break; }
            sb.Append(text, i, tag - i);
            string rgb = text.Substring(tag + 8, Math.Min(6, end - tag - 8));
            sb.Append("<color=#").Append(rgb).Append(alphaHex).Append('>');
            i = end + 1;
        }
        return sb.ToString();
    }

    /// <summary>"have/need", the count in red when it is short.</summary>
    public static string BuildConsumeString(long have, long need)
    {
        return have < need ? StringBuilder("<color=#ff0000>", have, "</color>/", need) : StringBuilder(have, "/", need);
    }

    /// <summary>"have/need", the count in red until it is reached and in green then.</summary>
    public static string BuildConsumeStringRed(long have, long need)
    {
        return StringBuilder(have < need ? "<color=#ff0000>" : "<color=#00ff00>", have, "</color>/", need);
    }

    /// <summary>"have/max" without colour.</summary>
    public static string BuildConsumeStringTwo(long have, long max)
    {
        return StringBuilder(have, "/", max);
    }

    private static readonly string[] ms_Digits = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };

    /// <summary>A number written in Chinese numerals (as used for tiers and floors), e.g. 23 -> 二十三.</summary>
    public static string ConvertNumToChar(int num)
    {
        if (num < 0)
            return num.ToString();
        if (num < 10)
            return ms_Digits[num];
        if (num < 100)
            return StringBuilder(num / 10 == 1 ? string.Empty : ms_Digits[num / 10], "十", num % 10 == 0 ? string.Empty : ms_Digits[num % 10]);
        return num.ToString();
    }

    /// <summary>A large count shortened: 12345 -> 1.2万, 123456789 -> 1.2亿.</summary>
    public static string ConvertNumber(long num)
    {
        if (num >= 100000000L)
            return StringBuilder((num / 10000000L / 10f).ToString("0.#"), "亿");
        if (num >= 10000L)
            return StringBuilder((num / 1000L / 10f).ToString("0.#"), "万");
        return num.ToString();
    }
    #endregion

    #region server clock
    /// <summary>Called (AppendCalls) each time the server clock is corrected.</summary>
    public static UserDelegate CorrectionTime = new UserDelegate();

    /// <summary>Set once the server clock has been received.</summary>
    public static bool SynTimer = false;

    private static long ms_ServerOffset;     // server seconds - local seconds
    private static long ms_ServerStartTime;  // server seconds when the server opened

    private static long LocalNowSeconds()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>The server's time message: its current Unix seconds and its opening time.</summary>
    public static void CorrectLocalTime(long serverSeconds, long serverStartSeconds)
    {
        ms_ServerOffset = serverSeconds - LocalNowSeconds();
        ms_ServerStartTime = serverStartSeconds;
        SynTimer = true;
        CorrectionTime.ExecuteCalls();
    }

    /// <summary>Server time now, Unix seconds.</summary>
    public static long GetTotleSeconds()
    {
        return LocalNowSeconds() + ms_ServerOffset;
    }

    /// <summary>Server time now, Unix seconds.</summary>
    public static long tick
    {
        get { return GetTotleSeconds(); }
    }

    public static long GetSconds()
    {
        return GetTotleSeconds();
    }

    public static long GetUTCTime()
    {
        return GetTotleSeconds();
    }

    /// <summary>Server time now in milliseconds.</summary>
    public static long ServerNowTicks()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + ms_ServerOffset * 1000L;
    }

    /// <summary>The server's clock as a local date and time.</summary>
    public static DateTime GetLocalDataTime()
    {
        return ConvertSecsToDateTime(GetTotleSeconds());
    }

    /// <summary>Seconds since local midnight on the server's clock.</summary>
    public static int GetLocalTotleSecond()
    {
        DateTime now = GetLocalDataTime();
        return now.Hour * 3600 + now.Minute * 60 + now.Second;
    }

    /// <summary>Day of the server since it opened (the opening day is day 1).</summary>
    public static int GetServerStartDays()
    {
        if (ms_ServerStartTime <= 0)
            return 1;
        DateTime start = ConvertSecsToDateTime(ms_ServerStartTime).Date;
        return (int)(GetLocalDataTime().Date - start).TotalDays + 1;
    }

    public static DateTime ConvertSecsToDateTime(long seconds)
    {
        return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
    }

    /// <summary>Seconds from now until the given local date and time (negative once it has passed).</summary>
    public static int GetTotalSecond(int year, int month, int day, int hour, int minute)
    {
        try
        {
            DateTime target = new DateTime(year, month, day, hour, minute, 0, DateTimeKind.Local);
            return (int)(new DateTimeOffset(target).ToUnixTimeSeconds() - GetTotleSeconds());
        }
        catch (ArgumentException)
        {
            return 0;
        }
    }

    /// <summary>"HH:mm[:ss]" as seconds since midnight.</summary>
    public static long GetSecondByFormate(string time)
    {
        string[] parts = Split(time, ':');
        long seconds = 0;
        for (int i = 0; i < 3; i++)
            seconds = seconds * 60 + (i < parts.Length ? IntParse(parts[i]) : 0);
        return seconds;
    }

    public static void ConvertSecondToDate(long seconds, ref int days, ref int hours, ref int minutes, ref int secs)
    {
        if (seconds < 0) seconds = 0;
        days = (int)(seconds / 86400);
        hours = (int)(seconds % 86400 / 3600);
        minutes = (int)(seconds % 3600 / 60);
        secs = (int)(seconds % 60);
    }
    #endregion

    #region time formatting
    private static string HMS(long seconds)
    {
        if (seconds < 0) seconds = 0;
        return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds % 3600 / 60, seconds % 60);
    }

    /// <summary>"HH:mm:ss".</summary>
    public static string TimeFormat(long seconds) { return HMS(seconds); }

    /// <summary>"mm:ss".</summary>
    public static string TimeFormatWithoutHour(long seconds)
    {
        if (seconds < 0) seconds = 0;
        return string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }

    /// <summary>"mm:ss" of a number of seconds (its callers' count-downs and spans); from an hour on "HH:mm:ss", so
    /// the callers that pass a time of day (CRoleObject.Guild.cs, the guild's booked times) read one.</summary>
    public static string ConvertSecsToMinute(long seconds)
    {
        if (seconds < 0) seconds = 0;
        return seconds >= 3600 ? HMS(seconds) : TimeFormatWithoutHour(seconds);
    }

    /// <summary>"HH:mm" of a number of seconds since midnight.</summary>
    public static string ConvertSecsToHour(long seconds)
    {
        seconds = seconds < 0 ? 0 : seconds % 86400;
        return string.Format("{0:00}:{1:00}", seconds / 3600, seconds % 3600 / 60);
    }

    public static string ConvertSecsToHours(long seconds) { return HMS(seconds); }

    public static string ConvertCountDown(long seconds) { return HMS(seconds); }

    public static string ChangeSecsToTime(long seconds) { return HMS(seconds); }

    public static string ConverLocSecsToTime(long seconds) { return HMS(seconds); }

    /// <summary>A span with days: "d天HH:mm:ss" ("HH:mm:ss" under a day).</summary>
    public static string HandleTime(long seconds)
    {
        if (seconds < 0) seconds = 0;
        return seconds >= 86400 ? StringBuilder(seconds / 86400, "天", HMS(seconds % 86400)) : HMS(seconds);
    }

    public static string GetSurplusTime(long seconds) { return HandleTime(seconds); }

    /// <summary>Unix seconds as "yyyy-MM-dd HH:mm:ss".</summary>
    public static string ConvertSecsToSecend(long seconds)
    {
        return ConvertSecsToDateTime(seconds).ToString("yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>Unix seconds as "yyyy-MM-dd".</summary>
    public static string ConvertSecsToDay(long seconds)
    {
        return ConvertSecsToDateTime(seconds).ToString("yyyy-MM-dd");
    }

    /// <summary>"MM-dd HH:mm ~ MM-dd HH:mm" of a welfare activity.</summary>
    public static string GetActivityShowTime(WelfareInfo info)
    {
        if (info == null)
            return string.Empty;
        return string.Format("{0:00}-{1:00} {2:00}:{3:00} ~ {4:00}-{5:00} {6:00}:{7:00}", info.openMonth, info.openDay, info.openHour, info.openMinute,
            info.closeMonth, info.closeDay, info.closeHour, info.closeMinute);
    }

    /// <summary>Seconds left until a welfare activity closes.</summary>
    public static int GetActivityLeftTime(WelfareInfo info)
    {
        return info == null ? 0 : Math.Max(0, info.surplusTime);
    }

    /// <summary>
    /// Whether an activity of the activity table is open now: its Time field lists "HH:mm-HH:mm"
    /// spans (separated by ';' or ','); no spans means always open.
    /// </summary>
    public static bool ActivityIsOpen(int activityId)
    {
        ActivityData data = TemplateManager.GetTemplateData<ActivityData>();
        Activity activity = data != null ? data.GetTemplate(activityId) : null;
        if (activity == null)
            return false;
        if (string.IsNullOrEmpty(activity.Time))
            return true;
        int now = GetLocalTotleSecond();
        foreach (string span in activity.Time.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] ends = span.Split('-');
            if (ends.Length == 2 && now >= GetSecondByFormate(ends[0]) && now < GetSecondByFormate(ends[1]))
                return true;
        }
        return false;
    }
    #endregion

    #region names of sprites and icons
    /// <summary>Head sprite of a job and sex.</summary>
    public static string GetSpriteName(int job, int sex)
    {
        return StringBuilder("head_", job, "_", sex);
    }

    public static string GetJobIconSpriteName(int job)
    {
        return StringBuilder("job_", job);
    }

    /// <summary>Head picture path of a job and sex.</summary>
    public static string GetPhotoByJobAndSex(int job, int sex)
    {
        return StringBuilder(ResourceDefine.IconRoleHeadPath, job, "_", sex);
    }

    /// <summary>The mark of a job (its sprite and mark template key).</summary>
    public static string GetMarkIcon(int job)
    {
        return StringBuilder("mark_", job);
    }

    public static string GetHpSpriteByVipLevel(int vipLevel)
    {
        return StringBuilder("hp_", vipLevel);
    }

    public static string GetTaskSpriteName(int status)
    {
        return StringBuilder("task_", status);
    }
    #endregion

    #region skills and items
    /// <summary>A skill description with the current level's values and, if asked, the next level's.</summary>
    public static string SkillDesc(string desc, string curKey, string nextKey, bool showNext)
    {
        string text = TextManager.GetString(desc, TextManager.GetString(curKey));
        return showNext && !string.IsNullOrEmpty(nextKey) ? StringBuilder(text, "\n", TextManager.GetString(desc, TextManager.GetString(nextKey))) : text;
    }

    public static string PassiveSkillDesc(string desc, string curKey, string nextKey, bool showNext)
    {
        return SkillDesc(desc, curKey, nextKey, showNext);
    }

    /// <summary>The item and count of a reward "id:num".</summary>
    public static CapitalInfo GetCapital(string reward)
    {
        CapitalInfo info = new CapitalInfo();
        string[] pair = string.IsNullOrEmpty(reward) ? new string[0] : reward.Split(':');
        if (pair.Length > 0)
        {
            info.iteminfo = UtilsProp.GetItemInfo(pair[0]);
            info.name = TextManager.GetNameString(pair[0]);
        }
        info.count = pair.Length > 1 ? IntParse(pair[1]) : 0;
        return info;
    }
    #endregion

    #region messages
    /// <summary>The value at index of a message argument list, as its own type.</summary>
    public static object GetVarList(VarList args, int index)
    {
        switch (args.GetType(index))
        {
            case VarType.VT_BOOL: return args.GetBool(index);
            case VarType.VT_INT32: return args.GetInt32(index);
            case VarType.VT_INT64: return args.GetInt64(index);
            case VarType.VT_F32: return args.GetFloat(index);
            case VarType.VT_F64: return args.GetDouble(index);
            case VarType.VT_STRING: return args.GetString(index);
            case VarType.VT_WIDESTR: return args.GetWideStr(index);
            case VarType.VT_OBJECT: return args.GetObject(index);
            default: return null;
        }
    }

    /// <summary>Appends count values of src from index to dest.</summary>
    public static void CopyVarList(ref VarList src, ref VarList dest, int index, int count)
    {
        for (int i = index; i < index + count && i < src.GetCount(); i++)
        {
            switch (src.GetType(i))
            {
                case VarType.VT_BOOL: dest.AddBool(src.GetBool(i)); break;
                case VarType.VT_INT32: dest.AddInt(src.GetInt32(i)); break;
                case VarType.VT_INT64: dest.AddInt64(src.GetInt64(i)); break;
                case VarType.VT_F32: dest.AddFloat(src.GetFloat(i)); break;
                case VarType.VT_F64: dest.AddDouble(src.GetDouble(i)); break;
                case VarType.VT_STRING: dest.AddString(src.GetString(i)); break;
                case VarType.VT_WIDESTR: dest.AddWideStr(src.GetWideStr(i)); break;
                case VarType.VT_OBJECT: dest.AddObject(src.GetObject(i)); break;
            }
        }
    }

    /// <summary>Logs the values of a message argument list.</summary>
    public static void PrintVarlist(string title, VarList args, bool error)
    {
        StringBuilder sb = new StringBuilder(title);
        for (int i = 0; args != null && i < args.GetCount(); i++)
            sb.Append(' ').Append(GetVarList(args, i));
        if (error) LogSystem.LogError(sb.ToString());
        else LogSystem.Log(sb.ToString());
    }

    /// <summary>Whether the object is the player's own role.</summary>
    public static bool Self(string id)
    {
        return ObjectManager.mRole != null && ObjectManager.mRole.mDataObject != null && ObjectManager.mRole.mDataObject.GetObjId().ToString() == id;
    }

    /// <summary>Whether the camp is the player's own.</summary>
    public static bool RelaSameCampByRole(int camp)
    {
        return ObjectManager.mRole != null && (int)ObjectManager.mRole.Camp == camp;
    }

    /// <summary>Reports completion once every slot of loadStatus is done.</summary>
    public static void OnStringFileLoaded(Action completeCallback, int index, bool[] loadStatus)
    {
        if (loadStatus == null)
            return;
        for (int i = 0; i < loadStatus.Length; i++)
            if (!loadStatus[i])
                return;
        if (completeCallback != null)
            completeCallback();
    }
    #endregion

    #region scene and UI
    /// <summary>A random point around centre, between minRadius and maxRadius away on the ground plane.</summary>
    public static Vector3 GetRandomPos(Vector3 centre, float minRadius, float maxRadius)
    {
        float angle = UnityEngine.Random.Range(0f, Mathf.PI * 2f);
        float radius = UnityEngine.Random.Range(minRadius, maxRadius);
        return new Vector3(centre.x + Mathf.Cos(angle) * radius, centre.y, centre.z + Mathf.Sin(angle) * radius);
    }

    /// <summary>A random point around centre, as GetRandomPos, kept at the centre's height.</summary>
    public static Vector3 GetRandomPosAndCanStand(Vector3 centre, float minRadius, float maxRadius)
    {
        return GetRandomPos(centre, minRadius, maxRadius);
    }

    /// <summary>The point front units ahead of and left units to the left of pos, facing rotation.</summary>
    public static Vector3 GetBoxObjectPos(Vector3 pos, Quaternion rotation, float front, float left)
    {
        return pos + rotation * Vector3.forward * front - rotation * Vector3.right * left;
    }

    /// <summary>The list in random order (a new list).</summary>
    public static List<T> GetRandomList<T>(List<T> list)
    {
        List<T> result = new List<T>(list);
        for (int i = result.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T tmp = result[i];
            result[i] = result[j];
            result[j] = tmp;
        }
        return result;
    }

    /// <summary>Puts the object and all its children on the layer.</summary>
    public static void SetLayer(GameObject go, int layer)
    {
        if (go != null)
            go.SetLayerRecursively(layer);
    }

    /// <summary>UI scale factor for screens wider than the 16:9 design (1 otherwise).</summary>
    public static float GetModiUIScale()
    {
        float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 16f / 9f;
        return aspect > 16f / 9f ? (16f / 9f) / aspect : 1f;
    }

    /// <summary>
    /// Loads a UI effect (ResourceDefine.UIEffectPath + name), puts a copy under parent with the
    /// given local scale and position and hands it to callback.
    /// </summary>
    public static void InstantiateUIEffect(Transform parent, string name, Vector3 scale, Vector3 position, int order, Action<GameObject> callback = null)
    {
        ResourceManagerEx.LoadRes(StringBuilder(ResourceDefine.UIEffectPath, name), (object[] args) =>
        {
            GameObject prefab = args != null && args.Length > 0 ? args[0] as GameObject : null;
            if (prefab == null || parent == null)
                return;
            GameObject go = UnityEngine.Object.Instantiate(prefab);
            go.name = name;
            go.transform.SetParent(parent, false);
            go.transform.localScale = scale;
            go.transform.localPosition = position;
            if (callback != null)
                callback(go);
        }, LoadedWeight.Middle, TYPERES.ETE_PREFAB);
    }
    #endregion
}
