/*
 * Platform settings asset. Launch passes an assigned instance to Config.Init when
 * usePlatformObject is set, instead of loading the named platform config.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Xml.Serialization;

public class Platform : ScriptableObject
{
    public ConfigLoadFrom configLoadFrom;
    public AssetLoadFrom assetLoadFrom;
    public LogSystem.EnumLogLevel logLevel;
    public bool enableLimitMemory = false;
    public bool useLoginLog = false;
    public string bdm = string.Empty;
    public ResourceUpdateMethod resourceUpdateMethod = ResourceUpdateMethod.Launch; //游戏资源更新方式
}
