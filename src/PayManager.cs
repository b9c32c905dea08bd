/*
 * Collects device and deployment details into a key/value map for payment requests. It also
 * forwards in-app purchase product lookups to the platform layer when IAP is the active pay
 * method.
 */
using Galletro.Client.Data;
using System.Collections.Generic;
using UnityEngine;
using Galletro.CsRole;

public class PayManager
{
    public static string mToken = string.Empty;

    public static Dictionary<string, object> GetAgentStr()
    {
        Dictionary<string, object> dicTmp = new Dictionary<string, object>();

        // gameid and channel are included only once a current server is selected.
        if (Config.mCurServerInfo != null)
        {
            dicTmp.Add("gameid", Config.gameId);
            dicTmp.Add("channel", Config.channel);
        }

        dicTmp.Add("platform", PlatformUtils.sdkChannelInfo.channelName);
        dicTmp.Add("device_id", SystemInfo.deviceModel);
        dicTmp.Add("deployid", Config.groupId);

        // os is set only on Android or iPhone, and other platforms leave the key out.
        if (Config.bAndroid)
        {
            dicTmp.Add("os", "Android OS");
        }
        else if (Config.bIPhone)
        {
            dicTmp.Add("os", "iPhone OS");
        }

        dicTmp.Add("os_ver", SystemInfo.operatingSystem);
        return dicTmp;
    }

    /// <summary>
    /// 向苹果应用商城请求商品信息
    /// </summary>
    /// <param name="requestList"></param>
    public static void RequestIAPProducts(List<string> requestList)
    {
        if (PlatformUtils.payMethod == PlatformPayMethod.IAP)
        {
            // Product ids are sent as a single comma-separated string, for example a and b become
            // "a,b".
            PlatformUtils.instance.RequestIAPProducts(string.Join(",", requestList.ToArray()));
        }
    }
}
