/*
 * Keeps a flag for each server-pushed red-point type and notifies subscribers when a flag is set.
 * Init clears the subscribers, registers ServerRedPushCallBack with the game core for
 * SERVER_CUSTOMMSG_NEW_NOTIFY and sets every enum member to false. Clear removes that registration
 * and the subscribers but keeps the flags. Each push carries an int type and an int flag;
 * SetRedValue stores the value and calls every subscriber with the type and the value.
 */
using System;
using Galletro.Client.Logic;
using Galletro.Client.Core.Util;
using Galletro.Client.Core;

public class ServerRedPointManager
{

    public static DictionaryEx<ServerRedPointType, bool> reds = new DictionaryEx<ServerRedPointType, bool>();


    static UserDelegate RedPointChangeCallBack = new UserDelegate();

    static void InitDicEx() {
        if (reds == null) {
            reds = new DictionaryEx<ServerRedPointType, bool>();
        }        
        // Keys are filled from the enum's declared values, one per member.
        foreach (ServerRedPointType keys in Enum.GetValues(typeof(ServerRedPointType)))
        {
            reds[keys] = false;
        }
    }


    public static void Init()
    {
        RedPointChangeCallBack.ClearCalls();
        Instance.Get<Game>().GetCore().SetMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_NEW_NOTIFY, ServerRedPushCallBack);
        InitDicEx();
    }

    public static void Clear()
    {
        Instance.Get<Game>().GetCore().RemoveMainCustomListener(CallbackDefine.SERVER_CUSTOMMSG_NEW_NOTIFY, ServerRedPushCallBack);
        RedPointChangeCallBack.ClearCalls();
    }


    /// <summary>
    /// Only keys already in reds are stored, so before Init, or for an id with no enum member,
    /// nothing changes and no subscriber is called; subscribers are called even when the value is
    /// unchanged.
    /// </summary>
    public static void SetRedValue(ServerRedPointType keys, bool result, bool spe = false)
    {
        if (reds.ContainsKey(keys))
        {
            reds[keys] = result;
            if (RedPointChangeCallBack != null) { RedPointChangeCallBack.ExecuteCalls(keys, result); }
        }
    }


    public static void RedPointRegist(UserDelegate.OnCallBack callback)
    {

        if (RedPointChangeCallBack != null) { RedPointChangeCallBack.AppendCalls(callback); }
    }

    public static void RedPointUnRegist(UserDelegate.OnCallBack callback)
    {

        if (RedPointChangeCallBack != null) { RedPointChangeCallBack.RemoveCalls(callback); }
    }


    /// <summary>
    /// A key that is not in reds reads as false.
    /// </summary>
    public static bool GetRedPoint(ServerRedPointType keys)
    {

        if (reds.ContainsKey(keys))
        {
            return reds[keys];
        }
        else { return false; }
    }

    private static void ServerRedPushCallBack(int nid, VarList args, object content)
    {
        int key = args.GetInt32(0);
        // Example: a push of (5, 1) sets NEW_NOTIFY_MONTHSIGN to true; any nonzero flag counts as
        // true.
        bool result = args.GetInt32(1) == 0 ? false : true;
        SetRedValue((ServerRedPointType)key, result);
    }

}

/// <summary>
/// 服务器推送红点枚举
/// </summary>
public enum ServerRedPointType
{
    FUNCTION_OPEN_RED = 0,
    BIND_EXCHANGE_TO_APP_RED = 1,
    TOMORROW_CONTRIBUTION_REWARD_RED = 2,
    NEW_NOTIFY_ACTIVITY = 3,
    NEW_NOTIFY_Limit = 4,
    NEW_NOTIFY_MONTHSIGN = 5,
    NEW_NOTIFY_Wonderful = 6,
    /// <summary>
    /// The numbering skips 7 and 9 to 13, so pushes with those ids match no key and are ignored.
    /// </summary>
    RANKING_LIST_RED = 8,
    ROULETTE_FREE_COUNT_RED = 14,
    DAILY_ISON_RED = 15,
    FIRST_LOGIN_ISON_RED = 16,
    AFTER_LOGIN_GIFT_COME_RED = 17,
    MONTH_CARD_RETURN_RED = 18,
    RETURN_SEVEN_RED = 19,
}
