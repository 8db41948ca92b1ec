/*
 * Holds the common request logic for every service. GetAsyncAnalytics wraps one GET in an
 * Application Insights dependency operation and turns HTTP errors into a returned response.
 * DownloadFileAnalytics builds on it to stream a successful body into a file. Subclasses only set
 * the client's base address, so relative paths passed in resolve against their host.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using ElvoNor.Analytics;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;

namespace ElvoNor.Core.Web.Services
{
    public abstract class WebServiceBase : IWebService
    {
        private readonly IAnalyzer _analytics;
        public HttpClient Client { get; }

        public WebServiceBase(HttpClient client, IAnalyzer analytics)
        {
            _analytics = analytics;
            Client = client;
        }

        public async Task<HttpResponseMessage> GetAsyncAnalytics(string url, string analyticsUrl = "")
        {
            if (analyticsUrl == "")
            {
                analyticsUrl = url;
            }
            // If GetAsync itself throws, this 404 is what the caller gets. If the server answers
            // with an error status, EnsureSuccessStatusCode throws after the assignment, so the
            // real status is returned instead.
            HttpResponseMessage response = new() {StatusCode = HttpStatusCode.NotFound};
            using (_analytics.TelemetryClient.StartOperation<DependencyTelemetry>(analyticsUrl))
            {
                try
                {
                    response = await Client.GetAsync(url);
                    response.EnsureSuccessStatusCode();
                }
                catch (HttpRequestException e)
                {
                    _analytics?.TelemetryClient.TrackException(e);
                }
            }

            return response;
        }

        public async Task<int> DownloadFileAnalytics(Uri _remoteUri, string _path, string analyticsUrl = "")
        {
            if (analyticsUrl == "")
            {
                analyticsUrl = _remoteUri.ToString();
            }
            
            // Only exactly 200 counts as success; for example, a 404 or a 204 returns its code at
            // once and no file is created or touched.
            HttpResponseMessage response = await GetAsyncAnalytics(_remoteUri.ToString(), analyticsUrl);
            int _statusCode = (int) response.StatusCode;

            if (_statusCode != 200)
            {
                return _statusCode;
            }

            using Stream stream = await response.Content.ReadAsStreamAsync();
            using FileStream fileStream = new FileInfo(_path).Create();
            await stream.CopyToAsync(fileStream);

            return _statusCode;
        }
    }
}
