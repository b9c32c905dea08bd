/*
 * Tracks how far the client's downloadable content has been fetched, as a level stored in
 * PlayerPrefs, and downloads the bundles of the next level in a coroutine. Awake,
 * OnRoleLevelChange and each completed level call CheckAndUpdate, which stops once the stored
 * level reaches the version list's maxDLCLevel. Otherwise SetupDownload builds or reuses
 * currentDLCTask, picks its priority from how close the role level is to the stored level, and
 * hands it to ActiveDownload, which drives it through an AssetDownloader component. Static events
 * report progress, state changes and finished levels. A separate repair path downloads single
 * bundles on demand and runs the callbacks queued for each one once it succeeds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class DLCManager : MonoBehaviour
{
	/// <summary>
	/// How many role levels before the stored DLC level the task is already marked Necessory
	/// instead of Silence; e.g. with stored level 20, roles from level 16 upward get Necessory
	/// priority.
	/// </summary>
	public const int DLC_PROMPT_LEVEL_BEFORE = 4;

	public enum DLC_PRIORITY
	{
		UNNECESSARY = 0,
		SILENT = 1,
		REMIND = 2,
		FORCE = 3,
	};

	/// <summary>
	/// Reported by dlcState: STOP when there is no task, otherwise DOWNLOADING or PAUSE from the
	/// task's downloading flag.
	/// </summary>
	public enum DLC_STATE
	{
		STOP,
		DOWNLOADING,
		PAUSE,
	}

	public delegate void OnDLCProcess(int level, float finished, float total);
	public static event OnDLCProcess onDLCProcess;

	public delegate void OnDLCRemind();
	public delegate void OnDLCForce();
	public delegate void OnDLCFinish(int level);
	public static event OnDLCFinish onDLCFinish;

	public delegate void OnDLCStateChange();
	public static event OnDLCStateChange onDLCStateChange;

	/// <summary>
	/// -2 marks the cached value as not yet read; any value below -1 makes the getter reload it,
	/// and CleanDLCCache resets it to -2.
	/// </summary>
	static int dlcLevel = -2;
	public static int localDLCLevel
	{
		get{
			if (dlcLevel < -1) {
				// On first run the level from the package config is taken and stored, so later
				// reads come from PlayerPrefs.
				if(!PlayerPrefs.HasKey("DLC_LEVEL")) {
					dlcLevel = Config.packageInfo.dlc;
					PlayerPrefs.SetInt("DLC_LEVEL", dlcLevel);
				} else {
					dlcLevel = PlayerPrefs.GetInt("DLC_LEVEL");
				}
			}
			return dlcLevel;
		}
		set {
			// PlayerPrefs is written only when the value actually changes.
			if(dlcLevel != value) {
				dlcLevel = value;
				PlayerPrefs.SetInt("DLC_LEVEL", value);
			}
		}
	}

	public static DLCManager instance
	{
		get;
		private set;
	}

	/// <summary>
	/// Pending DLC download; it is null when nothing is queued and is reset to null after each
	/// completed level, so SetupDownload builds a fresh one.
	/// </summary>
	public AssetDownloader.DownloadTask currentDLCTask = null;
	public static bool enableBundleRepair = true;

	// Use this for initialization
	void Awake()
	{
		instance = this;
		enableBundleRepair = !Config.disableAssetRepair;
		CheckAndUpdate(GetRoleLevel());
	}

	void OnDestory()
	{
		instance = null;
	}

	void OnApplicationQuit()
	{
	}

	public static void CheckAndUpdate(int roleLevel = -1)
	{
		// Also returns when no instance exists, because IsClientDLCCompleted reports true in that
		// case.
		if (IsClientDLCCompleted())
			return;

		if (instance != null) {

			if (roleLevel < 0)
				roleLevel = GetRoleLevel ();
			
			instance.StartDownload(roleLevel);
		}
	}

	public static void CancelUpdate()
	{
		// Cancelling only sets the controller; the task object is kept, so a later CheckAndUpdate
		// reuses it instead of rescanning assets.
		if (instance != null && instance.currentDLCTask != null)
			instance.currentDLCTask.controller = AssetDownloader.DownloadController.Cancel;
	}

	public static bool IsClientDLCCompleted()
	{
		if (instance == null)
			return true;
		
		// Complete once the stored level has reached the highest DLC level in the resource version
		// list.
		return localDLCLevel >= BundleManager.mResourceVersionList.maxDLCLevel;
	}

	public static bool CanRoleContinueGame(int roleLv = -1)
	{
		if (IsClientDLCCompleted ())
			return true;
		// A role may keep playing while its level is below the stored DLC level; e.g. stored level
		// 10 allows roles up to level 9.
		return (roleLv < 0 ? GetRoleLevel() : roleLv) < localDLCLevel;
	}

	static int GetRoleLevel()
	{
		if (ObjectManager.mRole == null)
			return 0;
		return ObjectManager.mRole.mLevel;
	}

	public static void CleanDLCState(AssetDownloader.UserNetworkAuthorization authorization)
	{
		// Stores the user's network choice and clears the controller, which lets the cellular
		// check in SetupDownload allow the task to start.
		if (instance != null && instance.currentDLCTask != null) {
			instance.currentDLCTask.netAuthorization = authorization;
			instance.currentDLCTask.controller = AssetDownloader.DownloadController.None;
		}
	}

	public static DLC_STATE dlcState
	{
		get {
			if (instance == null || instance.currentDLCTask == null)
				return DLC_STATE.STOP;
			return instance.currentDLCTask.downloading ? DLC_STATE.DOWNLOADING : DLC_STATE.PAUSE;
		}
	}

	void StartDownload(int roleLevel)
	{
		if (instance != null) {
			StartCoroutine (SetupDownload (roleLevel));
		}
	}

	IEnumerator SetupDownload(int roleLevel)
	{
		int level = -1;
		int ldlc = localDLCLevel;
		// Picks the first listed DLC level greater than the stored level; e.g. stored 10 with
		// levels {10, 20, 30} gives 20. If none is greater, level stays -1.
		foreach(int lv in BundleManager.mResourceVersionList.dlcLevels) {
			if (ldlc >= lv)
				continue;
			level = lv;
			break;
		}
		// A negative stored level ends setup without creating a task.
		if (ldlc < 0)
			yield break;

		if (currentDLCTask == null) {
			float rest = 0.025f;
			float tstamp = Time.time;
			currentDLCTask = new AssetDownloader.DownloadTask ();
			currentDLCTask.tag = level;
			currentDLCTask.maxDLingSize = Mathf.Max (SystemSetting.multiThreadNum, 1);
			// Queues each asset of that level that is neither streamed nor cached, plus any asset
			// whose .ing file exists on disk whatever its level; its target directory is created
			// first.
			foreach (var vi in BundleManager.mResourceVersionList.name2assets.Values) {
				if ((vi.DLC == level && BundleManager.IsBundleStreamedOrCached (vi.Path) < 0) || System.IO.File.Exists (Config.GetLocalABPath (vi.Path + ".ing"))) {
					FileUtils.CreateDir (Path.GetDirectoryName (Config.GetLocalABPath (vi.Path)));
					currentDLCTask.AddTask (vi);
				}
				// Yields a frame whenever 0.025 seconds of game time pass during the scan,
				// spreading a large asset list over several frames.
				if (tstamp + rest < Time.time) {
					yield return null;
					tstamp = Time.time;
				}
			}
			// downloaded
			if (currentDLCTask.todoQueue.Count == 0) {
				// Nothing to fetch, so the level is treated as complete at once.
				OnDownloadComplete (level);
				yield break;
			}
		}

		// A role at or above the stored level cannot continue (see CanRoleContinueGame), so the
		// task is Necessory and the download panel is shown.
		if (roleLevel >= ldlc) {
			currentDLCTask.priority = AssetDownloader.DownloadPriority.Necessory;
			if (PlatformUtils.networkReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
				DownloadPanel.Show(true);
			} else if (PlatformUtils.networkReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
				// On cellular data an idle task stops here unless the user allowed cellular and
				// the controller is None, as CleanDLCState sets it; the panel is shown either way.
				if (!currentDLCTask.downloading && (currentDLCTask.netAuthorization != AssetDownloader.UserNetworkAuthorization.Cellular || currentDLCTask.controller != AssetDownloader.DownloadController.None)) {
					DownloadPanel.Show(true);
					yield break;
				} else {
					DownloadPanel.Show(true);
				}
			}
		} else if (roleLevel >= ldlc - DLC_PROMPT_LEVEL_BEFORE) {
			// Within DLC_PROMPT_LEVEL_BEFORE levels the task is Necessory but starts without
			// showing the panel.
			currentDLCTask.priority = AssetDownloader.DownloadPriority.Necessory;
		} else {
			// Far from the limit the task downloads silently, and only over LAN unless cellular
			// was authorised.
			currentDLCTask.priority = AssetDownloader.DownloadPriority.Silence;

			if (currentDLCTask.netAuthorization != AssetDownloader.UserNetworkAuthorization.Cellular
				&& PlatformUtils.networkReachability != NetworkReachability.ReachableViaLocalAreaNetwork) 
				yield break;
		}

		StartCoroutine (ActiveDownload ());
	}

	IEnumerator ActiveDownload()
	{
		if (currentDLCTask == null)
			yield break;

		// Prevents a second driver coroutine for a task that is already running.
		if (currentDLCTask.downloading)
			yield break;

		LogSystem.Log ("===> Start DLC :" + currentDLCTask.tag + " Download Task: size " + (currentDLCTask.totalSize / 1024f / 1024f).ToString("0.00") + " Mb");

		AssetDownloader downloader = GetComponent<AssetDownloader> ();
		if (downloader == null)
			downloader = gameObject.AddComponent<AssetDownloader> ();

		// Set by onFinish: 0 while running, 1 on success, -1 on error; the wait loop below polls
		// it each frame.
		int ctrl = 0;
		currentDLCTask.onProcess = (float finish, float total) => {
			if (instance != null && onDLCProcess != null)
				onDLCProcess((int)currentDLCTask.tag, finish, total);
		};
		currentDLCTask.onFinish = ()=> {
			if (currentDLCTask.error != AssetDownloader.DLError.None) {
				LogSystem.LogWarning("Error At Download Assets:" + currentDLCTask.errorMsg);
				ctrl = -1;
			} else {
				ctrl = 1;
			}
			currentDLCTask.TransforFailedsTodo();
			if(onDLCStateChange != null)
				onDLCStateChange();
		};
		currentDLCTask.onStart = () => {
			if(onDLCStateChange != null)
				onDLCStateChange();
		};
		do {
			ctrl = 0;
			downloader.StartTask (currentDLCTask);
			if(onDLCStateChange != null)
				onDLCStateChange();
			while(ctrl == 0) {
				yield return null;
			}
			if (ctrl < 0)
				yield break;
		} while(currentDLCTask.todoQueue.Count > 0);

		OnDownloadComplete ((int)currentDLCTask.tag);
	}

	/// <summary>
	/// Sizes are divided by 1024*1024, matching the Mb figure logged in ActiveDownload; with no
	/// task, level is -1 and both sizes are 1.
	/// </summary>
	public static void GetCurrentDLCProcess(out int level, out float finishSize, out float totalSize)
	{
		level = -1;
		finishSize = 1;
		totalSize = 1;
		if (instance != null && instance.currentDLCTask != null) {
			level = (int)instance.currentDLCTask.tag;
			finishSize = instance.currentDLCTask.finishedSize/(1024.0f*1024.0f);
			UnityEngine.Debug.Log("290:" + instance.currentDLCTask.finishedSize);
			totalSize = instance.currentDLCTask.totalSize/(1024.0f*1024.0f);
		}
	}

	public static void OnRoleLevelChange(int roleLevel)
	{
		CheckAndUpdate (roleLevel);
	}

	void OnDownloadComplete(int level)
	{
		LogSystem.Log("========> On DLC Download Complete level:" + level);
		// Storing the level before CheckAndUpdate lets that call move on to the next level, or
		// stop when the maximum is reached.
		localDLCLevel = level;
		if(instance != null) {
			if(onDLCStateChange != null)
				onDLCStateChange();
			if(onDLCFinish != null)
				onDLCFinish(level);
			currentDLCTask = null;
		}

		CheckAndUpdate (GetRoleLevel ());
	}

	public static void CleanDLCCache()
	{
		if (Application.isPlaying) {
			LogSystem.Log("Clean DLC Cache level: " + PlayerPrefs.GetInt("DLC_LEVEL", -1));
			PlayerPrefs.DeleteKey("DLC_LEVEL");
			// Forces the next localDLCLevel read to reload from the package config.
			dlcLevel = -2;
		}
	}

	public AssetDownloader.DownloadTask currentRepairTask = null;
	/// <summary>
	/// Maps a bundle name to the callbacks waiting for its repair; a name is present only while its
	/// repair is pending.
	/// </summary>
	public Dictionary<string, List<Action>> repairing = null;
	/// <summary>
	/// Returns false when repair is disabled or no instance exists, in which case onFinish is never
	/// called.
	/// </summary>
	public static bool RepairBundle(string bundleName, Action onFinish) {
		if (instance == null || !enableBundleRepair)
			return false;
		instance.DownloadBundleInternal (bundleName, onFinish);
		return true;
	}

	void DownloadBundleInternal(string bundleName, Action onFinish) {
		VersionAssetData vi;
		BundleManager.mResourceVersionList.name2assets.TryGetValue (bundleName, out vi);
		if (vi == null)
			return;
		if (repairing == null)
			repairing = new Dictionary<string, List<Action>> ();

		List<Action> onRepairFinish;
		// A second request for a bundle already being repaired only adds its callback, so the
		// bundle is queued once.
		if (!repairing.TryGetValue (bundleName, out onRepairFinish)) {
			onRepairFinish = new List<Action> ();
			repairing.Add (bundleName, onRepairFinish);
			onRepairFinish.Add (onFinish);

		} else {
			onRepairFinish.Add (onFinish);
			return;
		}
		LogSystem.Log ("==> Enqueue bundle repair queue:" + bundleName);
		if (currentRepairTask == null) {
			currentRepairTask = new AssetDownloader.DownloadTask ();
			// Repairs are allowed on cellular data and get Required priority.
			currentRepairTask.netAuthorization = AssetDownloader.UserNetworkAuthorization.Cellular;
			currentRepairTask.priority = AssetDownloader.DownloadPriority.Required;
			currentRepairTask.maxDLingSize = Mathf.Max (SystemSetting.multiThreadNum, 1);
		}
		FileUtils.CreateDir (Path.GetDirectoryName (Config.GetLocalABPath (vi.Path)));
		currentRepairTask.AddTask (vi);
		if (!currentRepairTask.downloading) {
			StartCoroutine (ContinueRepairTask());
		}
	}

	IEnumerator ContinueRepairTask()
	{
		if (currentRepairTask == null || currentRepairTask.downloading)
			yield break;
		LogSystem.Log ("===> Start Repair Bundles Task: size " + (currentRepairTask.totalSize / 1024f / 1024f).ToString("0.00") + " Mb");
		int ctrl = 0;
		currentRepairTask.onFinish = ()=> {
			if (currentRepairTask.error != AssetDownloader.DLError.None) {
				LogSystem.LogWarning("===> Repair Error At Download Assets:" + currentRepairTask.errorMsg);
				ctrl = -1;
				foreach(var t in currentRepairTask.todoQueue) {
					OnRepairDownloadFinishOne(false, t);
				}
			} else {
				LogSystem.Log("Repair Completed!");
				ctrl = 1;
			}
		};
		currentRepairTask.onFinishOne = OnRepairDownloadFinishOne;

		AssetDownloader downloader = GetComponent<AssetDownloader> ();
		if (downloader == null)
			downloader = gameObject.AddComponent<AssetDownloader> ();
		downloader.StartTask (currentRepairTask);

		while(ctrl == 0) {
			yield return null;
		}
	}

	/// <summary>
	/// On success every waiting callback runs, each guarded so one exception does not stop the
	/// rest; in both cases the entry is removed so a later request can queue the bundle again.
	/// </summary>
	void OnRepairDownloadFinishOne (bool succ, VersionAssetData vad) {
		LogSystem.Log("===> Repair Bundles : " + vad.Name + " succ:" + succ);

		List<Action> onRepairFinish;
		if(repairing.TryGetValue(vad.Name, out onRepairFinish)) {
			if(succ) {
				foreach(var onFinish in onRepairFinish) {
					try {
						onFinish();
					} catch (Exception e) {
						LogSystem.LogWarning("==> Repaired bundle:" + vad.Name + " callback: " + onFinish + " failed:" + e);
					}
				}
			}
			repairing.Remove(vad.Name);
		}
	}
}
