/*
 * Runs the network and file work for head icons as coroutines on one MonoBehaviour. On start it
 * rebuilds HttpManager.localHeadIcon from the saved .png files. Each frame it starts one download
 * from HttpManager.downloadQueue when none is running, guarded by the downloading flag. A download
 * takes two requests: a form POST that returns a picture URL as text, then a GET of that URL whose
 * bytes are cached and passed to OnSuccess. Uploads, reports and local file reads start on demand
 * and run alongside the queue.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;

public class HttpTools : MonoBehaviour
{
	/// <summary>
	/// StartDownload sets this, and Download clears it once the whole chain ends, so at most one
	/// queued request is in flight.
	/// </summary>
	private bool downloading;
	/// <summary>
	/// Server id of the request in progress. StartDownload stores it, and DownLoadPic reads it to
	/// name the cache file.
	/// </summary>
	private int downloadServerId;

	private void Start() {
		string folderPath = HttpManager.GenerateSavePath();
		if (Directory.Exists(folderPath)) {
			DirectoryInfo folder = new DirectoryInfo(folderPath);
			FileInfo[] fileList = folder.GetFiles("*.png", SearchOption.TopDirectoryOnly);
			foreach (var file in fileList) {
				// The name before the first dot is decoded with ToMyString, so the keys are the
				// decoded text rather than the hex file name.
				var keyName = HttpManager.ToMyString(file.Name.Split('.')[0]);
				if (HttpManager.localHeadIcon != null) {
					HttpManager.localHeadIcon[keyName] = file.FullName;
				}
			}
		}
	}

	private void Update() {
		// StartCoroutine runs Download up to its first yield at once, which sets downloading
		// before the next frame checks again.
		if (HttpManager.downloadQueue.Count > 0 && !downloading) {
			StartCoroutine(Download());
		}
	}

	public void UploadPic(string playerName, string url, byte[] data, int serverId, string uid, Action UpSuccess, Action UpFail) {
		StartCoroutine(StartUpload(playerName, url, data, serverId, uid, UpSuccess, UpFail));
	}

	public void GetLocalPic(string filePath, Action<byte[]> OnSuccess) {
		StartCoroutine(LoadLocalPic(filePath, OnSuccess));
	}

	public void ReportPic(string playerName, string otherName, int serveerId) {
        string url = Config.mstrHeadReportPicUrl;
		StartCoroutine(ReportHeadPic(playerName, otherName, serveerId, url));
	}
	
	private IEnumerator StartUpload(string playerName, string url, byte[] data, int serverId, string uid, Action UpSuccess, Action UpFail) {
		//0代表成功，1代表超时，2代表error
		int result = 0;

		WWWForm form = new WWWForm();
		form.AddField("roleName", playerName);
		form.AddField("serverId", serverId);
		form.AddField("roleId", uid);
		if (data != null) {
			form.AddBinaryData("file", data);
		}

		// The form is sent as a POST, and the server must answer with the exact text "true" for
		// success.
		WWW www = new WWW(url, form);

		float timeOut = 20;
		float timeNow = 0;

		// Time.deltaTime is added every frame, so the limit follows game time. At 60 fps, 20
		// seconds is about 1200 frames.
		while (!www.isDone && timeNow < timeOut) {
			yield return null;
			timeNow += Time.deltaTime;
		}

		if (timeNow >= timeOut) {
			Debug.LogErrorFormat("upload picture failed, timeout!, url={0}", url);
			result = 1;
		}

		// This check runs after the timeout check, so an error or an unexpected reply changes
		// result 1 into 2.
		if (!string.IsNullOrEmpty(www.error) || www.text != "true") {
			Debug.LogErrorFormat("upload picture failed, error!, error={0}, text={1}", www.error, www.text);
			result = 2;
		}

		switch (result) {
			case 0:
				if (data != null) {
					// On success, the uploaded bytes are cached locally under the encoded name.
					HttpManager.AddHeadIconCache(HttpManager.GetFinalFileName(playerName, serverId), data);
				}
				if (UpSuccess != null) {
					UpSuccess();
				}
				www.Dispose();
				break;
			case 1:
				if (UpFail != null) {
					UpFail();
				}
				break;
			case 2:
				if (UpFail != null) {
					UpFail();
				}
				www.Dispose();
				break;
		}
	}
	
	private IEnumerator Download() {
		//先从队列中获取头一个数据
		HttpInfo info = HttpManager.downloadQueue.Peek();
		HttpManager.downloadQueue.Dequeue();
		info.url = Config.mstrHeadDownloadPicUrl;

		yield return StartCoroutine(StartDownload(info.playerName, info.serverId, info.url, info.OnSuccess, info.OnFail));

		downloading = false;
	}

	private IEnumerator StartDownload(string playerName, int serverId, string url, Action<byte[]> OnSuccess, Action OnFail) {
		downloading = true;

		//0代表成功，1代表超时，2代表error
		int result = 0;

		WWWForm form = new WWWForm();
		form.AddField("roleName", playerName);
		form.AddField("serverId", serverId);

		WWW www = new WWW(url, form);

		// The URL lookup gets a 5 second limit, shorter than the 20 seconds allowed for the image
		// transfer.
		float timeOut = 5;
		float timeNow = 0;

		while (!www.isDone && timeNow < timeOut) {
			yield return null;
			timeNow += Time.deltaTime;
		}

		if (timeNow >= timeOut) {
			Debug.LogErrorFormat("get picture url failed, timeout!, url={0}", url);
			result = 1;
		}

		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogErrorFormat("get picture url failed, error!, error={0}, url={1}", www.error, url);
			result = 2;
		}

		switch (result) {
			case 0:
				// This reply removes any cached copy for the player and runs the fallback
				// callback.
				if (www.text == "Please_upload_your_avatar_first") {
					HttpManager.DeleteHeadIconCache(HttpManager.GetFinalFileName(playerName, serverId));
					if (OnFail != null) {
						OnFail();
					}
				} else {
					string picUrl = www.text;
					downloadServerId = serverId;
					// Waiting here keeps downloading true until the image itself has arrived or
					// failed.
					yield return StartCoroutine(DownLoadPic(playerName, picUrl, OnSuccess, OnFail));
				}
				www.Dispose();
				break;
			case 1:
				if (OnFail != null) {
					OnFail();
				}
				break;
			case 2:
				www.Dispose();
				if (OnFail != null) {
					OnFail();
				}
				break;
		}
	}

	private IEnumerator DownLoadPic(string playerName, string url, Action<byte[]> OnSuccess, Action OnFail) {
		//0代表成功，1代表超时，2代表error
		int result = 0;

		WWW www = new WWW(url);

		float timeOut = 20;
		float timeNow = 0;

		while (!www.isDone && timeNow < timeOut) {
			yield return null;
			timeNow += Time.deltaTime;
		}

		if (timeNow >= timeOut) {
			Debug.LogErrorFormat("download picture failed, timeout!, url={0}", url);
			result = 1;
		}

		if (!string.IsNullOrEmpty(www.error)) {
			Debug.LogErrorFormat("download picture failed, error!, error={0}, url={1}", www.error, url);
			result = 2;
		}

		switch (result) {
			case 0:
				// The result counts as a failure unless at least one side of the decoded texture
				// is 80 pixels.
				if (www.texture.width != 80 && www.texture.height != 80) {
					if (OnFail != null) {
						OnFail();
					}
					Debug.LogErrorFormat("WWW success,picture error!");
				} else {
					// The cache name uses the serverId of the request.
					HttpManager.AddHeadIconCache(HttpManager.GetFinalFileName(playerName, downloadServerId), www.bytes);
					if (OnSuccess != null) {
						OnSuccess(www.bytes);
					}
				}

				www.Dispose();
				break;
			case 1:
				if (OnFail != null) {
					OnFail();
				}
				break;
			case 2:
				www.Dispose();
				if (OnFail != null) {
					OnFail();
				}
				break;
		}
	}

	private IEnumerator LoadLocalPic(string filePath, Action<byte[]> OnSuccess) {
		// The file is read synchronously. Yielding the array just waits one frame before OnSuccess
		// runs.
		byte[] data = File.ReadAllBytes(filePath);
		yield return data;

		if (OnSuccess != null) {
			OnSuccess(data);
		}
	}

	private IEnumerator ReportHeadPic(string playerName, string otherName, int serverId, string url) {
		WWWForm form = new WWWForm();
		form.AddField("roleName", playerName);
		form.AddField("reportPer", otherName);
		form.AddField("serverId", serverId);

		WWW www = new WWW(url, form);
		// The reply is awaited but never read, and no callback reports the outcome.
		yield return www;
	}
}
