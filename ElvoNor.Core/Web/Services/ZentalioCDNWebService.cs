/*
 * Web service bound to the downloads CDN base address, used by the resource assembly download with
 * a relative path.
 */
using System;
using System.Net.Http;
using ElvoNor.Analytics;

namespace ElvoNor.Core.Web.Services
{
    public class ZentalioCDNWebService: WebServiceBase
    {
        private const string ZENTALIO_CDN_URI = "https://downloads.example/";

        public ZentalioCDNWebService(HttpClient client, IAnalyzer analytics) : base(client, analytics)
        {
            client.BaseAddress = new Uri(ZENTALIO_CDN_URI);
        }
    }
}
