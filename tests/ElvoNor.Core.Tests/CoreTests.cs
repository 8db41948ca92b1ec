/*
 * Exercises two core pieces without a network. The download service goes through an HttpClient
 * whose handler returns fixed bytes, and ActionB.StartProcess runs real shell processes. Both
 * tests share one analyzer instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ElvoNor.Analytics;
using ElvoNor.Core;
using ElvoNor.Core.Web.Services;
using Xunit;

namespace ElvoNor.Core.Tests
{
    public class CoreTests
    {
        private static readonly IAnalyzer Analytics = new LiveMetrics(false, new CloudRoleNameTelemetryInitializer());

        /// <summary>
        /// Answers every request with the same bytes, as a file server does for one file.
        /// </summary>
        private sealed class OneFileHandler : HttpMessageHandler
        {
            private readonly byte[] _file;

            public OneFileHandler(byte[] file)
            {
                _file = file;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Each call gets a new response, and the request's URI and method are ignored.
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(_file) });
            }
        }

        [Fact]
        public async Task DownloadOverALargerFileKeepsOnlyTheDownloadedBytes()
        {
            var path = Path.GetTempFileName();
            // The file first holds 100 bytes, more than the 3 downloaded, so writing over it
            // without truncating would leave 97 stale 0xFF bytes after the first three.
            File.WriteAllBytes(path, Enumerable.Repeat((byte)0xFF, 100).ToArray());
            var download = new byte[] { 1, 2, 3 };
            var service = new ZentalioCDNWebService(new HttpClient(new OneFileHandler(download)), Analytics);

            // A relative URI is enough here because the handler never looks at it.
            int status = await service.DownloadFileAnalytics(new Uri("vc_redist.x64.exe", UriKind.Relative), path);

            Assert.Equal(200, status);
            Assert.Equal(download, File.ReadAllBytes(path));
        }

        [Fact]
        public async Task StartProcessDrainsTheOutputAndTellsWhenNothingStarted()
        {
            var actions = new ActionB(Analytics, null);

            // A megabyte of output fills any pipe; the call must still come back once the child exits.
            bool started = await actions.StartProcess("sh", "-c \"head -c 1000000 /dev/zero\"", elevated: false, isPipe: true)
                .WaitAsync(TimeSpan.FromSeconds(30));
            Assert.True(started);

            // A random name under the temp folder matches no existing program, so nothing starts
            // and false is expected.
            Assert.False(await actions.StartProcess(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), "", elevated: false));
        }
    }
}
