/*
 * Declares two plain data holders: SecretParam carries a target scene, a secret type and a level
 * range, and GemItemInfo carries a gem's id, its mount and remove costs and a level.
 */
using Galletro.Client.Core;
using Galletro.Client.Profile;
//using Galletro.Client.Core.Config;
using Galletro.Client.Core.Csv;
//using Galletro.Client.LogSystem;
using Galletro.Client.Core.Model;
using Galletro.Client.Core.Office;
using Client.Framework;
using Global = GameDefines.Global;
using LuaScriptBinder = Galletro.Client.Binder.LuaScriptBinder;
using GameMessage;

using GameplayCenter;
using GameplayCenter.Base;
using GameplayCenter.Script;

public class SecretParam
{
	public string targetSceneId;
	public MessageDefine.SecretType type;
	public int maxLevel;
	public int minLevel;
}

/// <summary>
/// 镶嵌的宝石信息
/// </summary>
public class GemItemInfo
{
    public string gemId;
    public int mountCost;
    public int removeCost;
    public int genLv;
}
