/*
 * Connects the game to Android Java plugin classes through static AndroidJavaClass handles.
 * Outgoing requests (SDK init, login, logout, payment, analytics, streaming-asset reads and device
 * queries) go through CallStatic, and the instance's result methods forward SDK results to the
 * static handler. Init must run first: it creates a single persistent GameObject, resets the
 * current SDK user, and reads login type, pay type and channel info before starting SDK init. The
 * init result then completes the one-shot callback given to Init. Update polls network
 * reachability every three seconds, and CheckEnoughMemory can stop startup on low-memory devices.
 */
using UnityEngine;
using System;
using GameDataEditor.MiniJSON;
using System.Collections.Generic;
using System.IO;
using LitJson;

public class PlatformUtils : MonoBehaviour
{
	public class PicData
	{
		public string bitmapInfo;
		public int width;
		public int height;

		public PicData()
		{

		}

		/// <summary>
		/// Returns false with data left null when the JSON mapper throws, so callers branch on the
		/// result instead of catching.
		/// </summary>
		public static bool TryParseFromJson(string json, out PicData data)
		{
			data = null;
			try
			{
				data = JsonMapper.ToObject<PicData>(json);
				return true;
			}
			catch (Exception)
			{
				return false;
			}

		}

	}
	static AndroidJavaClass sdkMiddleware;
	static AndroidJavaClass pluginMiddleware;
	/// <summary>
	/// One-shot callback: Init sets it, and OnInitSDKResult clears it before invoking it, so any
	/// later init result is ignored.
	/// </summary>
	System.Action<bool> onInitFinishCallback;
	static AndroidJavaClass androidUtils = new AndroidJavaClass("com.norterix.u3dplugins.AppUtils");


	public delegate void OnNetworkReachabilityChange();
	public static OnNetworkReachabilityChange onNetworkReachabilityChange = null;

	/// <summary>
	/// Starts at the enum default, NotReachable, so on a connected device the first three-second
	/// check sees a change and raises the event.
	/// </summary>
	NetworkReachability lastNetState;
	float checkStamp;

	static PromptType.CallFunction dpm = null;
	static PromptType.CallFunction dpn = null;

	/// <summary>
	/// The static constructor runs before the class is first used, so both plugin handles exist
	/// before InitAndroid or any other call reaches them.
	/// </summary>
	static PlatformUtils()
	{
		sdkMiddleware = new AndroidJavaClass("com.norterix.u3dplugins.SDKMiddleware");
		pluginMiddleware = new AndroidJavaClass("com.norterix.u3dplugins.PluginMiddleware");

	}

	private void InitAndroid()
	{
		// The ints from Java are cast straight to the enums, so the Java codes must match the enum
		// values. These three reads happen before initSDK so the values are set when the init
		// result arrives.
		loginMethod = (PlatformLoginMethod)sdkMiddleware.CallStatic<int>("getSDKLoginType");
		payMethod = (PlatformPayMethod)sdkMiddleware.CallStatic<int>("getSDKPayType");
		sdkChannelInfo = JsonUtility.FromJson<SDKChannelInfo>(sdkMiddleware.CallStatic<string>("getSDKChannelInfo"));
		InitSDK();
	}

	private void InitSDK()
	{
		sdkMiddleware.CallStatic<int>("initSDK", string.Empty);
	}

	public void Login()
	{
		// The outcome arrives later through OnLoginResult. The int returned here is not used.
		sdkMiddleware.CallStatic<int>("login", string.Empty);
	}

	public void Logout(string args = "")
	{
		sdkMiddleware.CallStatic<int>("logout", args);
	}

	public void ChangeAccount()
	{
		sdkMiddleware.CallStatic<int>("changeAccount", string.Empty);
	}

	/// <summary>
	/// 通知sdk支付
	/// </summary>
	/// <param name="json">Json.</param>
	public void PayForProduct(string json)
	{
		Debug.Log("Pay Order SDK");
		sdkMiddleware.CallStatic<int>("pay", json);
	}
	/// <summary>
	/// 事件统计
	/// </summary>
	/// <param name="json">Json.</param>
	public void EmitSDKEvnet(string json)
	{
		sdkMiddleware.CallStatic<int>("emitGameEvent", json);
	}

	public void RequestIAPProducts(string json)
	{
	}

	public void RestoreIAP(string json)
	{
	}

	#region AndroidCallbacks

	/// <summary>
	/// Must be assigned before any SDK result arrives, because the result methods below call it
	/// directly.
	/// </summary>
	static public IPlatformHandler handler { get; set; }

	public void OnLoginResult(string json)
	{
		Debug.Log("Platform handler: " + (handler == null ? " null " : " has value"));
		handler.OnLoginResult(json);

	}

	public void OnEmitGameEventResult(string base64)
	{
		handler.OnEmitGameEventResult(base64);
	}

	public void OnLogoutResult(string json)
	{
		handler.OnLogoutResult(json);

	}

	public void OnLogoutResult(bool flag, string json)
	{
		handler.OnLogoutResult(flag, json);
	}
	public void OnChangeAccountResult(string json)
	{
		handler.OnChangeAccountResult(json);
	}
	public void OnPayResult(string json)
	{
		handler.OnPayResult(json);
	}

	public void OnExitSDKResult(string json)
	{
		handler.OnExitSDKResult(json);
	}

	public void OnInitSDKResult(string json)
	{
		// Parses the JSON into a string dictionary. {"result":"0"} gives cb(true), and any other
		// value gives cb(false). A missing "result" key makes the dictionary indexer throw.
		if (onInitFinishCallback != null)
		{
			var cb = onInitFinishCallback;
			onInitFinishCallback = null;
			Dictionary<string, string> dict = JsonUtil.JsonParamsToDictionary(json);
			var result = dict["result"];
			cb(result == "0");
		}
	}


	#endregion


	#region Utils

	public void TrackSensorsAnalytics(string id, Dictionary<string, string> pointData)
	{
		// Flattens the dictionary into the JSON parameter string that the plugin call expects.
		TrackSensorsAnalytics(id, JsonUtil.DictionaryToJsonParams(pointData));
	}

	public void TrackSensorsAnalytics(string id, string json)
	{
		pluginMiddleware.CallStatic("sensorsAnalyticsTrack", id, json);
	}

	/// <summary>
	/// Builds one flat string dictionary of order fields plus a base64 EXT blob, then sends it as
	/// JSON through PayForProduct. Dictionary.Add throws on a duplicate key, so each key here is
	/// added exactly once.
	/// </summary>
	public void PayOrder(string orderid, string productid, string productName, float price, int count, string roleId, string roleName, string serverid, string serverName, string gameid, float payPrice, Dictionary<string, object> dictOrderKeys = null, Dictionary<string, object> dictOrderValues = null, string productType = "0")
	{
		Debug.Log("Pay Order Client " + Config.GetStringHttpVal("CheckPay"));
		Dictionary<string, string> payDict = new Dictionary<string, string>();
		if (orderid == null || orderid.Trim().Length == 0)
		{
			// A null or blank order id is replaced by a 14-digit local timestamp followed by a
			// zero-padded random number from 0 to 9999. For example, 37 is appended as "0037",
			// giving 18 digits.
			orderid = DateTime.Now.ToString("yyyyMMddHHmmss");
			System.Random n = new System.Random();
			int number = n.Next(0, 10000);
			orderid += string.Format("{0:0000}", number);
		}

		// Only these two product ids override productType. Every other id keeps the caller's
		// value, which defaults to "0".
		if (productid == "com.miteto.dralatra.30.2")
		{
			productType = "1";
		}else if(productid == "com.miteto.dralatra.68.2")
		{
			productType = "5";
		}

		payDict.Add("orderId", orderid);
		// Total amount as text. Count 2 at price 6 gives "12".
		payDict.Add("amount", (count * price) + "");
		payDict.Add("productId", productid);
		payDict.Add("productName", productName);
		payDict.Add("productPrice", price + "");
		payDict.Add("productCount", count + "");
		payDict.Add("productT", productType);
		// currentSDKUser is created in Init, so PayOrder depends on Init having run. The same uid
		// is also sent as thirdId.
		payDict.Add("sdkUid", currentSDKUser.uid);
		//for SDK
		payDict.Add("sRemark", dictOrderKeys != null && dictOrderKeys.ContainsKey("sRemark") ? dictOrderKeys["sRemark"].ToString() : string.Empty);
		payDict.Add("roleId", roleId);
		payDict.Add("roleName", roleName);
		payDict.Add("payNoticeUrl", Config.GetStringHttpVal("CheckPay"));
		payDict.Add("gameId", gameid);
		payDict.Add("serverId", serverid);
		payDict.Add("serverName", serverName);
		payDict.Add("channelConnectId", Config.channel);
		payDict.Add("spayAmount", payPrice.ToString());
		payDict.Add("thirdId", currentSDKUser.uid);


		//for apple verify
		if (dictOrderKeys == null)
		{
			// When the caller passes a dictionary, that dictionary itself receives the two entries
			// below. Add throws if it already holds "orderId" or "serverId".
			dictOrderKeys = new Dictionary<string, object>();
		}
		dictOrderKeys.Add("orderId", orderid);
		dictOrderKeys.Add("serverId", serverid);
		// The keys are serialized to JSON, encoded with the platform default encoding, and the
		// bytes are base64-encoded to form the EXT value.
		string jsonOrderKey = Json.Serialize(dictOrderKeys);
		byte[] jsonOrderKeyBytes = System.Text.Encoding.Default.GetBytes(jsonOrderKey);
		jsonOrderKey = Convert.ToBase64String(jsonOrderKeyBytes);
		Debug.Log("ext:" + jsonOrderKey);
		payDict.Add("EXT", jsonOrderKey);

		PayForProduct(JsonUtil.DictionaryToJsonParams(payDict));
	}
	public static PlatformUtils instance { get; private set; }
	public static PlatformLoginMethod loginMethod { get; set; }
	public static PlatformPayMethod payMethod { get; private set; }
	public static SDKChannelInfo sdkChannelInfo { get; private set; }
	public static SDKThirdUserInfo currentSDKUser { get; set; }


	public static void Init(Action<bool> onFinish)
	{
		// Later calls return at once, and their onFinish is never stored or invoked.
		if (instance != null)
		{
			return;
		}

		instance = new GameObject("PlatformUtils").AddComponent<PlatformUtils>();
		currentSDKUser = new SDKThirdUserInfo();
		currentSDKUser.Clean();
		// Keeps the object across scene loads so SDK results and Update polling keep reaching it.
		DontDestroyOnLoad(instance.gameObject);
		instance.onInitFinishCallback = onFinish;
		instance.InitAndroid();
	}

	/// <summary>
	/// 取出程序附带的资源版本号
	/// </summary>
	/// <param name="ext">后缀</param>
	/// <returns>当前附带的资源版本号</returns>
	public static int LastStreamedABVersion(string ext)
	{
		// Returns the highest integer file name ending in ext. For example, "3.ab", "12.ab" and
		// "x.ab" give 12, and no match or a null list gives 0.
		string[] files = androidUtils.CallStatic<string[]>("listInStreamingAssets", Config.assetbundleDirName);
		if (files == null)
			return 0;
		int res = 0;
		int last = 0;
		foreach (string file in files)
		{
			if (file.EndsWith(ext) && int.TryParse(Path.GetFileNameWithoutExtension(file), out res) && res > last)
			{
				last = res;
			}
		}
		return last;
	}

	public static NetworkReachability networkReachability
	{
		get
		{
			return Application.internetReachability;
		}
	}

	/// <summary>
	/// 取出当前设备缓存中存在的资源版本好
	/// </summary>
	/// <param name="ext">目录的后缀</param>
	/// <returns>最高的资源版本号</returns>
	public static int LastCachedABVersion(string ext)
	{
		// Here ext is joined as "*." + ext, so it is passed without a dot: "ab" gives the pattern
		// "*.ab". Names that are not numbers, and any value not above 0, leave the result at 0.
		string dir = Config.localABRootPath;
		if (!Directory.Exists(Path.GetFullPath(dir)))
			return 0;
		int res = 0;
		int last = 0;
		foreach (string file in Directory.GetFiles(dir, "*." + ext))
		{
			if (int.TryParse(Path.GetFileNameWithoutExtension(file), out res) && res > last)
			{
				last = res;
			}
		}
		return last;
	}

	/// <summary>
	/// 取出平台相关的配置数据,数据存储于原生文件夹下,统一以json格式书写
	/// </summary>
	/// <param name="platname">平台名称</param>
	/// <returns>相关配置数据</returns>
	public static JsonData GetPlatformConfig(string platname)
	{
		// For example, "android" reads "android.json" from streaming assets.
		return GetStreamedJsonConfig<JsonData>(string.Format("{0}.json", platname));
	}


	/// <summary>
	/// 取出原生文件夹下以json格式存储的数据
	/// </summary>
	/// <typeparam name="T">数据类型</typeparam>
	/// <param name="subPath">数据文件的相对路径</param>
	/// <returns>数据类Test</returns>
	public static T GetStreamedJsonConfig<T>(string subPath)
	{
		try
		{
			// A missing file (null bytes) and a read or parse exception both return default(T), so
			// reference-type callers get null in either case.
			byte[] bs = androidUtils.CallStatic<byte[]>("loadFromStreamingAssets", subPath);
			if (bs == null)
				return default(T);
			string json = System.Text.Encoding.UTF8.GetString(bs);
			return JsonMapper.ToObject<T>(json);
		}
		catch (Exception)
		{
			return default(T);
		}
	}

	public static string GetStreamedConfig(string subPath)
	{
		try
		{
			// Same read path as GetStreamedJsonConfig but returns the raw UTF-8 text, with null on
			// a missing file or any exception.
			byte[] bs = androidUtils.CallStatic<byte[]>("loadFromStreamingAssets", subPath);
			if (bs == null)
				return null;
			return System.Text.Encoding.UTF8.GetString(bs);
		}
		catch (Exception)
		{
			return null;
		}
	}

	public static T GetJsonConfig<T>(string content)
	{
		return JsonMapper.ToObject<T>(content);
	}
	public static JsonData QueryNativeConfig(string query)
	{
		return null;
	}

	public static bool IsFileStreamed(string subpath)
	{
		return androidUtils.CallStatic<bool>("existInStreamingAssets", subpath);
	}

	/// <summary>
	/// 刷新相册
	/// </summary>
	public static void FlushPhotoAlbum(string photoPath)
	{
		androidUtils.CallStatic("flushPhotoAlbum", photoPath);
	}


	/// <summary>
	/// 设置或恢复屏幕亮度
	/// </summary>
	/// <param name="bReset">reset:true-恢复屏幕亮度；false-设置屏幕亮度为255</param>
	public static void SetScreenBrightness(bool bReset)
	{
		androidUtils.CallStatic("setScreenBrightness", bReset);
	}

	/// <summary>
	/// 取外存可用空间
	/// </summary>
	/// <returns>外存可用空间</returns>
	public static ulong GetStorageAvailaleSize()
	{
		// The Java long is cast to ulong.
		return (ulong)androidUtils.CallStatic<long>("getStorageAvailaleSize");
	}


	/// <summary>
	/// 取设备剩余电池电量
	/// </summary>
	/// <returns>剩余电池电量%, 取值[0, 1] </returns>
	public static float GetBatteryLevel()
	{
		return androidUtils.CallStatic<float>("getBatteryLevel");
	}

	/// <summary>
	/// 取当前可用的内存,单位MB
	/// </summary>
	/// <returns>当前可用内存</returns>
	public static float GetAvailMemory()
	{
		// Converts bytes to MB by dividing by 1024², so 2147483648 bytes gives 2048.
		return (float)androidUtils.CallStatic<long>("getAvailMemory") / Mathf.Pow(1024, 2);
	}
	/// <summary>
	/// 取总内存
	/// </summary>
	/// <returns>总内存</returns>
	public static float GetTotalMemory()
	{
		return (float)androidUtils.CallStatic<long>("getTotalMemory") / Mathf.Pow(1024, 2);
	}

	public static float GetAppMemory()
	{
		return (float)androidUtils.CallStatic<long>("getAppMemory") / Mathf.Pow(1024, 2);
	}

	public static int GetGLESVersion()
	{
		return androidUtils.CallStatic<int>("getGLESVersion");
	}

	void Update()
	{
		// Accumulates frame time until three seconds have passed, so reachability is compared
		// about every three seconds and not every frame.
		if (checkStamp < 3)
		{
			checkStamp += Time.deltaTime;
			return;
		}
		checkStamp = 0;
		if (networkReachability != lastNetState)
		{
			lastNetState = networkReachability;
			if (onNetworkReachabilityChange != null)
				onNetworkReachabilityChange();
		}
	}

	public static void CheckEnoughMemory(bool bBeforeUpdate, Action callBack)
	{
		bool bContinue = true;
		var availMemory = GetAvailMemory();
		var appMemory = GetAppMemory();
		var totalMemory = GetTotalMemory();
		var glesVersion = GetGLESVersion();
		Debug.LogFormat("Current Memory:{0}MB, GLESVersion:{1:X}, Total Memory:{2}MB, App Memory:{3}MB", availMemory, glesVersion, totalMemory, appMemory);
		// The check runs only when the config enables it and total memory is under 1536 MB.
		// Otherwise the result stays true and only a skip reason is logged.
		if (Config.bLimitMemory && totalMemory < 1024 + 512)
		{
			var guiUI = Instance.Get<GuideUI>();

			long requireMem;
			// The required free MB depends on glesVersion and on whether the check runs before or
			// after the update. Below 0x00030000 it is 360 before the update and 160 after. At or
			// above 0x00030000 it is 200 before and 100 after.
			if (glesVersion < 0x00030000)
			{
				requireMem = bBeforeUpdate ? 360 : 160;
			}
			else
			{
				requireMem = bBeforeUpdate ? 200 : 100;
			}
			{
				Debug.LogErrorFormat("Memory not enough {0} update, Memory:{1}MB, GLESVersion:{2:X}", bBeforeUpdate ? "before" : "after", availMemory, glesVersion);

				// Free memory plus the app's own usage is compared to the requirement. For
				// example, 200 + 150 = 350 is at most 360, so the check fails before the update on
				// the lower GLES branch.
				if (availMemory + appMemory <= requireMem)
				{
					if (guiUI != null)
					{
						// Debug builds offer exit or skip, and skip runs callBack. Release builds
						// offer only exit. The guide UI is used when present, otherwise
						// SystemPrompt.
						if (Debug.isDebugBuild)
						{
							var content = string.Format("{0}\n AvailMemory:{1} MB, AppMemory:{2} MB, GLESVersion:{3:X}", Config.GetUdpateLangage("LessFreeMemory"), availMemory, appMemory, glesVersion);
							guiUI.ShowMsgBox((int)MsgBtnType.OPTIONAL, content, Config.GetUdpateLangage("ExitBtn"), Config.GetUdpateLangage("SkipBtn"), () => Application.Quit(), callBack);
						}
						else
						{
							guiUI.ShowMsgBox((int)MsgBtnType.FORCE, Config.GetUdpateLangage("LessFreeMemory"), Config.GetUdpateLangage("ExitBtn"), null, () => Application.Quit(), null);
						}
						Debug.LogFormat("{0}\n AvailMemory:{1} MB, AppMemory:{2} MB, GLESVersion:{3:X}", Config.GetUdpateLangage("LessFreeMemory"), availMemory, appMemory, glesVersion);
					}
					else
					{
						if (Debug.isDebugBuild)
						{
							var content = string.Format("{0}\n AvailMemory:{1} MB, AppMemory:{2} MB, GLESVersion:{3:X}", Config.GetUdpateLangage("LessFreeMemory"), availMemory, appMemory, glesVersion);

							SystemPrompt.ShowMsgBox(string.Empty, content, PromptType.Style.CANCEL_OK, delegate (PromptType data)
							{
								Application.Quit();
							}, callBack, null, null, Config.GetUdpateLangage("ExitBtn"), Config.GetUdpateLangage("SkipBtn"));
						}
						else
						{
							SystemPrompt.ShowMsgBox(string.Empty, Config.GetUdpateLangage("LessFreeMemory"), PromptType.Style.OK, delegate (PromptType data)
							{
								Application.Quit();
							}, null, null, null, Config.GetUdpateLangage("ExitBtn"));
						}
						Debug.LogFormat("{0}\n AvailMemory:{1} MB, AppMemory:{2} MB, GLESVersion:{3:X}", Config.GetUdpateLangage("LessFreeMemory"), availMemory, appMemory, glesVersion);
					}
					// Because bContinue is false, the call at the end skips callBack, so it can
					// only run through the debug skip button.
					bContinue = false;
				}
				Debug.LogFormat("Memory Check result is {0}!", bContinue);
			}
		}
		else
		{
			Debug.LogFormat("Skip limit memory, {0}", Config.bLimitMemory ? "total memory is enough!" : "config is disabled!");
		}

		// The device and memory report is posted on every call, whether the check ran or was
		// skipped, and before callBack.
		var paramDict = new Dictionary<string, string>();
		paramDict.Add("IsEnoughMemory", bContinue.ToString());
		paramDict.Add("AvailMemory", string.Format("{0} MB", availMemory));
		paramDict.Add("AppMemory", string.Format("{0} MB", appMemory));
		paramDict.Add("GLESVersion", string.Format("{0:X}", glesVersion));
		paramDict.Add("MacAddress", Config.GetMacAddress());
		paramDict.Add("DeviceUniqueIdentifier", SystemInfo.deviceUniqueIdentifier);
		paramDict.Add("DeviceModel", SystemInfo.deviceModel);
		paramDict.Add("OperatingSystem", SystemInfo.operatingSystem);
		paramDict.Add("BundleIdentifier", Application.bundleIdentifier);
		LoginLogicLog.GetInstance().PostToShenCe(LoginLogicLog.LogType.LimitMemory, paramDict);

		if (bContinue && callBack != null)
			callBack();
	}
	public void SetPickImgBytes(string picInfo)
	{
		// Invalid base64 throws here. LoadImage resizes the texture to the decoded image, so 80×80
		// is only its initial size.
		byte[] bs = System.Convert.FromBase64String(picInfo);
		Texture2D tex = new Texture2D(80, 80);
		tex.LoadImage(bs);
		Debug.Log("pic got success!");
		// The texture is shown only when the head-icon panel script is found. Otherwise an error
		// is logged and the texture is not used.
		var chp = UIManager.GetPanelScript<ChangeHeadIconPanel>();
		if (chp != null)
		{
			Debug.Log("setting pic");
			chp.ShowImage(tex);
		}
		else
		{
			Debug.LogError("chp is null");
		}
	}



	#endregion

}
