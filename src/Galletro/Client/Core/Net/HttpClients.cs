/*
 * Two HTTP clients behind IHttpClient fill the same result types: SimpleHttpClient drives
 * HttpWebRequest directly, and UnityHttpClient builds UnityWebRequest objects that it either polls
 * on the calling thread or checks from a repeated main-thread callback. Both send the body as
 * key/value pairs: a hand-joined "k=v&k=v" string for the web request client and a WWWForm for the
 * Unity one. Both copy the status, text and response headers into an HttpResult. Most failures are
 * recorded in the result rather than thrown: ErrorMsg stores the message and the caller sets a
 * code such as 400, 408 or 417. The async forms return an HttpAsyncResult at once, and Complete
 * later runs its callback on whichever thread finishes the work.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Net;
using Galletro.Client.Core.Thread;

namespace Galletro.Client.Core.Net
{
    /// <summary>
    /// Outcome of one request. HttpRetCode holds the server status on success and a client-chosen
    /// code on failure, so check IsException to tell the two apart rather than relying on the code
    /// alone.
    /// </summary>
    public class HttpResult
    {
        public int HttpRetCode;
        public string HttpContent = string.Empty;
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        /// <summary>
        /// Volatile so a flag set on a callback or thread-pool thread is seen by a thread that
        /// polls IsException.
        /// </summary>
        private volatile bool m_bException;
        private string m_strExceptionMsg = string.Empty;

        public HttpResult()
        {
        }

        /// <summary>
        /// Lets code holding an HttpResult tell whether it is really an HttpAsyncResult, which
        /// overrides this to return true.
        /// </summary>
        public virtual bool IsAsync()
        {
            return false;
        }

        /// <summary>
        /// Callers set HttpRetCode themselves right after this call. The message is written before
        /// the volatile flag, so a thread that sees IsException true also sees the message.
        /// </summary>
        public void ErrorMsg(string strMsg)
        {
            m_strExceptionMsg = strMsg;
            m_bException = true;
        }

        public bool IsException()
        {
            return m_bException;
        }

        public string GetErrMsg()
        {
            return m_strExceptionMsg;
        }
    }

    /// <summary>
    /// Returned immediately by RequestAsync and filled in later. Complete marks it done and runs
    /// the optional callback on the thread that finished the request.
    /// </summary>
    public class HttpAsyncResult : HttpResult
    {
        private volatile bool m_bCanceled;
        private volatile bool m_bCompleted;
        private HttpAsyncCallback m_cb;

        public HttpAsyncResult(HttpAsyncCallback cb = null)
        {
            m_cb = cb;
        }

        /// <summary>
        /// The flag is set before the callback runs, so the callback and any poller both see
        /// IsCompleted as true. With SimpleHttpClient this is a thread-pool thread, or the caller's
        /// own thread when starting the request failed.
        /// </summary>
        public void Complete()
        {
            m_bCompleted = true;
            if (m_cb != null)
            {
                m_cb(this);
            }
        }

        public bool IsCompleted()
        {
            return m_bCompleted;
        }

        public bool IsCanceled()
        {
            return m_bCanceled;
        }

        public void Cancel()
        {
            m_bCanceled = true;
        }

        public override bool IsAsync()
        {
            return true;
        }
    }

    /// <summary>
    /// 简单httpclient
    /// </summary>
    public class SimpleHttpClient : IHttpClient
    {
        public SimpleHttpClient()
        {
        }

        #region help function

        /// <summary>
        /// Carried through the Begin/End callbacks as AsyncState. Content stays null when there is
        /// no body, and in that case the request-stream step is skipped.
        /// </summary>
        private class AsyncContext
        {
            public HttpWebRequest Request;

            public HttpAsyncResult Result;

            public byte[] Content;
        }

        /// <summary>
        /// Content-Type and Accept go through their properties because HttpWebRequest rejects them
        /// as raw header entries. Other names replace an existing value or are added. Names are
        /// compared case-sensitively, so "content-type" takes the raw path.
        /// </summary>
        private void ProcessHeader(HttpWebRequest req, Dictionary<string, string> header)
        {
            if (header != null)
            {
                foreach (KeyValuePair<string, string> pair in header)
                {
                    if (pair.Key.Equals("Content-Type"))
                    {
                        req.ContentType = pair.Value;
                    }
                    else if (pair.Key.Equals("Accept"))
                    {
                        req.Accept = pair.Value;
                    }
                    else
                    {
                        string strVal = req.Headers.Get(pair.Key);
                        if (strVal != null)
                        {
                            req.Headers[pair.Key] = pair.Value;
                        }
                        else
                        {
                            req.Headers.Add(pair.Key, pair.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Joins pairs in dictionary enumeration order with no escaping; for example, {a:"1",
        /// b:"x"} gives "a=1&amp;b=x". Returns null for a null or empty dictionary, so callers send
        /// no body. The first pair is detected by the builder being empty, so a first pair with an
        /// empty key and value writes "=" and later pairs still get the "&amp;" prefix.
        /// </summary>
        private string FormatBody(Dictionary<string, string> body)
        {
            if (body == null || body.Count == 0)
            {
                return null;
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (KeyValuePair<string, string> pair in body)
            {
                if (sb.Length == 0)
                {
                    sb.AppendFormat("{0}={1}", pair.Key, pair.Value);
                    continue;
                }

                sb.AppendFormat("&{0}={1}", pair.Key, pair.Value);
            }

            return sb.ToString();
        }

        #endregion functions

        /// <summary>
        /// 同步请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="method"></param>
        /// <param name="body"></param>
        /// <param name="header"></param>
        /// <returns></returns>
        public HttpResult Request(string url, Dictionary<string, string> body, string method = "GET",
                                    Dictionary<string, string> header = null, int nTimeout = 30000,
                                    int nRWTime = 30000)
        {
            Uri uri = CreateUri(url);
            HttpWebRequest req = WebRequest.Create(uri) as HttpWebRequest;
            req.Method = method;
            req.Timeout = nTimeout;
            req.ReadWriteTimeout = nRWTime;
            ProcessHeader(req, header);
            HttpResult result = new HttpResult();
            try
            {
                string strContent = FormatBody(body);
                if (!string.IsNullOrEmpty(strContent))
                {
                    // ContentLength comes from the encoded byte count, not the string length, and
                    // is set before the request stream is opened.
                    byte[] bytesToSend = System.Text.Encoding.Default.GetBytes(strContent);
                    req.ContentLength = bytesToSend.Length;
                    using (Stream contentStream = req.GetRequestStream())
                    {
                        contentStream.Write(bytesToSend, 0, bytesToSend.Length);
                        contentStream.Close();
                    }
                }

                // GetResponse throws a WebException for error statuses such as 404 or 500. Those
                // cases reach the catch and are reported as 400 with the exception message, not
                // the server's code.
                using (HttpWebResponse response = req.GetResponse() as HttpWebResponse)
                {
                    // Decodes the body with the charset the response declares.
                    System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(response.CharacterSet);
                    Stream stream = response.GetResponseStream();
                    StreamReader sr = new StreamReader(stream, encoding);
                    result.HttpContent = sr.ReadToEnd();
                    result.HttpRetCode = (int)response.StatusCode;
                    result.Headers.Clear();
                    if (response.Headers != null)
                    {
                        // Headers are copied by index. A name repeated in the response comes back
                        // from Get as one comma-joined value, so Add never meets a duplicate key
                        // here.
                        for (int i = 0; i < response.Headers.Count; ++i)
                        {
                            string key = response.Headers.Keys[i];
                            result.Headers.Add(key, response.Headers.Get(key));
                        }
                    }

                    response.Close();
                }
            }
            catch (Exception ex)
            {
                // Closing the error response releases its connection; its body and status are
                // discarded.
                if (ex is WebException && ((WebException)ex).Response != null) ((WebException)ex).Response.Close();
                result.ErrorMsg(ex.Message);
                result.HttpRetCode = 400;
            }

            return result;
        }

        /// <summary>
        /// With a body, the chain is BeginGetRequestStream, then OnWriteRequestStream, then
        /// BeginGetResponse, then OnGetResponse; without a body it goes straight to
        /// BeginGetResponse. HttpWebRequest.Timeout does not apply to Begin/End calls, so the
        /// response wait is guarded by RegisterTimeout instead.
        /// </summary>
        public HttpAsyncResult RequestAsync(string url, Dictionary<string, string> body, HttpAsyncCallback cb = null,
                                            string method = "GET", Dictionary<string, string> header = null,
                                            int nTimeout = 30000, int nRWTime = 30000)
        {
            // This runs outside the try, so a malformed URL throws to the caller, and no result or
            // callback is produced.
            Uri uri = CreateUri(url);
            HttpWebRequest req = WebRequest.Create(uri) as HttpWebRequest;
            req.Method = method;
            req.Timeout = nTimeout;
            req.ReadWriteTimeout = nRWTime;
            ProcessHeader(req, header);
            HttpAsyncResult result = new HttpAsyncResult(cb);
            try
            {
                AsyncContext ctx = new AsyncContext();
                ctx.Request = req;
                ctx.Result = result;
                ctx.Content = null;

                string strContent = FormatBody(body);
                if (!string.IsNullOrEmpty(strContent))
                {
                    byte[] bytesToSend = System.Text.Encoding.Default.GetBytes(strContent);
                    ctx.Content = bytesToSend;
                    req.BeginGetRequestStream(OnWriteRequestStream, ctx);
                }
                else
                {
                    RegisterTimeout(req.BeginGetResponse(OnGetResponse, ctx), req);
                }
            }
            catch (Exception ex)
            {
                result.ErrorMsg(ex.Message);
                result.HttpRetCode = 400;
                // Starting failed, so the callback runs here on the caller's thread before
                // RequestAsync returns.
                result.Complete();
            }

            return result;
        }

        /// <summary>
        /// Runs on a thread-pool thread. A failure here must complete the result itself, because
        /// OnGetResponse will never be reached.
        /// </summary>
        private static void OnWriteRequestStream(IAsyncResult ar)
        {
            AsyncContext ctx = (AsyncContext)ar.AsyncState;
            if (ctx == null || ctx.Result == null || ctx.Request == null)
            {
                return;
            }

            try
            {
                using (Stream contentStream = ctx.Request.EndGetRequestStream(ar))
                {
                    contentStream.Write(ctx.Content, 0, ctx.Content.Length);
                    contentStream.Close();
                }

                // 等待服务器应答
                RegisterTimeout(ctx.Request.BeginGetResponse(OnGetResponse, ctx), ctx.Request);
            }
            catch (Exception ex)
            {
                ctx.Result.ErrorMsg(ex.Message);
                ctx.Result.HttpRetCode = 400;
                ctx.Result.Complete();
            }
        }

        /// <summary>
        /// An abort by OnTimeout surfaces as a WebException from EndGetResponse and is reported as
        /// 400 like any other failure.
        /// </summary>
        private static void OnGetResponse(IAsyncResult ar)
        {
            AsyncContext ctx = (AsyncContext)ar.AsyncState;
            if (ctx == null || ctx.Result == null || ctx.Request == null)
            {
                return;
            }

            try
            {
                using (HttpWebResponse response = ctx.Request.EndGetResponse(ar) as HttpWebResponse)
                {
                    System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(response.CharacterSet);
                    Stream stream = response.GetResponseStream();
                    StreamReader sr = new StreamReader(stream, encoding);
                    ctx.Result.HttpContent = sr.ReadToEnd();
                    ctx.Result.HttpRetCode = (int)response.StatusCode;
                    ctx.Result.Headers.Clear();
                    if (response.Headers != null)
                    {
                        for (int i = 0; i < response.Headers.Count; ++i)
                        {
                            string key = response.Headers.Keys[i];
                            ctx.Result.Headers.Add(key, response.Headers.Get(key));
                        }
                    }

                    response.Close();
                }
            }
            catch (Exception ex)
            {
                if (ex is WebException && ((WebException)ex).Response != null) ((WebException)ex).Response.Close();
                ctx.Result.ErrorMsg(ex.Message);
                ctx.Result.HttpRetCode = 400;
            }

            // Reached on both success and failure, so every request that gets this far completes
            // exactly once here.
            ctx.Result.Complete();
        }

        /// <summary>
        /// Waits once (executeOnlyOnce is true) on the operation's handle for req.Timeout
        /// milliseconds. If the time runs out before the handle is signalled, OnTimeout aborts the
        /// request.
        /// </summary>
        private static void RegisterTimeout(IAsyncResult ar, HttpWebRequest req)
        {
            System.Threading.ThreadPool.RegisterWaitForSingleObject(ar.AsyncWaitHandle, OnTimeout, req, req.Timeout, true);
        }

        /// <summary>
        /// timedOut is false when the operation finished first, and then nothing is done.
        /// </summary>
        private static void OnTimeout(object state, bool timedOut)
        {
            HttpWebRequest req = state as HttpWebRequest;
            if (timedOut && req != null)
            {
                req.Abort();
            }
        }

        /// <summary>
        /// new Uri throws UriFormatException for a relative or malformed string. Both
        /// SimpleHttpClient entry points call this before their try blocks, so that exception
        /// reaches their caller.
        /// </summary>
        private static Uri CreateUri(string url)
        {
            Uri uri = new Uri(url);
            return uri;
        }
    }

    /// <summary>
    /// 为了异步处理
    /// </summary>
    public class UnityHttpClient : IHttpClient
    {
        /// <summary>
        /// Only the exact strings "GET" and "POST" produce a request. Any other method returns
        /// null, so Send in the callers throws and the result becomes 400. GET ignores the body. A
        /// POST entry with a null value is logged and skipped.
        /// </summary>
        private static UnityEngine.Experimental.Networking.UnityWebRequest Create(string url,
            Dictionary<string, string> body, string method, Dictionary<string, string> header)
        {
            UnityEngine.Experimental.Networking.UnityWebRequest request = null;
            switch (method)
            {
                case "GET":
                    request = UnityEngine.Experimental.Networking.UnityWebRequest.Get(url);
                    break;

                case "POST":
                    UnityEngine.WWWForm form = new UnityEngine.WWWForm();
                    if (body != null)
                    {
                        foreach (KeyValuePair<string, string> pair in body)
                        {
                            if (pair.Value == null)
                            {
                                UnityEngine.Debug.LogError("www got null param in form key:" + pair.Key);
                                continue;
                            }
                            form.AddField(pair.Key, pair.Value);
                        }
                    }

                    request = UnityEngine.Experimental.Networking.UnityWebRequest.Post(url, form);
                    break;
            }

            if (request != null && header != null)
            {
                foreach (KeyValuePair<string, string> pair in header)
                {
                    request.SetRequestHeader(pair.Key, pair.Value);
                }
            }

            return request;
        }

        /// <summary>
        /// A request that is still not done is treated as a timeout and aborted. Any transport
        /// error maps to 417, and a completed request is reported with the server's status, or
        /// 200 when none is given.
        /// </summary>
        void HandleResult(HttpResult result, UnityEngine.Experimental.Networking.UnityWebRequest req)
        {
            if (!req.isDone)
            {
                // 超时
                req.Abort();
                result.ErrorMsg("http request timeout");
                result.HttpRetCode = 408;
            }
            else if (req.isError)
            {
                result.ErrorMsg(req.error);
                result.HttpRetCode = 417;
            }
            else
            {
                result.HttpContent = req.downloadHandler.text;
                result.HttpRetCode = req.responseCode > 0 ? (int)req.responseCode : 200;
                result.Headers.Clear();
                Dictionary<string, string> responseHeaders = req.GetResponseHeaders();
                if (responseHeaders != null)
                {
                    foreach (KeyValuePair<string, string> pair in responseHeaders)
                    {
                        result.Headers.Add(pair.Key, pair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Blocks the calling thread, polling every 10 ms. Both timeouts are added into one budget:
        /// with the defaults, 30000 + 30000 gives up after 60000 ms of counted sleep, and
        /// HandleResult then sees isDone false and reports 408. Only sleep time is counted, so the
        /// real wait can be longer.
        /// </summary>
        public HttpResult Request(string url, Dictionary<string, string> body, string method = "GET",
            Dictionary<string, string> header = null, int nTimeout = 30000, int nRWTime = 30000)
        {
            HttpResult result = new HttpResult();
            try
            {
                UnityEngine.Experimental.Networking.UnityWebRequest req = Create(url, body, method, header);
                req.Send();
                int nTimeOutStamp = nTimeout + nRWTime;
                int nCostTime = 0;
                while (!req.isDone)
                {
                    System.Threading.Thread.Sleep(10);
                    nCostTime += 10;
                    if (nCostTime >= nTimeOutStamp)
                    {
                        break;
                    }
                }

                HandleResult(result, req);
                // Disposed only after HandleResult, because HandleResult reads
                // downloadHandler.text and the response headers from the request.
                req.Dispose();
            }
            catch (Exception ex)
            {
                result.ErrorMsg(ex.Message);
                result.HttpRetCode = 400;
            }
            return result;
        }

        /// <summary>
        /// The lambda returns false while the request is unfinished and the deadline has not
        /// passed. It returns true once it has filled in the result, completed it and disposed the
        /// request. The callback runs on whichever thread runs the lambda.
        /// </summary>
        public HttpAsyncResult RequestAsync(string url, Dictionary<string, string> body,
            HttpAsyncCallback cb = null, string method = "GET", Dictionary<string, string> header = null,
            int nTimeout = 30000, int nRWTime = 30000)
        {
            HttpAsyncResult result = new HttpAsyncResult(cb);
            try
            {
                UnityEngine.Experimental.Networking.UnityWebRequest req = Create(url, body, method, header);
                req.Send();
                // The deadline is in DateTime ticks, at 10000 ticks per millisecond: with the
                // defaults, 60000 ms is 600,000,000 ticks after now.
                long nTimeOutStamp = DateTime.Now.Ticks + (nTimeout + nRWTime) * TimeSpan.TicksPerMillisecond;
                ThreadPoolHelper.GetInstance().RunInMainThread(() =>
                    {
                        if (!req.isDone)
                        {
                            if (DateTime.Now.Ticks < nTimeOutStamp)
                            {
                                // 未超时并且未完成
                                return false;
                            }
                        }

                        // Past the deadline the request is still unfinished, so HandleResult
                        // aborts it and reports 408.
                        HandleResult(result, req);
                        result.Complete();
                        req.Dispose();
                        return true;
                    });
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.Log("RequestAsync : Exception : URL" + url + ex.ToString());
                result.ErrorMsg(ex.Message);
                result.HttpRetCode = 400;
                result.Complete();
            }
            return result;
        }
    }
}
