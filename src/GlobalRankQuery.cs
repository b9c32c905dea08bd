/*
 * Sends an encoded request to a URL and hands the decoded reply to the caller's callback.
 * PostRequest encodes the VarList, finds or creates a WebStreamLoader and registers DeocdeMessage
 * as its completion handler. The callback sits in one static field, so each PostRequest replaces
 * the previous caller's callback.
 */
using System.Text;
using UnityEngine;
using Galletro.Client.Core.Util;
public class GlobalRankQuery
{
	public delegate void OnWebReqCallBack(VarList args, WebLoadStatus eLoadStatus);

	private static OnWebReqCallBack mOnWenRequestCallBack;

	public static bool PostRequest(string strUrl, VarList postData, OnWebReqCallBack onResposne)
	{
		string buf = string.Empty;
		// The callback is stored before encoding, so it is replaced even when encoding fails and
		// false is returned.
		mOnWenRequestCallBack = onResposne;
		if (TextProtocal.EncodeMessage(postData, ref buf))
		{
			buf += "\r\n\0";
			byte[] postData2 = Encoding.UTF8.GetBytes(buf);
			WebStreamLoader webStreamLoader = Instance.Get<WebStreamLoader>();
			if (webStreamLoader == null)
			{
				GameObject gameObject = GameObject.Find("GameLoader");
				// Adds the loader to an existing "GameLoader" object if one is found, otherwise to
				// a newly created one.
				webStreamLoader = ((!(gameObject != null)) ? new GameObject("GameLoader").AddComponent<WebStreamLoader>() : gameObject.AddComponent<WebStreamLoader>());
			}
			webStreamLoader.ReadStream(strUrl, postData2, DeocdeMessage);
			return true;
		}
		return false;
	}

	public static void DeocdeMessage(string info, WebLoadStatus eLoadStatus)
	{
		if (mOnWenRequestCallBack != null)
		{
			VarList varList = VarList.GetVarList();
			// An empty reply still invokes the callback, with a fresh VarList and the load status.
			if (!string.IsNullOrEmpty(info))
			{
				TextProtocal.DeocdeMessage(info, ref varList);
			}
			mOnWenRequestCallBack(varList, eLoadStatus);
		}
	}
}
