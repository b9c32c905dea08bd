// Stand-in for the Unity engine: UnityEngine.Experimental.Networking.UnityWebRequest (real HTTP GET/POST on a worker thread).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Experimental.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;

        public string text { get { return m_Data == null ? null : System.Text.Encoding.UTF8.GetString(m_Data); } }

        /// <summary>
        /// Frees nothing, whereas Unity's DownloadHandler.Dispose releases the handler's native
        /// memory.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly string m_Url;
        readonly string m_Method;
        readonly byte[] m_Body;
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        Dictionary<string, string> m_ResponseHeaders;
        volatile bool m_Done;
        volatile string m_Error;

        UnityWebRequest(string url, string method, byte[] body)
        {
            m_Url = url;
            m_Method = method;
            m_Body = body;
            downloadHandler = new DownloadHandler();
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET", null);
        }

        /// <summary>POST of the form's fields; the form's headers (its Content-Type) go with it.</summary>
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, "POST", formData.data);
            foreach (KeyValuePair<string, string> h in formData.headers)
                r.m_Headers[h.Key] = h.Value;
            return r;
        }

        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get { return m_Done; } }
        public bool isError { get { return m_Error != null; } }
        public string error { get { return m_Error; } }
        /// <summary>The HTTP status of the answer; 0 until one has come.</summary>
        public long responseCode { get; private set; }

        public void SetRequestHeader(string name, string value)
        {
            m_Headers[name] = value;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return m_Done ? m_ResponseHeaders : null;
        }

        /// <summary>Starts the request; isDone turns true when it has finished or failed.</summary>
        public AsyncOperation Send()
        {
            // Nothing stops a second call, which starts Run again on the same object; Unity lets a
            // request be sent only once.
            AsyncOperation op = new AsyncOperation();
            Task.Run(async () =>
            {
                await Run().ConfigureAwait(false);
                op.m_progress = 1f;
                op.m_isDone = true;
            });
            return op;
        }

        async Task Run()
        {
            try
            {
                using (HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(m_Method), m_Url))
                {
                    if (m_Body != null)
                        msg.Content = new ByteArrayContent(m_Body);
                    foreach (KeyValuePair<string, string> h in m_Headers)
                    {
                        if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value))
                        {
                            if (msg.Content == null)
                                msg.Content = new ByteArrayContent(new byte[0]);
                            msg.Content.Headers.Remove(h.Key);
                            msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (HttpResponseMessage resp = await s_Client.SendAsync(msg, m_Cancel.Token).ConfigureAwait(false))
                    {
                        byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        Dictionary<string, string> headers = new Dictionary<string, string>();
                        foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers)
                            headers[h.Key] = string.Join(", ", h.Value);
                        foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers)
                            headers[h.Key] = string.Join(", ", h.Value);
                        m_ResponseHeaders = headers;
                        responseCode = (long)resp.StatusCode;
                        downloadHandler.m_Data = body;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                m_Error = "Request aborted";
            }
            catch (Exception e)
            {
                m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            m_Done = true;
        }

        public void Abort()
        {
            if (!m_Done)
                m_Cancel.Cancel();
        }

        public void Dispose()
        {
            m_Cancel.Dispose();
        }
    }
}
