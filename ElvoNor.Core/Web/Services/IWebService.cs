/*
 * Declares the shared HttpClient plus two default members, which WebServiceBase replaces with its
 * own public versions.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ElvoNor.Core.Web.Services
{
    /// <summary>
    /// IWebServices are just basic wrappers for webrequests.
    /// </summary>
    public interface IWebService
    {
        HttpClient Client { get; }

        async Task<HttpResponseMessage> GetAsyncAnalytics(string url, string analyticsUrl = "")
        {
            await Task.Delay(1);
            return new HttpResponseMessage();
        }

        /// <summary>
        /// The default 0 never equals 200, so callers treat it as a failed download.
        /// </summary>
        async Task<int> DownloadFileAnalytics(Uri _remoteUri, string _path, string analyticsUrl = "")
        {
            await Task.Delay(1);
            return 0;
        }
    }
}
