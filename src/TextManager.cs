using System;
using System.Collections.Generic;

/// <summary>
/// The game's strings. Init loads the language tables (TemplateDict&lt;string, TxtTemplate&gt;
/// assets under ResourceDefine.LanguagePath, the same way TaskManager loads TaskString) and
/// reports completion once all of them are in. A key that is not in its table comes back as the
/// key itself, so the screen shows what is missing.
/// </summary>
public static class TextManager
{
    private const int TABLE_STRING = 0;
    private const int TABLE_UI = 1;
    private const int TABLE_SYS = 2;
    private const int TABLE_NAME = 3;
    private const int TABLE_PROPS = 4;
    private const int TABLE_NPCTALK = 5;

    /// <summary>Language file of each table, in the order of the TABLE_ constants.</summary>
    private static readonly string[] ms_Files = { "String", "UIString", "SysString", "NameString", "PropsString", "NpcTalkString" };

    private static readonly Dictionary<string, string>[] ms_Tables =
    {
        new Dictionary<string, string>(), new Dictionary<string, string>(), new Dictionary<string, string>(),
        new Dictionary<string, string>(), new Dictionary<string, string>(), new Dictionary<string, string>(),
    };

    public static void Init(Action completeCallback)
    {
        bool[] loadStatus = new bool[ms_Files.Length];
        for (int i = 0; i < ms_Files.Length; i++)
        {
            int index = i;
            ms_Tables[index].Clear();
            ResourceManagerEx.LoadRes(UtilTools.StringBuilder(ResourceDefine.LanguagePath, ms_Files[index]), (object[] param) =>
            {
                TemplateDict<string, TxtTemplate> table = param != null && param.Length > 0 ? param[0] as TemplateDict<string, TxtTemplate> : null;
                if (table != null && table.data != null)
                {
                    for (int j = 0; j < table.data.Length; j++)
                    {
                        TxtTemplate temp = table.data[j];
                        if (temp != null && temp.Key != null)
                            ms_Tables[index][temp.Key] = temp.Value;
                    }
                    DestroyUtils.AssetDestroy(table);
                }
                else
                {
                    LogSystem.LogWarning("TextManager: language file not loaded: ", ms_Files[index]);
                }
                loadStatus[index] = true;
                UtilTools.OnStringFileLoaded(completeCallback, index, loadStatus);
            }, LoadedWeight.Low, TYPERES.ETE_ACTION);
        }
    }

    /// <summary>Lets UIText look up its keys in the UI strings.</summary>
    public static void SetQueryString()
    {
        UIText.moQuery = key => GetUIString(key);
    }

    private static string Get(int table, string key, object[] args)
    {
        if (key == null)
            return string.Empty;
        string value;
        if (!ms_Tables[table].TryGetValue(key, out value) || value == null)
            value = key;
        if (args != null && args.Length > 0)
        {
            try { value = string.Format(value, args); }
            catch (FormatException) { }
        }
        return value;
    }

    public static string GetString(string key, params object[] args)
    {
        return Get(TABLE_STRING, key, args);
    }

    public static string GetUIString(string key, params object[] args)
    {
        return Get(TABLE_UI, key, args);
    }

    public static string GetSysString(string key, params object[] args)
    {
        return Get(TABLE_SYS, key, args);
    }

    public static string GetNameString(string key, params object[] args)
    {
        return Get(TABLE_NAME, key, args);
    }

    public static string GetPropsString(string key, params object[] args)
    {
        return Get(TABLE_PROPS, key, args);
    }

    public static string GetNpcTalkString(string key, params object[] args)
    {
        return Get(TABLE_NPCTALK, key, args);
    }

    /// <summary>An item description ("&lt;id&gt;_desc") from the props strings.</summary>
    public static string GetItemDesc(string key)
    {
        return Get(TABLE_PROPS, key, null);
    }

    public static bool HasSysString(string key)
    {
        return key != null && ms_Tables[TABLE_SYS].ContainsKey(key);
    }

    public static bool HasNameString(string key)
    {
        return key != null && ms_Tables[TABLE_NAME].ContainsKey(key);
    }

    /// <summary>Replaces the nation keys (Nation0, Nation1, ...) in a text by their UI names.</summary>
    public static string TranslateNation(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        for (int nation = 9; nation >= 0; nation--)
        {
            string key = "Nation" + nation;
            string name;
            if (text.Contains(key) && ms_Tables[TABLE_UI].TryGetValue(key, out name))
                text = text.Replace(key, name);
        }
        return text;
    }
}
