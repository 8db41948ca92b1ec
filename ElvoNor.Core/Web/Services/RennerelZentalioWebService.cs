/*
 * Web service bound to the service API base address, which ends in a slash so relative paths
 * append after the api segment.
 */
using System;
using System.Net.Http;
using ElvoNor.Analytics;

namespace ElvoNor.Core.Web.Services
{
    public class RennerelZentalioWebService: WebServiceBase
    {
        private const string RENNEREL_ZENTALIO_API = "https://service.example/api/";

        public RennerelZentalioWebService(HttpClient client, IAnalyzer analytics) : base(client, analytics)
        {
            client.BaseAddress = new Uri(RENNEREL_ZENTALIO_API);
        }
    }
}
