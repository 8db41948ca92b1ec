/*
 * Web service bound to the market API base address; the trailing slash keeps the api segment when
 * relative paths are appended.
 */
using System;
using System.Net.Http;
using ElvoNor.Analytics;

namespace ElvoNor.Core.Web.Services
{
    public class RennerelMarketWebService : WebServiceBase
    {
        private const string RENNEREL_MARKET_API = "https://store.example/api/";

        public RennerelMarketWebService(HttpClient client, IAnalyzer analytics) : base(client, analytics)
        {
            client.BaseAddress = new Uri(RENNEREL_MARKET_API);
        }
    }
}
