/*
 * Web service whose client resolves relative request paths, such as the vc_redist path, against
 * the Microsoft host set as its base address.
 */
using System;
using System.Net.Http;
using ElvoNor.Analytics;

namespace ElvoNor.Core.Web.Services
{
    public class MicrosoftWebService : WebServiceBase
    {
        private const string MICROSOFT_API = "https://aka.ms/";

        public MicrosoftWebService(HttpClient client, IAnalyzer analytics) : base(client, analytics)
        {
            client.BaseAddress = new Uri(MICROSOFT_API);
        }
    }
}
