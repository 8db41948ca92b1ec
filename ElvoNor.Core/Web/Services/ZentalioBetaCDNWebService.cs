/*
 * Web service bound to the beta API base address, whose trailing slash lets relative paths append
 * after the api segment.
 */
using System;
using System.Net.Http;
using ElvoNor.Analytics;

namespace ElvoNor.Core.Web.Services
{
    public class ZentalioBetaCDNWebService : WebServiceBase
    {
        private const string ZENTALIO_BETA_CDN_URI = "https://beta.example/api/";

        public ZentalioBetaCDNWebService(HttpClient client, IAnalyzer analytics) : base(client, analytics)
        {
            client.BaseAddress = new Uri(ZENTALIO_BETA_CDN_URI);
        }
    }
}
