// Stand-in for the game's head-picture service (version.json's headUploadPicUrl and headDownloadPicUrl) on 127.0.0.1,
// written from HttpTools' requests: it keeps each role's picture per role name and server id (in memory, for the run),
// answers its address or "Please_upload_your_avatar_first", and serves it. A plain stand-in, not the service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace GameServer
{
    /// <summary>
    /// POST /head/upload (form roleName, serverId, roleId and a file): keeps the file as the role's picture, or
    /// forgets it when no file comes (the client's reset to the default head); answers "true".
    /// POST /head/url (form roleName, serverId): the picture's address, or "Please_upload_your_avatar_first".
    /// GET /head/pic?roleName=..&amp;serverId=..: the picture.
    /// </summary>
    public class HeadPictures
    {
        public const string NoPicture = "Please_upload_your_avatar_first";
        readonly Dictionary<string, byte[]> m_pictures = new Dictionary<string, byte[]>();
        HttpListener m_listener;

        /// <summary>Listens on the port (0 picks a free one); returns the port taken.</summary>
        public int Start(int port)
        {
            if (port == 0)
            {
                TcpListener free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
            }
            m_listener = new HttpListener();
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_listener.Start();
            m_listener.BeginGetContext(OnContext, null);
            return port;
        }

        public void Stop() => m_listener.Close();

        void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = m_listener.EndGetContext(result);
                m_listener.BeginGetContext(OnContext, null);
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return; // stopped
            }
            try { Serve(context); }
            catch (Exception e) { Server.Log("[head] error: " + e.Message); }
            finally { context.Response.Close(); }
        }

        static string Key(string roleName, string serverId) => serverId + "/" + roleName;

        void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            if (path == "/head/pic")
            {
                string roleName = request.QueryString["roleName"], serverId = request.QueryString["serverId"];
                Server.Log(string.Format("[head] <- pic role=\"{0}\" server={1}", roleName, serverId));
                byte[] picture;
                lock (m_pictures) m_pictures.TryGetValue(Key(roleName, serverId), out picture);
                if (picture == null)
                {
                    context.Response.StatusCode = 404;
                    Server.Log("[head] -> 404");
                    return;
                }
                context.Response.ContentType = "image/png";
                Answer(context, picture, picture.Length + " bytes");
                return;
            }
            Dictionary<string, byte[]> form = ReadForm(request);
            string role = Text(form, "roleName"), server = Text(form, "serverId");
            if (path == "/head/upload")
            {
                byte[] file;
                form.TryGetValue("file", out file);
                Server.Log(string.Format("[head] <- upload role=\"{0}\" server={1} roleId=\"{2}\" file={3}",
                    role, server, Text(form, "roleId"), file == null ? "none" : file.Length + " bytes"));
                lock (m_pictures)
                {
                    if (file != null) m_pictures[Key(role, server)] = file;
                    else m_pictures.Remove(Key(role, server));
                }
                Answer(context, Encoding.UTF8.GetBytes("true"), "true");
            }
            else if (path == "/head/url")
            {
                Server.Log(string.Format("[head] <- url role=\"{0}\" server={1}", role, server));
                bool has;
                lock (m_pictures) has = m_pictures.ContainsKey(Key(role, server));
                string reply = has ? request.Url.GetLeftPart(UriPartial.Authority) + "/head/pic?roleName=" + Uri.EscapeDataString(role)
                    + "&serverId=" + Uri.EscapeDataString(server) : NoPicture;
                Answer(context, Encoding.UTF8.GetBytes(reply), reply);
            }
            else if (path == "/pay")
                Billing.Refuse(context, Text(form, "orderId"), Text(form, "serverId"), Text(form, "receipt"));
            else
            {
                context.Response.StatusCode = 404;
                Server.Log("[head] <- " + path + " -> 404");
            }
        }

        static void Answer(HttpListenerContext context, byte[] body, string logged)
        {
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            Server.Log("[head] -> " + logged);
        }

        static string Text(Dictionary<string, byte[]> form, string name)
        {
            byte[] value;
            return form.TryGetValue(name, out value) ? Encoding.UTF8.GetString(value) : string.Empty;
        }

        /// <summary>The posted fields: url-encoded, or multipart/form-data (as WWWForm sends once a file is added).</summary>
        static Dictionary<string, byte[]> ReadForm(HttpListenerRequest request)
        {
            Dictionary<string, byte[]> form = new Dictionary<string, byte[]>();
            byte[] body;
            using (MemoryStream stream = new MemoryStream())
            {
                request.InputStream.CopyTo(stream);
                body = stream.ToArray();
            }
            Match boundary = Regex.Match(request.ContentType ?? string.Empty, "boundary=\"?([^\";]+)");
            if (!boundary.Success)
            {
                foreach (string pair in Encoding.UTF8.GetString(body).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    form[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] =
                        Encoding.UTF8.GetBytes(eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1)));
                }
                return form;
            }
            // Parts lie between "\r\n--boundary" lines (the first one opens the body, without its CRLF).
            byte[] all = new byte[body.Length + 2];
            all[0] = (byte)'\r';
            all[1] = (byte)'\n';
            Buffer.BlockCopy(body, 0, all, 2, body.Length);
            byte[] delimiter = Encoding.UTF8.GetBytes("\r\n--" + boundary.Groups[1].Value);
            byte[] blank = Encoding.UTF8.GetBytes("\r\n\r\n");
            for (int at = IndexOf(all, delimiter, 0), next; at >= 0; at = next)
            {
                int start = at + delimiter.Length;
                next = IndexOf(all, delimiter, start);
                int head = IndexOf(all, blank, start);
                if (next < 0 || head < 0 || head > next)
                    break;
                Match name = Regex.Match(Encoding.UTF8.GetString(all, start, head - start), "name=\"([^\"]*)\"");
                byte[] value = new byte[next - head - blank.Length];
                Buffer.BlockCopy(all, head + blank.Length, value, 0, value.Length);
                form[name.Groups[1].Value] = value;
            }
            return form;
        }

        static int IndexOf(byte[] data, byte[] what, int from)
        {
            for (int i = from; i <= data.Length - what.Length; i++)
            {
                int j = 0;
                while (j < what.Length && data[i + j] == what[j]) j++;
                if (j == what.Length) return i;
            }
            return -1;
        }
    }
}
