/*
 * Makes sure a resource assembly is in the local downloads folder, fetching it from the CDN
 * service when missing, then loads it into the running process with Assembly.LoadFrom.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using ElvoNor.Core.Static;
using ElvoNor.Core.Web;
using ElvoNor.Localization;

namespace ElvoNor.Core
{
    public class AssemblyLoader
    {
        private readonly HttpRequestController _httpRequestController;

        public AssemblyLoader(HttpRequestController httpRequestController)
        {
            _httpRequestController = httpRequestController;
        }

        public async Task TryLoadAssembly(Action<string> callback)
        {
            string assemblyFullName = Path.Combine(MagicStrings.AiO_LocalDownloads,
                "ElvoNor.Resources.dll");
            if (!File.Exists(assemblyFullName))
            {
                callback.Invoke(Resource1.DownloadingImageLibrary);
                // The relative path resolves against the CDN client's base address; with no
                // analytics name given, the URI string becomes the telemetry operation name.
                int status = await _httpRequestController.ZentalioCDNWebService.DownloadFileAnalytics(
                    new Uri("zentalio-aio-installer-backgrounds-v1", UriKind.RelativeOrAbsolute),
                    assemblyFullName
                );
                // A failed download leaves no file, so there is nothing to load.
                if (status != 200) return;
            }

            Assembly.LoadFrom(assemblyFullName);
        }
    }
}
