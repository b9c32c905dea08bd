using System;
using UnityEngine;

/// <summary>
/// Compares the installed app version with the one in the version data. The same or a newer
/// installed version goes on; an older one must be replaced: the screen offers the download page
/// (Config.appUrl) and the game stops there.
/// </summary>
public class AppUpdater : MonoBehaviour
{
    public void CheckAppVersion(Action onFinish)
    {
        int local = Config.packageInfo.versionCode;
        if (local >= Config.remotedAppVersionCode)
        {
            if (onFinish != null)
                onFinish();
            return;
        }
        LogSystem.LogWarningFormat("App version {0} is older than {1}", local, Config.remotedAppVersionCode);
        GuideUI guideUI = Instance.Get<GuideUI>();
        guideUI.ShowMsgBox((int)MsgBtnType.FORCE, Config.GetUdpateLangage("NewAppVersion"), Config.GetUdpateLangage("DownloadBtn"), null, () =>
        {
            if (!string.IsNullOrEmpty(Config.appUrl))
                Application.OpenURL(Config.appUrl);
            Application.Quit();
        });
    }
}
