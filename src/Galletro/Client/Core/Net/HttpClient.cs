/*
 * Routes HTTP calls through one process-wide IHttpClient. That client is set by Initilize or
 * InitilizeWithHeader, which also store default Accept and Content-Type headers and change global
 * ServicePointManager settings. Request and RequestAsync merge those defaults into the caller's
 * headers and pass everything on to the stored client. One of the initializers must run first, or
 * the forward reaches a null client. HttpGet stands apart: it issues a plain GET through
 * HttpWebRequest and returns the body as text.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace Galletro.Client.Core.Net
{
    public static class HttpClient
    {
        private static IHttpClient ms_pClientImp = null;
        /// <summary>
        /// Public and shared by all callers; InitilizeWithHeader clears and refills it, so each
        /// call replaces the earlier defaults.
        /// </summary>
        public static Dictionary<string, string> ms_defaultHeader = new Dictionary<string, string>();


        public static void Initilize(IHttpClient pClient)
        {
            // Same as InitilizeWithHeader, but Accept is text/html instead of that method's
            // application/json default.
            InitilizeWithHeader(pClient, "text/html", "application/x-www-form-urlencoded;charset=utf-8");
        }

        public static void InitilizeWithHeader(IHttpClient pClient, string strAccept = "application/json", string strContentType = "application/x-www-form-urlencoded;charset=utf-8")
        {
            // The callback accepts a server certificate only when there are no SSL policy errors;
            // the setting is process-wide for ServicePointManager-based requests such as HttpGet.
            System.Net.ServicePointManager.ServerCertificateValidationCallback += delegate(object s, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls;

            ms_pClientImp = pClient;
            // Clear before Add, since Add throws on a duplicate key when initializing a second
            // time.
            ms_defaultHeader.Clear();
            ms_defaultHeader.Add("Accept", strAccept);
            ms_defaultHeader.Add("Content-Type", strContentType);
        }

        static void FillHttpHeader(ref Dictionary<string, string> header, string method)
        {
            foreach (KeyValuePair<string, string> defaultPair in ms_defaultHeader)
            {
                // Keys the caller already set win; a dictionary passed in by the caller is changed
                // in place and keeps the added defaults after the call.
                if (!header.ContainsKey(defaultPair.Key))
                {
                    header.Add(defaultPair.Key, defaultPair.Value);
                }
            }
        }

        public static HttpResult Request(string url, Dictionary<string, string> body, string method = "GET", Dictionary<string, string> header = null, int nTimeout = 30000, int nRWTime = 30000)
        {
            if (header == null)
            {
                header = new Dictionary<string, string>();
            }
            FillHttpHeader(ref header, method);
            return ms_pClientImp.Request(url, body, method, header, nTimeout, nRWTime);
        }

        public static HttpAsyncResult RequestAsync(string url, Dictionary<string, string> body, HttpAsyncCallback cb = null, string method = "GET", Dictionary<string, string> header = null, int nTimeout = 30000, int nRWTime = 30000)
        {
            if (header == null)
            {
                header = new Dictionary<string, string>();
            }
            FillHttpHeader(ref header, method);
            return ms_pClientImp.RequestAsync(url, body, cb, method, header, nTimeout, nRWTime);
        }

        public static string HttpGet(System.Uri uri)
        {
            // Uses HttpWebRequest directly, so neither the stored default headers nor the
            // IHttpClient implementation apply here; error status codes surface as a WebException
            // from GetResponse.
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(uri);
            request.Method = "GET";
            request.ContentType = "text/html;charset=UTF-8";

            System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse();
            System.IO.Stream s = response.GetResponseStream();
            System.IO.StreamReader sr = new System.IO.StreamReader(s, Encoding.GetEncoding("utf-8"));
            String all = sr.ReadToEnd();

            sr.Close();
            s.Close();
            return all;
        }

    }

}
