/*
 * Keeps the chat blacklist for one role in memory and saves it to PlayerPrefs. setInit loads the
 * list only when the role name differs from the last one loaded, and it sets the storage key, the
 * entry size of three fields and the range before it reads the saved data. Entries are saved as
 * one URL-escaped, comma-separated string of name, modelId and nation triples. DeleteOneMember
 * rewrites that whole string after each removal, and IsBlackFriend and isListNull answer queries
 * against the in-memory dictionary keyed by name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

#region ChatPanel
// 好友黑名单列表
public class BlackItemData
{
    public string name;
    public string modelId;
    public int ination;

    public BlackItemData()
    { }

    public BlackItemData(string Name, string ModelId, int INation)
    {
        this.name = Name;
        this.modelId = ModelId;
        this.ination = INation;
    }
}
// 黑名单列表的读取与存储
public class BlackNameInfo
{
    public static bool isFirstRoleEnter = true;
    public static string loadedRoleName = string.Empty;
    // 黑名单列表
    public static DictionaryEx<string, BlackItemData> mAllStrDataList = new DictionaryEx<string, BlackItemData>();
    private static int iBlackStructSize = 0;
    
    public static string sBlackname_PlayerPrefs;
    private static int iCeilBlacknameRange;

    public static void setInit(string sName)
    {
        // Calling again with the same name keeps the current list. A different name clears it
        // first so that entries from the previous role are not mixed in.
        if (!loadedRoleName.Equals(sName))
        {
            mAllStrDataList.Clear();
            loadedRoleName = sName;
            iCeilBlacknameRange = 200;
            sBlackname_PlayerPrefs = UtilTools.StringBuilder("ChatPanelBlackName", ObjectManager.mRole.RoleName);
            // Must be set before GetDataFromPlayerPerfers runs, because that method divides the
            // split fields by this size and indexes them with it.
            iBlackStructSize = 3;
            GetDataFromPlayerPerfers();
        }
    }

    public static int ICeilBlacknameRange
    {
        get { return BlackNameInfo.iCeilBlacknameRange; }
        set { BlackNameInfo.iCeilBlacknameRange = value; }
    }
    public static int IBlackStructSize
    {
        get { return BlackNameInfo.iBlackStructSize; }
        set { BlackNameInfo.iBlackStructSize = value; }
    }

    //判断是否为空
    public static bool isListNull()
    {
        if (mAllStrDataList == null || mAllStrDataList.Count == 0)
        {
            return true;
        }
        return false;
    }

    //存储数组
    private static void SaveBlackData()
    {
        string sValue = string.Empty;
        // Entries are read in mList order, so the saved string keeps the dictionary's insertion
        // order.
        for (int i = 0; i < mAllStrDataList.Count; i++)
        {
            BlackItemData data = mAllStrDataList[mAllStrDataList.mList[i]];
            if (i == 0)
            {
                sValue = UtilTools.StringBuilder(data.name, ",", data.modelId, ",", data.ination);
            }
            else
            {
                sValue = UtilTools.StringBuilder(sValue, ",", data.name, ",", data.modelId, ",", data.ination);
            }
        }
        // GetDataFromPlayerPerfers reverses this escaping with UnEscapeURL when it loads.
        sValue = WWW.EscapeURL(sValue);
        PlayerPrefs.SetString(sBlackname_PlayerPrefs, sValue);
    }
    //删除某个数据
    public static void DeleteOneMember(BlackItemData blackTemp)
    {
        mAllStrDataList.Remove(blackTemp.name);
        SaveBlackData();
    }
    //获取数据
    private static void GetDataFromPlayerPerfers()
    {
        if (string.IsNullOrEmpty(sBlackname_PlayerPrefs) || (!PlayerPrefs.HasKey(sBlackname_PlayerPrefs)))
        {
            mAllStrDataList.Clear();
            return;
        }
        string sValue = string.Empty;
        sValue = PlayerPrefs.GetString(sBlackname_PlayerPrefs, string.Empty);
        if (!string.IsNullOrEmpty(sValue))
        {
            mAllStrDataList.Clear();
            sValue = WWW.UnEscapeURL(sValue);
            string[] arr = sValue.Split(',');
            // Integer division drops a trailing incomplete triple. For example,
            // "Ann,1001,1,Bob,1002,2" splits into 6 parts and gives 2 entries, and 7 parts would
            // still give 2.
            int count = arr.Length / iBlackStructSize;
            for (int i = 0; i < count; i++)
            {
                BlackItemData data = new BlackItemData();
                data.name = arr[iBlackStructSize * i];
                data.modelId = arr[iBlackStructSize * i + 1];
                data.ination = UtilTools.IntParse(arr[iBlackStructSize * i + 2]);
                // The name field is the dictionary key, which is the same key DeleteOneMember and
                // IsBlackFriend look up.
                mAllStrDataList.Add(arr[iBlackStructSize * i], data);
            }

        }
    }

    //判断该元素是否在黑名单中
    public static bool IsBlackFriend(string sName)
    {
        if (mAllStrDataList != null && mAllStrDataList.ContainsKey(sName))
        {
            return true;
        }
        return false;
    }
}

#endregion
