/*
 * Records login phases with timings for diagnostics. One shared instance keeps a single record:
 * StartLog begins a phase, measures the time since the previous phase and can show the phase name
 * on the loading panel. EndLog closes the phase with a result and total time and hides the panel.
 * Times are DateTime ticks of 100 nanoseconds, turned into milliseconds when properties are
 * assembled.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Logic;
using Galletro.Client.Core.Util;

public class LoginLogicLog
{
    private static LoginLogicLog instance=null;
    /// <summary>
    /// Created on first use and then reused for every later call.
    /// </summary>
    public static LoginLogicLog GetInstance()
    {
        if (instance == null)
        {
            instance = new LoginLogicLog();
        }
        return instance;
    }
    private class LoginLogicLogInfo
    {
        public long costTime = 0;//累计花费的时间
        public Dictionary<string, string> extraData;//额外加的数据没有的话可以为null
        public int result;//当前步骤结果，
        /// <summary>
        /// Holds a timestamp, or briefly during StartLog and EndLog an elapsed span; it starts at
        /// construction time, so the first phase measures from then.
        /// </summary>
        public long phaseCostTime = DateTime.Now.Ticks;//当前步骤花费时间
        public string platform = string.Empty;//记录渠道类型sdk:SdkPlatform
        public string time = string.Empty;//记录发生的时间
        public LoginLogicLog.LogType lastLogType = LoginLogicLog.LogType.None;//上个type是什么
        public LoginLogicLog.LogType logType = LoginLogicLog.LogType.None;
    }

    private LoginLogicLogInfo log = new LoginLogicLogInfo();

    public enum LogType
    {
        LimitMemory,
        Login_sdk,
        Login_web,
        Login_list_srv,
        Login_game_srv,
        Login_msg_version,
        Login_create_role_begin,
        Login_Select_role_begin,
        Login_entry_scene,
        Login_user,
        Login_net_broken,
        Login_ExitRole,
        Login_ExitRoleSuccess,
        Login_ExitRoleStatus1,//精灵队列出来
        Login_ExitRoleStatus2,//数据显示出来
        Login_ServerErrorCode,
        SocketClose,
        GvoiceError,
        None,//用于让Start调用可以设置上次type为无，要尽量避免使用
    }
    /// <summary>
    /// Starts true, so an EndLog before any StartLog is still accepted.
    /// </summary>
    bool bStartLog = true;
    //注意：如果只是加数据，不计时间，logType一定填：None
    public void StartLog(LogType logType, Dictionary<string, string> extraData = null, bool bContinue = false, bool bNoUI = false, bool bNoShenCe = false)
    {
        bStartLog = true;
        log.lastLogType = log.logType;
        log.logType = logType;
        log.result = 0;
        log.platform = PlatformUtils.sdkChannelInfo.channelName;
        log.extraData = extraData;
        log.time = DateTime.Now.ToString();
        // Elapsed since the previous stamp: a stamp taken 2.5 s earlier gives 25,000,000 ticks,
        // posted as 2500ms, and the field is re-stamped at the end of the method.
        log.phaseCostTime = (DateTime.Now.Ticks - log.phaseCostTime);
        // With bContinue the total keeps counting from an earlier StartLog instead of restarting
        // now.
        if (!bContinue)
        {
            log.costTime = DateTime.Now.Ticks;
        }
        if (!bNoUI)
        {
            PostToUILoadingPanel();
        }
        if (!bNoShenCe)
        {
            PostToShenCe(true);
        }
       
        log.phaseCostTime = DateTime.Now.Ticks;
    }
   /// <summary>
   /// result情况为EmLoginResult值，extraData也表达为child{key:xx1,value:xx2}
   /// </summary>
   /// <param name="logType"></param>
   /// <param name="result"></param>
   /// <param name="extraData"></param>
    public void EndLog(LogType logType, int result, Dictionary<string, string> extraData)
    {
        if (!bStartLog)
        {
            return;
        }
        // While a net-broken phase is open, only a net-broken end can close it; other ends are
        // dropped.
        if (log.logType == LogType.Login_net_broken && logType != LogType.Login_net_broken)
        {
            return;
        }
        // Cleared so each StartLog is closed by at most one EndLog.
        bStartLog = false;
        log.logType = logType;
        
        // costTime holds the start stamp until here and then becomes the total elapsed ticks.
        log.costTime = DateTime.Now.Ticks - log.costTime;
        log.phaseCostTime = DateTime.Now.Ticks - log.phaseCostTime;
        log.time = DateTime.Now.ToString();
        log.result = result;

        UIManager.HideUILoadingPanel();
        PostToShenCe(false);

        log.phaseCostTime = DateTime.Now.Ticks;
    }

    // 打出到ui_loading
    void PostToUILoadingPanel()
    {
        UIManager.OpenUILoadingPanel(GetLogTypeName(), true);
    }

    void PostToShenCe(bool bStart)
    {
        Dictionary<string, string> prop = new Dictionary<string, string>();
        prop.Add("LogTime", log.time);
        // Dividing ticks by 10000 gives whole milliseconds.
        prop.Add("LogPhaseTime", log.phaseCostTime / 10000 + "ms");
        if (!bStart)
        {
            prop.Add("LogCostTime", log.costTime / 10000 + "ms");
            prop.Add("LogName", Config.GetUdpateLangage("strLogin_LogEnd") + GetLogTypeName());
        }
        else
        {
            prop.Add("LogName", Config.GetUdpateLangage("strLogin_LogStart") + GetLogTypeName());
            prop.Add("LogLastType", log.lastLogType.ToString());
        }
        if (log.extraData != null)
        {
            foreach (var item in log.extraData)
            {
                // Extra keys must differ from the fixed keys added above, since Dictionary.Add
                // throws on a duplicate key.
                prop.Add(item.Key, item.Value);
            }
        }
    }

    public void PostToShenCe(LogType logType, Dictionary<string, string> dic)
    {
    }

    string GetLogTypeName(string logName = "")
    {
        if (logName == string.Empty)
        {
            logName = log.logType.ToString();
        }
        // The text key is "str" plus the enum name; for example Login_web becomes strLogin_web.
        string langKey = "str" + logName;
        return Config.GetUdpateLangage(langKey);
    }
}
