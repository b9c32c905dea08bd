/*
 * Fetches files one after another with WWW from a queue that Awake starts draining in a
 * never-ending coroutine. Each finished request goes to either the error or the loaded callback
 * and is then disposed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameLoader : MonoBehaviour 
{
	public class LoadInfo
	{
		public string strFileInfo;
		public OnFileLoaded monLoad;
		public OnFileError monError;
	}
	
	public delegate void OnFileLoaded(WWW www);
	public delegate void OnFileError(WWW www);
	public delegate void OnFileProcess(WWW www);
	
	private const string HTTP = "http:";
	
	Queue<LoadInfo> mLoadQueue = new Queue<LoadInfo>();
	
	void Awake()
	{
		StartCoroutine(DownloadFile());
	}
	
	public void AddLoadTask(string strFilePath, OnFileLoaded onLoaded, OnFileError onError)
	{
		LoadInfo info = new LoadInfo();
		info.strFileInfo = strFilePath;
		info.monLoad = onLoaded;
		info.monError = onError;
		mLoadQueue.Enqueue(info);
	}
	
	IEnumerator DownloadFile()
	{
		while (true)
		{
			if (mLoadQueue.Count > 0)
			{
				LoadInfo info = mLoadQueue.Dequeue();

				// Only http addresses get the query suffix from FileUtils.GetHttpReqPlus.
				if(info.strFileInfo.StartsWith(HTTP))
				{
					info.strFileInfo = info.strFileInfo + "?p="+FileUtils.GetHttpReqPlus();
				}

				WWW www = new WWW(info.strFileInfo);
				// One request at a time: the next queued file waits until this one finishes.
				yield return www;

				if (!string.IsNullOrEmpty(www.error))
				{
					if (info.monError != null)
					{
						info.monError(www);
					}
				}
				else
				{
					if (info.monLoad != null)
					{
						info.monLoad(www);
					}
				}
				// Disposed right after the callback returns, so callbacks must read the data
				// before returning.
				www.Dispose();
			}
			yield return null;
		}
	}
}
