/*
 * Tracks an open or closed state for each feature in a static table keyed by FunctionType, and
 * notifies listeners when a state changes. SetFunctionOpenOrClose stores either an absolute expiry
 * time in seconds or a raw non-positive value, then fires every registered callback.
 * GetFunctionActive turns the stored value back into an active flag. New listeners are replayed
 * the current table when they register, and Init clears both the table and the listeners.
 */
using System;

public class FastFunctionManager
{
    public enum FunctionType
    {
        COMPENSATION,
        TEAM,
        HELP,
        LEADER,
        IMPEACH,
        DINNER,
        GUILD,
        TRANSPORT,
        GIFT,
        KINGWELFARE,
        CROSSFIGHT_APPLY,
        CROSSFIGHT_ENTER,
        TEAM_TREASURY_SEEKING,
        BLACKSTORE,
        GUILDHELP,
        FIRWWORKS,
        NATIONALACTIVITY,
        TEACHERLIST,
        PUPILLIST,
        TEACHER_PUPIL_TASK,
    }
    /// <summary>
    /// Positive values are expiry times in seconds since DateTime's epoch on the local clock; zero
    /// and negative values are stored exactly as given.
    /// </summary>
    private static DictionaryEx<FunctionType, long> FunctionList = new DictionaryEx<FunctionType, long>();
    private static UserDelegate functionPromptCallBack = new UserDelegate();

    public static void Init()
    {
        functionPromptCallBack.ClearCalls();
        FunctionList.Clear();
    }

    public static void AddFunctionPromptCallback(UserDelegate.OnCallBack callback)
    {
        if (null != callback)
        {
            // Replays every current entry, using the mList elements as the keys, so a late
            // subscriber sees the existing state at once.
            for (int i = 0, length = FunctionList.Count; i < length; ++i)
            {
                callback(FunctionList.mList[i], FunctionList[FunctionList.mList[i]]);
            }
            if(null == functionPromptCallBack)
            {
                functionPromptCallBack = new UserDelegate();
            }
            functionPromptCallBack.AppendCalls(callback);
        }
    }

    public static void RemoveFunctionPromptCallback(UserDelegate.OnCallBack callback)
    {
        if (null != callback && null != functionPromptCallBack)
        {
            functionPromptCallBack.RemoveCalls(callback);
        }
    }

    public static void SetFunctionOpenOrClose(FunctionType type, int result)
    {
        if (result > 0)
        {
            TimeSpan Nowtimespan = new TimeSpan(DateTime.Now.Ticks);
            // Example: a result of 30 at now-seconds T stores T+30.
            FunctionList[type] = result + (long)Nowtimespan.TotalSeconds;
        }
        else
        {
            FunctionList[type] = result;
        }
        
        if (null != functionPromptCallBack)
        {
            functionPromptCallBack.ExecuteCalls(type, FunctionList[type]);
        }
    }

    public static bool GetFunctionActive(FunctionType type)
    {
        long result = -1;
        if (FunctionList.TryGetValue(type, out result))
        {
            if (result > 0)
            {
                TimeSpan Nowtimespan = new TimeSpan(DateTime.Now.Ticks);
                // Continuing the example: at T+10 this leaves 20, which is active; at T+30 it
                // leaves 0, which is forced to -1 and reads inactive. A stored 0 skips this block
                // and reads active.
                result -= (long)Nowtimespan.TotalSeconds;
                if (result == 0) result = -1;
            }
        }
        else
        {
            return false;
        }
        return result >= 0;
    }
}
