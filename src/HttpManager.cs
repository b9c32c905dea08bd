/*
 * Keeps player head icons in two caches, image bytes in memory and saved file paths on disk, and
 * feeds a bounded queue of download requests that HttpTools works through each frame.
 * SetPlayerHeadIcon and AddHeadIconDownload answer from memory first, then from a saved file, and
 * only then queue a network fetch. Saved files are named by hex-encoding text with ToSixteen so
 * that any characters can be used in a file name, and ToMyString turns those names back when the
 * folder is scanned. Upload and report calls go straight to the HttpTools component and run there
 * as coroutines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class HttpManager
{
	public const float HeadIconSizeWidth = 80f;
	public const float HeadIconSizeHeight = 80f;

	/// <summary>
	/// Maps a key to the full path of a saved .png. HttpTools.Start fills it from the save folder,
	/// and AddHeadIconCache adds to it.
	/// </summary>
	public static Dictionary<string, string> localHeadIcon = new Dictionary<string, string>();
	/// <summary>
	/// Image bytes held in memory under the key given to AddHeadIconCache. AddHeadIconDownload
	/// checks this map before anything else.
	/// </summary>
	public static Dictionary<string, byte[]> headIconDic = new Dictionary<string, byte[]>();
	public static Queue<HttpInfo> downloadQueue = new Queue<HttpInfo>();
	public static int maxDownload = 50;      //防止泄漏,下载队列最大值

	public static void UploadHeadIcon(string playerName, byte[] data, int serverId, string uid, Action UpSuccess, Action UpFail = null) {
		HttpTools tool = Instance.Get<HttpTools>();
		// When no HttpTools component is registered, the call returns quietly and neither callback
		// runs.
		if (tool == null) {
			return;
		}
        string url = Config.mstrHeadUploadPicUrl;
		tool.UploadPic(playerName, url, data, serverId, uid, UpSuccess, UpFail);
	}

	public static void AddHeadIconDownload(HttpInfo info, bool check = true) {
		if (info == null) {
			return;
		}

		// With check set, memory is tried before disk and disk before the network. With check
		// cleared, both caches are skipped and the request is queued whenever there is room.
		if (check) {
			if (headIconDic != null && headIconDic.ContainsKey(info.playerName)) {
				if (info.OnSuccess != null) {
					info.OnSuccess(headIconDic[info.playerName]);	
				}
			} else if (localHeadIcon.ContainsKey(info.playerName)) {
					string filePath = localHeadIcon[info.playerName];
					HttpTools tools = Instance.Get<HttpTools>();
					if (tools != null && info.OnSuccess != null) {
						// The file is read and OnSuccess is called through a coroutine, so unlike
						// the memory hit, this answer does not arrive during this call.
						tools.GetLocalPic(filePath, info.OnSuccess);
					}
			} else if (downloadQueue.Count < maxDownload) {
				downloadQueue.Enqueue(info);
			}
		} else {
			if (downloadQueue.Count < maxDownload) {
				downloadQueue.Enqueue(info);
			}
		}
	}

	public static void AddHeadIconCache(string fileName, byte[] data) {
		string folderPath = GenerateSavePath();

		// The folder path ends in a slash, so the name is appended directly. An existing file with
		// the same name is overwritten.
		string finalpath = folderPath + fileName + ".png";
		File.WriteAllBytes(finalpath, data);

		if (headIconDic == null) {
			return;
		}
		headIconDic[fileName] = data;
		if (localHeadIcon == null) {
			return;
		}
		localHeadIcon[fileName] = finalpath;
	}

	public static void DeleteHeadIconCache(string fileName) {
		if (headIconDic != null && headIconDic.ContainsKey(fileName)) {
			headIconDic.Remove(fileName);
		}
		// A missing key is a no-op in both maps. The file is deleted only when its path is known.
		if (localHeadIcon != null && localHeadIcon.ContainsKey(fileName)) {
			string path = localHeadIcon[fileName];
			File.Delete(path);
			localHeadIcon.Remove(fileName);
		}
	}

	public static void ReportHeadIcon(string playerName, string otherName, int serverId) {
		HttpTools tool = Instance.Get<HttpTools>();
		if (tool != null) {
			tool.ReportPic(playerName, otherName, serverId);
		}
	}

	/// <summary>
	/// Android and the non-iOS platforms get a HeadIcons subfolder, created on first use. On iOS,
	/// files go straight into persistentDataPath.
	/// </summary>
	public static string GenerateSavePath() {
		string folderPath = string.Empty;
		if (Application.platform == RuntimePlatform.Android) {
			folderPath = Application.persistentDataPath + "/HeadIcons/";
			if (!Directory.Exists(folderPath)) {
				Directory.CreateDirectory(folderPath);
				Directory.SetCreationTime(folderPath, DateTime.Now);
			}
		} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
			folderPath = Application.persistentDataPath + "/";
		} else {
			folderPath = Application.dataPath + "/HeadIcons/";
			if (!Directory.Exists(folderPath)) {
				Directory.CreateDirectory(folderPath);
				Directory.SetCreationTime(folderPath, DateTime.Now);
			}
		}
		return folderPath;
	}

	public static string GetFinalFileName(string playerName, int serverId) {
		string finalName = string.Empty;
		if (string.IsNullOrEmpty(playerName)) {
			return finalName;
		}
		finalName = ToSixteen(UtilTools.StringBuilder(playerName, "_", serverId));
		return finalName;
	}

	/// <summary>
	/// Writes each UTF-16 char as uppercase hex without padding and joins the results with
	/// underscores, so "Ab_3" becomes "41_62_5F_33". A literal underscore is encoded as 5F, so the
	/// separators stay unambiguous.
	/// </summary>
	public static string ToSixteen(string input) {
		char[] chs = input.ToCharArray();
		string s16 = string.Empty;
		foreach (var v in chs) {
			int charCode = System.Convert.ToInt32(v);
			string res = string.Format("{0:X}", charCode);
			s16 += res.ToString() + "_";
		}
		// Drops the separator added after the last char. GetFinalFileName only calls this with
		// non-empty text.
		s16 = s16.Remove(s16.Length - 1);
		return s16;
	}

	/// <summary>
	/// Reverses ToSixteen: each underscore-separated part is parsed as hex and cast back to a char,
	/// so "41_62" gives "Ab". A part that is not valid hex makes Convert.ToInt32 throw.
	/// </summary>
	public static string ToMyString(string input) {
		string[] chs = input.Split('_');
		string res = string.Empty;
		foreach (var v in chs) {
			int n = System.Convert.ToInt32(v, 16);
			string s = char.ConvertFromUtf32(n);
			char ch = (char)n;
			res += ch;
		}
		return res;
	}

	public static Sprite GetSpriteByBytes(byte[] bytes, RectTransform rect) {
		int width = (int)rect.rect.size.x;
		int height = (int)rect.rect.size.y;

		// LoadImage resizes the texture to the decoded image, so the rect size only sets the
		// starting size. The sprite then covers the whole image with a centred pivot.
		Texture2D tex = new Texture2D(width, height);
		tex.LoadImage(bytes);

		Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));

		return sprite;
	}

	public static void SetHeadIcon(GameObject target, byte[] data) {
		Image img = target.GetComponent<Image>();
		if (img == null) {
			return;
		}

		RectTransform rect = img.GetComponent<RectTransform>();
		if (rect == null) {
			return;
		}

		// Clearing the material makes the Image draw with its default material.
		img.material = null;
		//设置Sprite	
		img.sprite = GetSpriteByBytes(data, rect);
	}

	//用此函数下载需要加载到图片的头像有:玩家，怪物，npc，玩家查看的别人的头像,组队成员
	public static void SetPlayerHeadIcon(string playerName, int playerJob, int playerSex, UGUISprite headIcon, bool check = true) {
		HttpInfo info = new HttpInfo();
		info.playerName = playerName;
		// The server id comes from the current role, not from the icon's owner.
		info.serverId = ObjectManager.mRole.serverID;
		if (headIcon != null) {
			info.OnSuccess = (data) => {
                if (headIcon != null)
                {
				    HttpManager.SetHeadIcon(headIcon.gameObject, data);
                }
			};
			info.OnFail = () => {
				//默认头像设置为之前的
				string spriteName = UtilTools.GetSpriteName(playerJob, playerSex);
				if (!string.IsNullOrEmpty(spriteName) && headIcon != null) {
					headIcon.spriteName = spriteName;
				}
			};
		} else {
			// The request is still queued with no callbacks, so the download runs and, on success,
			// still fills the cache.
			info.OnSuccess = null;
			info.OnFail = null;
		}
		HttpManager.AddHeadIconDownload(info, check);
	}
}

/// <summary>
/// A request record passed through downloadQueue. Download overwrites url with the configured
/// endpoint before it is used.
/// </summary>
public class HttpInfo
{
	public string playerName = string.Empty;
	public int serverId = 0;
	public string url = string.Empty;
	public Action<byte[]> OnSuccess = null;
	public Action OnFail = null;
}
