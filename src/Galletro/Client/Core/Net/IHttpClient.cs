/*
 * Declares an HTTP client with a blocking Request and a RequestAsync that returns a handle and can
 * also call an HttpAsyncCallback; method defaults to GET and both timeouts to 30 * 1000.
 */
using System.Collections.Generic;
using Galletro.Client.Core.Util;




namespace Galletro.Client.Core.Net
{
    public delegate void HttpAsyncCallback(HttpAsyncResult result);
    public interface IHttpClient
    {
        HttpResult Request(string url, Dictionary<string, string> body, string method = "GET", Dictionary<string, string> header = null, int nTimeout = 30 * 1000, int nRWTime = 30 * 1000);
        HttpAsyncResult RequestAsync(string url, Dictionary<string, string> body, HttpAsyncCallback cb = null, string method = "GET", Dictionary<string, string> header = null, int nTimeout = 30 * 1000, int nRWTime = 30 * 1000);
    }
}
