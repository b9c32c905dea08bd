// Stand-in for the Unity engine: WWW (file:// and http(s):// fetched for real, in the background) and WWWForm.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// WWWForm turns its fields into a url-encoded body, or into a multipart body once binary data
    /// is added, and gives the matching Content-Type header. WWW sends http(s) URLs through one
    /// shared HttpClient on a worker thread. It reads any other URL from disk inside the
    /// constructor, so isDone is already true when the constructor returns, unlike Unity, which
    /// loads files asynchronously. Until the request ends, the properties give empty values.
    /// </summary>
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> m_fields = new List<KeyValuePair<string, byte[]>>();
        readonly List<(string name, byte[] data, string file, string mime)> m_files = new List<(string, byte[], string, string)>();
        readonly string m_boundary = "----UnityBoundary" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e) => m_fields.Add(new KeyValuePair<string, byte[]>(fieldName, e.GetBytes(value ?? "")));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) =>
            m_files.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));

        bool Multipart => m_files.Count > 0;
        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = Multipart ? "multipart/form-data; boundary=\"" + m_boundary + "\"" : "application/x-www-form-urlencoded"
        };
        /// <summary>url-encoded fields, or multipart/form-data once binary data was added.</summary>
        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                if (!Multipart)
                {
                    for (int i = 0; i < m_fields.Count; i++)
                    {
                        if (i > 0) W("&");
                        W(WWW.EscapeURL(m_fields[i].Key) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(m_fields[i].Value)));
                    }
                    return ms.ToArray();
                }
                foreach (var f in m_fields)
                {
                    W("--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n");
                    ms.Write(f.Value, 0, f.Value.Length); W("\r\n");
                }
                foreach (var f in m_files)
                {
                    W("--" + m_boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime + "\r\n\r\n");
                    ms.Write(f.data, 0, f.data.Length); W("\r\n");
                }
                W("--" + m_boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    /// <summary>Starts the request at construction; isDone turns true when it finished (a yield instruction until then).</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly string m_url;
        volatile bool m_done;
        byte[] m_bytes = new byte[0];
        string m_error;
        Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();
        Texture2D m_texture;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_url = url ?? "";
            if (m_url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || m_url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                Task.Run(() => Fetch(postData, headers));
            else ReadFile();
        }

        void ReadFile()
        {
            string path = m_url;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try { path = Uri.UnescapeDataString(new Uri(m_url).LocalPath); } catch (UriFormatException) { path = m_url.Substring(7); }
            }
            try { m_bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            { m_error = "Couldn't open file " + path; }
            m_done = true;
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_url);
                string contentType = "application/x-www-form-urlencoded";
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                if (req.Content != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                using (var resp = await s_client.SendAsync(req).ConfigureAwait(false))
                {
                    var body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase };
                    foreach (var h in resp.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in resp.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    m_responseHeaders = rh;
                    m_bytes = body;
                    if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e) { m_error = e is TaskCanceledException ? "Request timeout" : e.Message; }
            finally { m_done = true; }
        }

        public override bool keepWaiting => !m_done;
        public string url => m_url;
        public bool isDone => m_done;
        /// <summary>
        /// Only 0 or 1, unlike Unity, which reports partial progress while the transfer runs.
        /// </summary>
        public float progress => m_done ? 1f : 0f;
        public float uploadProgress => m_done ? 1f : 0f;
        public int bytesDownloaded => m_done ? m_bytes.Length : 0;
        /// <summary>null when there was no error.</summary>
        public string error => m_done ? m_error : null;
        public byte[] bytes => m_done && m_error == null ? m_bytes : new byte[0];
        public string text
        {
            get
            {
                if (!m_done) return "";
                var b = m_bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public Dictionary<string, string> responseHeaders => m_done ? m_responseHeaders : new Dictionary<string, string>();
        public Texture2D texture
        {
            get
            {
                if (m_texture == null) { m_texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(m_url) }; m_texture.LoadImage(bytes); }
                return m_texture;
            }
        }
        /// <summary>
        /// Same object as texture, where Unity gives a separate texture that cannot be read back.
        /// </summary>
        public Texture2D textureNonReadable => texture;
        /// <summary>
        /// Loads the bundle from the URL taken as a local path, not from the downloaded bytes as
        /// Unity does.
        /// </summary>
        public AssetBundle assetBundle => m_done && m_error == null ? AssetBundle.LoadFromFile(m_url) : null;
        public void LoadImageIntoTexture(Texture2D tex) => tex?.LoadImage(bytes);
        public void Dispose() { }

        public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
        /// <summary>Form-style escaping: space as '+', other reserved bytes as %xx.</summary>
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
        public static string UnEscapeURL(string s) => UnEscapeURL(s, Encoding.UTF8);
        public static string UnEscapeURL(string s, Encoding e) => s == null ? null : System.Web.HttpUtility.UrlDecode(s, e);
        /// <summary>
        /// Ignores version and caches nothing, unlike Unity, which keeps downloaded bundles by
        /// version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
    }
}
