using System;
using System.Collections.Generic;
using UnityEngine;

public class UtilsLoader
{
    /// <summary>
    /// Invoked by OnCallBack once every registered item has reported done; set by Call and cleared
    /// by Clear.
    /// </summary>
    private Action mOnCompleted = null;
    public delegate void CallBack(System.Action action);
    public delegate void OnWaitFrame(object[] args );

    public class CallItem
    {
        public bool mbOk = false;

        public CallBack mcall = null;
    }

	private class AnsycCallInfo
	{
		public OnWaitFrame onWaitFrame = null;
		public object[] args = null; 
	}

    /// <summary>
    /// AddCall ignores a duplicate key, so the first callback under a key is kept.
    /// </summary>
    private Dictionary<string, CallItem> mCallList = new Dictionary<string, CallItem>();

    /// <summary>
    /// Keys not yet started, in registration order; PerFrameLoader removes one per tick while
    /// mCallList keeps all items for the completion check.
    /// </summary>
    private List<string> mCallKeyList = new List<string>();

	private static List<AnsycCallInfo> mAnsycCalls = new List<AnsycCallInfo>();

	public string strCallInfo = string.Empty;

    public void Clear()
    {
        mOnCompleted = null;
        mCallList.Clear();
        mCallKeyList.Clear();
    }
    public void AddCall(string strKey, CallBack call)
    {
        if (mCallList.ContainsKey(strKey))
        {
            return;
        }
        CallItem item = new CallItem();
        item.mbOk = false;
        item.mcall = call;
        mCallList.Add(strKey, item);
        mCallKeyList.Add(strKey);
    }

    
    /// <summary>
    /// Marks the item done, then fires mOnCompleted only if no item in mCallList is still pending.
    /// </summary>
    public void OnCallBack(string strKey, CallItem cItem)
    {
        if (cItem != null)
        {
            cItem.mbOk = true;
        }
        
        foreach (CallItem item in mCallList.Values)
        {
            if (!item.mbOk)
            {
                return;
            }
        }
        if (mOnCompleted != null)
        {
            mOnCompleted();
        }
    }

    void OnCallItem(string strKey, CallItem callitem)
    {
        try
        {
            callitem.mcall(() =>
            {
                OnCallBack(strKey, callitem);
            }
             );
        }
        catch (Exception e)
        {

            // A throwing callback still counts as done, so completion is not blocked by it.
            OnCallBack(strKey, callitem);

            LogSystem.LogError(e.ToString());
        }
    }

    public void Call(Action completed)
    { 
        mOnCompleted = completed;
        // Replaces any running "UtilsLoader" timer so one loop drives the queue.
        if (TimerManager.IsHaveTimer("UtilsLoader") )
        {
            TimerManager.Destroy("UtilsLoader");
        }
        TimerManager.AddTimerRepeat("UtilsLoader", 0, PerFrameLoader, new object[0]);
    }

	public  void PerFrameLoader(params object[] args)
	{
		// With nothing registered at all, no item callback will ever run, so completion is fired
		// directly here.
		if( mCallKeyList.Count <= 0)
		{
			if( TimerManager.IsHaveTimer("UtilsLoader") )
			{
				TimerManager.Destroy("UtilsLoader");
			}
			if( mCallList.Count <= 0)
			{
				OnCallBack(string.Empty, null);
			}
			return;
		}
		
		// Starts the oldest pending item, one per tick, then unloads unused assets and forces a
		// garbage collection.
		string strKey = mCallKeyList[0];
		CallItem callitem = mCallList[strKey];
		OnCallItem (strKey, callitem);
		mCallKeyList.RemoveAt (0);
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public static void AddAnsycCall(OnWaitFrame onWaitFrame,params object[] args)
	{
		AnsycCallInfo cinfo = new AnsycCallInfo ();
		cinfo.onWaitFrame = onWaitFrame;
		cinfo.args = args;

		mAnsycCalls.Add (cinfo);
	}

	public static void ClearAnsycCalls()
	{
		mAnsycCalls.Clear ();
	}

	/// <summary>
	/// Runs every queued static call in order without removing it; ClearAnsycCalls empties the
	/// list.
	/// </summary>
	public static void AnsycCall()
	{
		for (int i = 0; i < mAnsycCalls.Count; i++) {
			AnsycCallInfo info = mAnsycCalls [i];
			info.onWaitFrame (info.args);
		}
	}

}
