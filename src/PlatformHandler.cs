/*
 * Handles platform SDK callbacks for login, logout, account switch, payment, exit and picked
 * images. Each JSON payload is parsed into a string dictionary. Credentials go into
 * PlatformUtils.currentSDKUser and, when a LoginPanel is open, on to OnThridLoginSuccess. Failures
 * and logouts set PlatformInfo.CurPlatform to the SDK channel name and call the game's
 * TerminateGame. The single-string overloads read success from a "result" field equal to "0"; the
 * two-argument overloads receive it as a bool. currentContext keeps the most recently parsed
 * payload.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;

public class PlatformHandler : IPlatformHandler
{
    /// <summary>
    /// Last payload parsed by the login, logout or account-switch handlers; null until the first
    /// such callback arrives.
    /// </summary>
    private Dictionary<string, string> currentContext = null;

    //sdk返回的图片base64
    public void OnEmitGameEventResult(string photoBase64)
    {
		Debug.Log("photobase64:" + photoBase64);
        // The base64 string is handed to PlatformUtils unchanged.
        PlatformUtils.instance.SetPickImgBytes(photoBase64);
    }

    public void OnLoginResult(string json)
    {
        // Empty payloads are dropped without touching stored credentials.
        if (string.IsNullOrEmpty(json))
            return;

        currentContext = JsonUtil.JsonParamsToDictionary(json);
        string token = string.Empty;
        string uid = string.Empty;
        string result = string.Empty;
        string extInfo = string.Empty;
        // The indexer throws KeyNotFoundException when the payload has no "result" key; only the
        // exact string "0" counts as success.
        result = currentContext["result"];
        if (result == "0")
        {
            // TryGetValue sets the out value to null when a key is missing, so each field is reset
            // to an empty string instead.
            if (!currentContext.TryGetValue("uid", out uid))
            {
                uid = string.Empty;
            }

            if (!currentContext.TryGetValue("token", out token))
            {
                token = string.Empty;
            }

            if (!currentContext.TryGetValue("extInfo", out extInfo))
            {
                extInfo = string.Empty;
            }

            PlatformUtils.currentSDKUser.token = token;
            PlatformUtils.currentSDKUser.uid = uid;
            // Credentials are stored even when no LoginPanel is open; only the panel notification
            // depends on that check.
            if (UIManager.HasPanel<LoginPanel>())
            {
                UIManager.GetPanelScript<LoginPanel>().OnThridLoginSuccess(uid, token,
                    PlatformUtils.sdkChannelInfo.channelName,extInfo);
                ///为了区分当前的登陆方式
            }
        }
        else
        {
            string logMsg =
                 string.Format("login failed(reason:{0}", json);
            LogSystem.Log(logMsg);
            // On failure the game is terminated with false, the same argument OnExitSDKResult
            // uses.
            PlatformInfo.CurPlatform = PlatformUtils.sdkChannelInfo.channelName;
            Instance.Get<Galletro.Client.Logic.Game>().TerminateGame(false);
            LogSystem.LogError("login third party error:" + json);//如果登录不正常,直接报错
        }
    }

    public void OnLoginResult(bool success, string json)
    {
        string token = string.Empty;
        string uid = string.Empty;
        if (success)
        {
            Dictionary<string, string> loginJsonToDictionary = JsonUtil.JsonParamsToDictionary(json);
            // This variant reads the user id from "accountId" rather than "uid" and passes an
            // empty extInfo to the panel.
            if (!loginJsonToDictionary.TryGetValue("accountId", out uid))
            {
                uid = string.Empty;
            }

            if (!loginJsonToDictionary.TryGetValue("token", out token))
            {
                token = string.Empty;
            }

            PlatformUtils.currentSDKUser.token = token;
            PlatformUtils.currentSDKUser.uid = uid;
            if (UIManager.HasPanel<LoginPanel>())
            {
                UIManager.GetPanelScript<LoginPanel>().OnThridLoginSuccess(uid, token, 
                    PlatformUtils.sdkChannelInfo.channelName,string.Empty);
                ///为了区分当前的登陆方式
				Debug.LogFormat("OnThridLoginSuccess:uid:{0}",uid);
            }
        }
        else
        {
            string logMsg =
                String.Format("login failed(reason:{0}", json);
            LogSystem.Log(logMsg);
            PlatformInfo.CurPlatform = PlatformUtils.sdkChannelInfo.channelName;
            Instance.Get<Galletro.Client.Logic.Game>().TerminateGame(false);
            LogSystem.LogError("login third party error:" + json);//如果登录不正常,直接报错
        }
    }

 
    public void OnLogoutResult(bool success, string json)
    {
        // The payload is parsed into currentContext before the success check, so a failed logout
        // still replaces it.
        currentContext = JsonUtil.JsonParamsToDictionary(json);
        if (success)
        {
            string logMsg =
             string.Format("login out(result:{0}", json);
            LogSystem.Log(logMsg);
            // A successful logout clears the SDK user before terminating with true.
            PlatformUtils.currentSDKUser.Clean();
            PlatformInfo.CurPlatform = PlatformUtils.sdkChannelInfo.channelName;
            Instance.Get<Galletro.Client.Logic.Game>().TerminateGame(true);
        }
        else
        {
            LogSystem.LogError("OnLogoutResult:" + json);
        }
    }

    public void OnLogoutResult(string json)
    {
        if (string.IsNullOrEmpty(json))
            return;

        currentContext = JsonUtil.JsonParamsToDictionary(json);
        string result = string.Empty;
        result = currentContext["result"];
        if (result == "0")
        {
            string logMsg =
             string.Format("login out(result:{0}", json);
            LogSystem.Log(logMsg);
            PlatformUtils.currentSDKUser.Clean();
            PlatformInfo.CurPlatform = PlatformUtils.sdkChannelInfo.channelName;
            // TerminateGame receives false when a create-role, choose-role or login panel is open,
            // and true otherwise; for example, logging out from the login screen passes false.
            Instance.Get<Galletro.Client.Logic.Game>().TerminateGame((UIManager.HasPanel<CreateRolePanel>() || UIManager.HasPanel<ChooseRolePanel>() || UIManager.HasPanel<LoginPanel>()) ? false : true);
        }
        else
        {
            LogSystem.LogError("OnLogoutResult:" + json);
        }
    }

    public void OnChangeAccountResult(string json)
    {
        currentContext = JsonUtil.JsonParamsToDictionary(json);
        string result = string.Empty;
        result = currentContext["result"];
        // Any result other than "0" is ignored without logging.
        if (result == "0")
        {
            string uid = string.Empty;
            string token = string.Empty;

            if (!currentContext.TryGetValue("uid", out uid))
            {
                uid = string.Empty;
            }

            if (!currentContext.TryGetValue("token", out token))
            {
                token = string.Empty;
            }

            PlatformUtils.currentSDKUser.token = token;
            PlatformUtils.currentSDKUser.uid = uid;

            string logMsg = string.Format("switch user success(uid:{0})", uid);
            LogSystem.Log(logMsg);
            PlatformInfo.CurPlatform = PlatformUtils.sdkChannelInfo.channelName;
            // Termination runs before the LoginPanel callback, which receives the uid and token
            // already stored above.
            Instance.Get<Galletro.Client.Logic.Game>().TerminateGame(true);
            UIManager.CallPanelFunc<LoginPanel>((panel, param) => {
                ((LoginPanel)panel).OnThridLoginSuccess(uid, 
                    token, PlatformUtils.sdkChannelInfo.channelName,string.Empty);
            });
        }
    }

    public void OnPayResult(string json)
    {
        // The purchase countdown timer and the loading panel are cleared before the blocking
        // server check.
        TimerManager.Destroy("BuyingTimerCountDown");
        UIManager.HideUILoadingPanel(false);
		Debug.Log("OnPayResult:"+json);
        // CheckPay's response is only logged here, and any exception it throws is not caught in
        // this method.
        string result = CheckPay(json);


        Debug.Log(result);
    }

    /// <summary>
    /// 这里内部导出的SDK处理，通知游戏SDK退出
    /// </summary>
    /// <param name="json"></param>
    public void OnExitSDKResult(string json)
    {
        PlatformUtils.currentSDKUser.Clean();
        PlatformInfo.CurPlatform = PlatformUtils.sdkChannelInfo.channelName;
        Instance.Get<Galletro.Client.Logic.Game>().TerminateGame(false);
    }

    public static string CheckPay(string json)
    {
        Dictionary<string, string> resultJsonToDictionary = JsonUtil.JsonParamsToDictionary(json);
        // URL-encoded form body; serverId comes from the currently selected server info.
        string param = string.Format("receipt={0}&orderId={1}&sandbox={2}&serverId={3}", 
            "sssssssssssss","ssssssssssss", "1", Config.mCurServerInfo.serverId);
        string result = string.Empty;
        Uri httpUrl = new Uri(Config.GetStringHttpVal("CheckPay"));
        HttpWebRequest request = WebRequest.Create(httpUrl) as HttpWebRequest;
        request.Method = "POST";
        request.Accept = "application/json";
        request.ContentType = "application/x-www-form-urlencoded";
        // Adds a custom header carrying the device's unique identifier.
        request.Headers.Add(string.Format("X-JB-Id:{0}", SystemInfo.deviceUniqueIdentifier));

        byte[] data = Encoding.UTF8.GetBytes(param);
        // ContentLength is the UTF-8 byte count of the body and must be set before the request
        // stream is opened.
        request.ContentLength = data.Length;
        using (System.IO.Stream stream = request.GetRequestStream())
        {
            stream.Write(data, 0, data.Length);
            stream.Close();
        }

        // GetResponse blocks the calling thread until the server replies, and throws WebException
        // on network errors or error status codes.
        using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
        {
            System.IO.StreamReader readr = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8);
            result = readr.ReadToEnd();
        }

        return result;
    }
}
