using System;
using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// Fetches the config files whose URLs VersionUpdater set (file:// StreamingAssets or http) and
/// hands them to Config: profile first (it fills the placeholders of the server and notice URLs),
/// then CustomInfo, the server list, the notice and the protocol. A file that cannot be read is
/// logged and skipped.
/// </summary>
public class ConfigUpdater : MonoBehaviour
{
    private const float TIMEOUT = 30f;

    public IEnumerator LoadConfigFiles(Action onFinish)
    {
        yield return StartCoroutine(Load(Config.mstrProfileUrl, Config.SetProfileInfo));
        yield return StartCoroutine(Load(Config.mstrCustomInfoUrl, Config.SetHttpInfo));
        yield return StartCoroutine(Load(Config.mstrServersUrl, Config.SetServerList));
        yield return StartCoroutine(Load(Config.mstrNoticeUrl, Config.SetServerNotice));
        yield return StartCoroutine(Load(Config.mstrProtocolUrl, Config.SetProtocol));
        if (onFinish != null)
            onFinish();
    }

    public IEnumerator LoadServerList(Action onFinish)
    {
        yield return StartCoroutine(Load(Config.mstrServersUrl, Config.SetServerList));
        if (onFinish != null)
            onFinish();
    }

    private IEnumerator Load(string url, Action<string> apply)
    {
        if (string.IsNullOrEmpty(url))
            yield break;
        if (url.StartsWith("http://") || url.StartsWith("https://"))
            url = FileUtils.StringBuilder(url, url.Contains("?") ? "&" : "?", "x=", DateTime.Now.Ticks.ToString());
        LogSystem.Log(">> Load config:", url);
        WWW www = new WWW(url);
        float time = 0f;
        while (!www.isDone && time < TIMEOUT)
        {
            yield return null;
            time += Time.deltaTime;
        }
        if (!www.isDone || !string.IsNullOrEmpty(www.error) || www.bytes == null || www.bytes.Length == 0)
        {
            LogSystem.LogError("Load config failed: ", url, " ", www.error);
            www.Dispose();
            yield break;
        }
        string text = Encoding.UTF8.GetString(www.bytes).TrimStart((char)0xFEFF);
        www.Dispose();
        try
        {
            apply(text);
        }
        catch (Exception e)
        {
            LogSystem.LogError("Config file could not be applied: ", url, " ", e.ToString());
        }
    }
}
