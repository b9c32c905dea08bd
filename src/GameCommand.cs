using System;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;

/// <summary>
/// The game's client-message calls, sent through the main connection's Requester: custom messages
/// (header + arguments), move and stop requests, the ready notice and GM commands.
/// </summary>
public static class GameCommand
{
    static Requester GetRequester()
    {
        Game game = Instance.Get<Game>();
        if (game == null || game.GetCore() == null)
            return null;
        return game.GetCore().GetMainRequester();
    }

    /// <summary>
    /// Arguments the wire has no tag for are sent as the nearest one: enums, bools and small
    /// integers as int, unsigned 64-bit as int64. Strings go as strings, WideStr as wide strings,
    /// a VarList as its items.
    /// </summary>
    static object Normalize(object arg)
    {
        if (arg is Enum)
            return Convert.ToInt32(arg);
        if (arg is bool)
            return (bool)arg ? 1 : 0;
        if (arg is byte || arg is sbyte || arg is short || arg is ushort || arg is uint || arg is char)
            return Convert.ToInt32(arg);
        if (arg is ulong)
            return (long)(ulong)arg;
        return arg;
    }

    public static bool SendCustom(int header, params object[] args)
    {
        Requester requester = GetRequester();
        if (requester == null)
            return false;
        object[] sent = new object[args == null ? 0 : args.Length];
        for (int i = 0; i < sent.Length; i++)
            sent[i] = Normalize(args[i]);
        return requester.OnCustom(header, sent);
    }

    public static bool SendCustom(CustomHeader header, params object[] args)
    {
        return SendCustom((int)header, args);
    }

    /// <summary>
    /// A GM command line, e.g. "buycard 5", as the wide-string argument of the GM custom message.
    /// </summary>
    public static bool SendGM(string command)
    {
        return SendCustom(CustomHeader.CLIENT_CUSTOMMSG_GM, WideStr.Make(command));
    }

    public static bool RequstMove(int mode, float srcX, float srcZ, float destX, float destZ, float height = 0, float speed = 0)
    {
        Requester requester = GetRequester();
        return requester != null && requester.OnRequestMove(mode, srcX, srcZ, destX, destZ, height, speed);
    }

    public static bool RequstStop(float x, float y, float z, float orient)
    {
        Requester requester = GetRequester();
        return requester != null && requester.OnStopMove(x, y, z, orient);
    }

    public static bool ClientReady()
    {
        Requester requester = GetRequester();
        return requester != null && requester.OnReady();
    }

    /// <summary>
    /// Appends one custom argument to a VarList by its type (the nested-list form of SendCustom).
    /// </summary>
    public static void AddObjectArgs(ref VarList list, ref object arg)
    {
        if (list == null || arg == null)
            return;
        object value = Normalize(arg);
        if (value is int) list.AddInt((int)value);
        else if (value is long) list.AddInt64((long)value);
        else if (value is float) list.AddFloat((float)value);
        else if (value is double) list.AddDouble((double)value);
        else if (value is string) list.AddString((string)value);
        else if (value is WideStr) list.AddWideStr(((WideStr)value).Content);
        else if (value is ObjectID) list.AddObject((ObjectID)value);
        else if (value is VarList) list.Copy((VarList)value);
    }
}
