/*
 * Implements IHttpClient on Unity's WWW class. Create builds a GET or form POST, and Request or
 * RequestAsync waits up to nTimeout plus nRWTime milliseconds for it to finish. HandleResult then
 * maps the outcome onto an HttpResult: 408 when still pending, 417 on a WWW error, and 200 with
 * body and response headers on success. Request waits by sleeping the calling thread, while
 * RequestAsync polls from a work item that ThreadPoolHelper runs on the main thread.
 */
using System;
using System.Collections.Generic;


using Galletro.Client.Core.Thread;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Galletro.Client.Core.Net
{
    public class WWWClient : IHttpClient
    {
        public WWWClient()
        {
            
        }

        /// <summary>
        /// GET ignores body and header; any method other than GET or POST leaves the returned
        /// request null.
        /// </summary>
        private static WWW Create(string url, Dictionary<string, string> body, string method, Dictionary<string, string> header)
        {
            WWW www = null;
            switch (method)
            {
                case "GET":
                    www = new WWW(url);
                    break;
                case "POST":
                    WWWForm form = new WWWForm();
                    if (body != null)
                    {
                        foreach (KeyValuePair<string, string> p in body)
                        {
                            // Null form values are logged and left out instead of being added.
                            if (p.Value == null)
                            {
                                Debug.LogError("www got null param in form key:" + p.Key);
                                continue;
                            }

                            form.AddField(p.Key, p.Value);
                        }
                    }

                    // Starts from the form's own headers and lets caller headers overwrite
                    // matching keys, so a Content-Type passed in replaces the form's.
                    Dictionary<string, string> formHeaders = form.headers;
                    if (header != null)
                    {
                        foreach (KeyValuePair<string, string> p in header)
                        {
                            formHeaders[p.Key] = p.Value;
                        }
                    }
                    www = new WWW(url, form.data, formHeaders);
                    break;
                default:
                    break;
            }

            return www;
        }

        void HandleResult(HttpResult result, WWW req)
        {
			// Pending is checked before error, so a request cut off by the wait limit reports 408
			// without reading its error or text.
			if (!req.isDone)
            {
				result.ErrorMsg("http request timeout");
				result.HttpRetCode = 408;
            }
			else if(!string.IsNullOrEmpty(req.error))
            {
                result.ErrorMsg(req.error);
                result.HttpRetCode = 417;
            }
			else
            {
                result.HttpContent = req.text;
                result.HttpRetCode = 200;
                // Cleared first so a reused result holds only this response's headers.
                result.Headers.Clear();
                Dictionary<string, string> headers = req.responseHeaders;
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> p in headers)
                    {
                        result.Headers.Add(p.Key, p.Value);
                    }
                }
            }
            req.Dispose();
        }

        public HttpResult Request(string url, Dictionary<string, string> body, string method = "GET", Dictionary<string, string> header = null, int nTimeout = 30000, int nRWTime = 30000)
        {
            HttpResult result = new HttpResult();
            try
            {
                WWW req = Create(url, body, method, header);
                // With the defaults this waits up to 30000 + 30000 = 60000 ms, polling every 10
                // ms; the loop counts 10 ms per Sleep, so real elapsed time can be longer.
                int nTotalTime = nTimeout + nRWTime;
                int nProcsTime = 0;
                while (!req.isDone)
                {
                    System.Threading.Thread.Sleep(10);
                    nProcsTime += 10;
                    if (nProcsTime >= nTotalTime)
                        break;
                }
                HandleResult(result, req);
                req.Dispose();
            }
            catch (Exception ex)
            {
                result.ErrorMsg(ex.Message);
                result.HttpRetCode = 400;
            }
            return result;
        }
        public HttpAsyncResult RequestAsync(string url, Dictionary<string, string> body, HttpAsyncCallback cb = null, string method = "GET", Dictionary<string, string> header = null, int nTimeout = 30000, int nRWTime = 30000)
        {
            HttpAsyncResult result = new HttpAsyncResult(cb);
            try
            {
                WWW req = Create(url, body, method, header);
                // Deadline in ticks at 10,000 ticks per millisecond, so the default 60000 ms adds
                // 600,000,000 ticks to the current time.
                long nTimeOutStamp = DateTime.Now.Ticks + (nTimeout + nRWTime) * TimeSpan.TicksPerMillisecond;
                ThreadPoolHelper.GetInstance().RunInMainThread(new ThreadPoolHelper.WorkItem(
                delegate()
                {
                    // Returns false while the request is pending and the deadline has not passed;
                    // otherwise it handles the result, calls Complete and returns true.
                    if (!req.isDone)
                    {
                        if(DateTime.Now.Ticks < nTimeOutStamp)
                            return false;
                    }
                    HandleResult(result, req);
                    result.Complete();
                    req.Dispose();
                    return true;
                }));
            }
            catch (Exception ex)
            {
                Debug.Log("RequestAsync : Exception : URL" + url + ex.ToString());
                result.ErrorMsg(ex.Message);
                // If building the request throws, the result is completed immediately with code
                // 400.
                result.HttpRetCode = 400;
                result.Complete();
            }
            return result;
        }
    }

}
