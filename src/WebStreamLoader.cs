/*
 * Fetches text over HTTP with Unity's WWW class, either as a request with an extra p query value
 * or as a POST of raw bytes. Each request runs as a coroutine on this component, which registers
 * itself with Instance in Awake. Results reach a callback as UTF-8 text with WLS_SUCCESS or
 * WLS_ERROR, and the WWW object is disposed afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//下载状态
public enum WebLoadStatus
{
    WLS_NONE,
    WLS_SUCCESS,
    WLS_TIMEOUT,
    WLS_SCPATH_ERROR,
    WLS_ERROR,
    WLS_PARSE_ERROR,
    WLS_WRITE_ERROR,
    WLS_INTERUPT,
    WLS_WAITING
};

public class WebStreamLoader : MonoBehaviour
{

    //请求网页回调
    public delegate void OnWebReqCallBack(string strUrl, WebLoadStatus eLoadStatus, string strContent);

    //服务器响应回调
    public delegate void OnResponseCallBack(string info, WebLoadStatus eLoadStatus);

    #region U3D Message
    void Awake()
    {
        Instance.Set(this);
    }

    //PUBLIC
    public void ReadStream(string strUrl, OnWebReqCallBack oncallback)
    {
        StartCoroutine(StartStreamReader(strUrl, oncallback));
    }

    //PUBLIC  SERVER
    public void ReadStream(string strUrl, byte[] postBytes, OnResponseCallBack oncallback)
    {
        StartCoroutine(StartStreamReader(strUrl, oncallback, postBytes));
    }
    #endregion

    #region 内部实现
    //处理网上资源更新, 最后数据是string
    public static IEnumerator StartStreamReader(string strUrl, OnWebReqCallBack oncallback)
    {
        // The query is appended as "?p=" plus FileUtils.GetHttpReqPlus(), so a url u is requested
        // as u?p=value. The callback still receives the plain strUrl.
        var www = new WWW(strUrl + "?p=" + FileUtils.GetHttpReqPlus());

        yield return www;

        // With a null callback the request still runs and is disposed, but its result is dropped.
        if (oncallback != null)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                var strInfo = System.Text.Encoding.UTF8.GetString(www.bytes);
                oncallback(strUrl, WebLoadStatus.WLS_SUCCESS, strInfo);
            }
            else
            {
                //返回错误对象
                LogSystem.LogWarning(strUrl, www.error);
                oncallback(strUrl, WebLoadStatus.WLS_ERROR, www.error);
            }
        }

        www.Dispose();
    }

    //S
    public static IEnumerator StartStreamReader(string strUrl, OnResponseCallBack oncallback, byte[] postBytes)
    {
        var www = new WWW(strUrl, postBytes);

        yield return www;

        if (oncallback != null)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                var strInfo = System.Text.Encoding.UTF8.GetString(www.bytes);
                // Only CRLF pairs are removed, so a lone \n stays in the text. On failure the
                // callback gets an empty string instead of the error text.
                strInfo = strInfo.Replace("\r\n", string.Empty);
                oncallback(strInfo, WebLoadStatus.WLS_SUCCESS);
            }
            else
            {
                //返回错误对象
                LogSystem.LogWarning(strUrl, www.error);
                oncallback(string.Empty, WebLoadStatus.WLS_ERROR);
            }
        }

        www.Dispose();
    }
    #endregion
}
