/*
 * Downloads a list of version assets with Unity's WWW, up to three at a time, checks each against
 * its stored MD5 and writes valid ones under the local bundle root. AddTaskQueue accepts one list
 * at a time, sums its sizes and starts the Run coroutine. Each frame Run moves at most one asset
 * into the active list, updates the loading and loaded sizes, and reports progress, completion or
 * the first error through the caller's delegates. An error or StopTask sets mbQuit, which ends
 * Run; Clear resets all state so a new list can be added.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using System.IO;

public class GameDownLoader : MonoBehaviour {

	private string mstrResoureRootPath = string.Empty;
	private List<DowloadNode> mDownloadQueue = new List<DowloadNode>();
	private bool mbQuit = false;
	private bool mbError = false;

	private int miLoadingSize = 0;
	private int miLoadedSize = 0;
	private int miTotalSize = 0;

	
	/// <summary>
	/// Upper bound on concurrent WWW requests held in mDownloadQueue.
	/// </summary>
	private int miMaxDownloader = 3;

	private List<VersionAssetData> mTaskQueue = null;

	public delegate void OnTaskCompleted(bool bWrite);
	public delegate void OnTaskProgress(int uLoad, int uTotal);
	public delegate void OnTaskError(object oTask);

	private OnTaskCompleted monTaskCompleted = null;
	private OnTaskProgress monTaskProgress = null;
	private OnTaskError monTaskError = null;

	public class DowloadNode
	{
		public VersionAssetData vaData = null;
		public WWW www = null;
	}




	public void Start()
	{

	}

	public void Clear()
	{
		StopAllCoroutines();
		mbQuit = false;
		mbError = false;
		miLoadingSize = 0;
		miLoadedSize = 0;
		miTotalSize = 0;
		mstrResoureRootPath = string.Empty;
		mTaskQueue = null;
		mDownloadQueue.Clear();
		monTaskCompleted = null;
		monTaskProgress = null;
		monTaskError = null;
	}

	
	public bool AddTaskQueue(List<VersionAssetData> taskQueue, string strRootPath, OnTaskCompleted onTaskCompleted, OnTaskProgress onTaskProgress, OnTaskError onTaskError)
	{
		if( taskQueue == null )
		{
			return false;
		}

		// Rejects a new list while one is held; only Clear sets mTaskQueue back to null.
		if (mTaskQueue != null)
		{
			return false;
		}
		
		mTaskQueue = taskQueue;
		mstrResoureRootPath = strRootPath;
		monTaskCompleted = onTaskCompleted;
		monTaskProgress = onTaskProgress;
		monTaskError = onTaskError;
		miLoadedSize = 0;
		for(int i=0,imax=mTaskQueue.Count; i<imax; ++i)
		{
			if(mTaskQueue[i]!=null)
			{
				miTotalSize += mTaskQueue[i].Size;
			}
		}
		StartCoroutine( Run() );

		return true;
	}

	/// <summary>
	/// In-flight bytes are estimated from progress; e.g. finished assets of 100 and 200 plus a 200
	/// asset at half progress give 400.
	/// </summary>
	public int GetLoadSize()
	{
		return miLoadingSize + miLoadedSize;
	}


	private IEnumerator Run()
	{
		while (!mbQuit)
		{
			try
			{

				VersionAssetData vaData = null;
				DowloadNode node = null;

				// add new ?
				if ( mDownloadQueue.Count < miMaxDownloader && mTaskQueue!=null && mTaskQueue.Count>0)
				{
					// Only one asset starts per frame, and only while fewer than miMaxDownloader
					// requests are active.
					vaData = mTaskQueue[0];
					mTaskQueue.RemoveAt(0);

					node = new DowloadNode();
					node.vaData = vaData;
					string strRes = string.Empty;
					// Roots beginning with http use the patch-aware URL with a query suffix; other
					// roots use a plain joined path.
					if(mstrResoureRootPath.StartsWith("http"))
					{
						strRes = GetAssetDownloadPath(vaData.Name, vaData.Patch);
					}
					else
					{
						strRes = GetTransportPath(vaData.Name);
					}
					node.www = new WWW(strRes);
					
					mDownloadQueue.Add(node);
				}

				// Recomputed each frame from active requests, while miLoadedSize only grows.
				miLoadingSize = 0;
				for (int i = 0; i < mDownloadQueue.Count; ++i)
				{
					node = mDownloadQueue[i];
					if (!node.www.isDone)
					{
						miLoadingSize += (int)(node.www.progress * node.vaData.Size);
					}
					else if( string.IsNullOrEmpty(node.www.error) )
					{
						// Counted as loaded before validation, so an asset failing the MD5 check
						// still adds to progress.
						miLoadedSize += node.vaData.Size;
					
						if ( CheckDataValid(node.vaData, node.www.bytes) )
						{
						
							string strAssetBundlePath = GetAssetRootPath(node.vaData.Name);
							
							try
							{
								AssetFileUtils.WriteLocalAsset(strAssetBundlePath, node.www.bytes);
							}
							catch (Exception ex)
							{
								LogSystem.Log(ex.ToString());
								mbError = true;
								break;
							}
							
						}
						else
						{
							node.vaData.bLoadError = true;
							LogSystem.Log(node.vaData.Name, " Valid false!");
						}

						// Removing the node and stepping i back keeps the loop on the element that
						// moved into this slot.
						mDownloadQueue.RemoveAt(i);
						node.www.Dispose();
						--i;
					}
					else
					{
						// error
						mbError = true;

						break;
					}
				}

				// A write failure or WWW error stops all requests and passes the node that failed
				// to monTaskError.
				if (mbError)
				{
					StopTask();
					
					if (monTaskError != null)
					{
						monTaskError(node.vaData);
					}
					break;
				}

				// Completion fires once, since the delegates are cleared after the call, but Run
				// keeps looping until StopTask or Clear.
				if (mDownloadQueue.Count == 0 && mTaskQueue.Count == 0)
				{

					if (monTaskCompleted != null)
					{
						monTaskCompleted(true);
						monTaskCompleted = null;
						monTaskProgress = null;
					}

				}
				else
				{
					if (monTaskProgress != null)
					{
						monTaskProgress(GetLoadSize(), miTotalSize);
					}
				}

			}
			catch (Exception e)
			{
				// Exceptions within a frame are logged and the loop carries on next frame.
				LogSystem.Log(e.ToString());
			}

			yield return null;
		}

		GC.Collect();

	}

	public void OnDestroy()
	{
	}
	
	/// <summary>
	/// Disposes every active request and ends Run; the remaining task list is left as is.
	/// </summary>
	public void StopTask()
	{
		for (int i = 0; i < mDownloadQueue.Count; ++i )
		{
			DowloadNode node = mDownloadQueue[i];
			node.www.Dispose();
		}
		mDownloadQueue.Clear();
		mbQuit = true;
	}

	private string GetAssetDownloadPath(string asset, int patch)
	{
		string strPatchSpath = string.Empty;
		// A positive patch number becomes a folder prefix; e.g. patch 3 with root R and asset a
		// gives R/3/a before the query suffix.
		if (patch > 0)
		{
			strPatchSpath = UtilTools.StringBuilder(patch, "/");
		}
		
		string strFullPath = UtilTools.StringBuilder(mstrResoureRootPath, "/" , strPatchSpath , asset);

		strFullPath.ToLower();
		strFullPath.Replace(" ", string.Empty);

		strFullPath = strFullPath + "?p="+FileUtils.GetHttpReqPlus();
		
		return strFullPath;
	}

	private string GetTransportPath(string asset)
	{



		string strFullPath = UtilTools.StringBuilder(mstrResoureRootPath, "/", asset);
		
		strFullPath.ToLower();
		strFullPath.Replace(" ", string.Empty);
		
		return strFullPath;
	}

	private string GetAssetRootPath(string asset)
	{
		string strFullPath = UtilTools.StringBuilder(Config.localABRootPath, "/", asset);
		strFullPath.ToLower();
		strFullPath.Replace(" ", string.Empty);
		return strFullPath;
	}
	
	private bool CheckDataValid(VersionAssetData data, byte[] bytes)
	{
		// Valid only when the computed hash string equals the asset's stored Md5 exactly.
		string strMd5 = GetMd5(bytes);

		if (data.Md5 != strMd5)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	private string GetMd5(byte[] bytes)
	{
		System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
		byte[] result = md5.ComputeHash(bytes);
		string strTmp = string.Empty;
		for (int i = 0; i < result.Length; ++i)
		{
			strTmp += result[i].ToString("X");
		}
		return strTmp;
	}
}
