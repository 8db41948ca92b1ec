/*
 * Talks to two store web services through the injected HttpRequestController and reports to the UI
 * only through its two events. GetAllDownloads checks the key first, asks for the download list
 * only after that succeeds, and caches the list in a temp file that later calls may read instead.
 * FetchProfile works from disk alone. DownloadAndInstallItemAsync reuses a file already in the
 * downloads folder and hands it to the elevated background runner.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ElvoNor.Core.Enums;
using ElvoNor.Core.Helpers;
using ElvoNor.Core.Helpers.EventArgs;
using ElvoNor.Core.Pipes;
using ElvoNor.Core.Static;
using ElvoNor.Core.Web;
using ElvoNor.Localization;
using ElvoNor.Models.ZentalioTools;
using Newtonsoft.Json;

namespace ElvoNor.Models.Rennerel
{
    /// <summary>
    /// The store: the licence check, the download list and the downloads themselves.
    /// </summary>
    public class RennerelStore
    {
        // events
        public event EventHandler<DialogTriggeredEventArgs> DialogTriggered;
        public event EventHandler<ProgressTriggeredEventArgs> ProgressTriggered;

        private readonly HttpRequestController _httpRequestController;

        public RennerelStore(HttpRequestController httpRequestController)
        {
            _httpRequestController = httpRequestController;
        }

        /// <summary>
        /// The saved profile from path, or the local profile when path is "". Installers that lie
        /// beside it (an unpacked suite) are copied into the local downloads.
        /// </summary>
        public static async Task<List<ZentalioTool>> FetchProfile(string path)
        {
            // An empty path means the local profile; a missing file gives an empty list rather
            // than an error.
            var profilePath = path == "" ? MagicStrings.AiO_LocalProfile : path;
            if (!File.Exists(profilePath)) return new List<ZentalioTool>();

            if (path != "")
            {
                // GetFullPath comes first, so a bare file name such as profile.json still yields a
                // folder to search: the current one.
                foreach (var installer in Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(path)), "*.Installer.exe"))
                {
                    File.Copy(installer, Path.Combine(MagicStrings.AiO_LocalDownloads, Path.GetFileName(installer)), true);
                }
            }

            // The null check covers a profile file that holds the JSON literal null.
            return JsonConvert.DeserializeObject<List<ZentalioTool>>(await File.ReadAllTextAsync(profilePath)) ?? new List<ZentalioTool>();
        }

        /// <summary>
        /// Asks the store about the licence's key, then for the download list it gives that key.
        /// </summary>
        public async Task<ZentalioDownloadFile[]> GetAllDownloads(IRennerelLicense license, bool useCache)
        {
            // The cached list is returned without asking the store, so the licence state and
            // username are left as they were.
            if (useCache && File.Exists(MagicStrings.AiO_LocalRennerelTemp))
            {
                return JsonConvert.DeserializeObject<ZentalioDownloadFile[]>(await File.ReadAllTextAsync(MagicStrings.AiO_LocalRennerelTemp));
            }

            // Escaped once and reused in both queries, so characters such as + or & in a key stay
            // inside the value: a+b is sent as a%2Bb.
            var key = Uri.EscapeDataString(license.Key);
            var licenseResponse = await _httpRequestController.RennerelZentalioService.GetAsyncAnalytics($"license?key={key}", "license");
            if (!licenseResponse.IsSuccessStatusCode)
            {
                OnRequestFailed((int)licenseResponse.StatusCode);
                // An empty array, not null, so callers can iterate the result after a failure.
                return Array.Empty<ZentalioDownloadFile>();
            }
            var answer = System.Text.Json.JsonSerializer.Deserialize<ZentalioAPIResponse>(await licenseResponse.Content.ReadAsStringAsync());
            // Any answer that is not allowed counts as Expired; NotFound comes only from the
            // licence itself when it has no key.
            license.State = answer.Allowed ? RennerelLicenseState.Valid : RennerelLicenseState.Expired;
            license.Username = answer.Username;

            var downloadsResponse = await _httpRequestController.RennerelMarketWebService.GetAsyncAnalytics($"downloads?key={key}", "downloads");
            if (!downloadsResponse.IsSuccessStatusCode)
            {
                OnRequestFailed((int)downloadsResponse.StatusCode);
                return Array.Empty<ZentalioDownloadFile>();
            }
            // The raw text is cached before parsing, so the cache file holds the store's answer as
            // sent.
            var downloads = await downloadsResponse.Content.ReadAsStringAsync();
            // The temp folder may not exist yet, and writing the cache file needs it.
            Directory.CreateDirectory(MagicStrings.AiO_LocalTemp);
            await File.WriteAllTextAsync(MagicStrings.AiO_LocalRennerelTemp, downloads);

            return JsonConvert.DeserializeObject<ZentalioDownloadFile[]>(downloads);
        }

        private void OnRequestFailed(int status)
        {
            DialogTriggered?.Invoke(this, new DialogTriggeredEventArgs(Resource1.Error, string.Format(Resource1.StoreRequestFailed, status)));
        }

        /// <summary>
        /// Downloads the file when it isn't there yet, then sends exactly one request to the
        /// background runner: an installer is run headless or not as the settings say, a plain
        /// file is copied into the tools' bin folder.
        /// </summary>
        public async Task DownloadAndInstallItemAsync(string fullName, bool isInstaller, IRennerelLicense license, IBackgroundRunner backgroundRunner, string localPath)
        {
            // A file already at this path from an earlier call skips the download.
            var file = localPath != "" ? localPath : Path.Combine(MagicStrings.AiO_LocalDownloads, fullName);

            if (!File.Exists(file))
            {
                ProgressTriggered?.Invoke(this, new ProgressTriggeredEventArgs(string.Format(Resource1.ProgressCombined2, Resource1.Downloading, fullName)));
                var remoteUri = new Uri($"download?key={Uri.EscapeDataString(license.Key)}&file={Uri.EscapeDataString(fullName)}", UriKind.Relative);
                int status = await _httpRequestController.RennerelMarketWebService.DownloadFileAnalytics(remoteUri, file, "download/" + fullName);
                if (status != 200)
                {
                    OnRequestFailed(status);
                }
            }

            if (isInstaller)
            {
                AIO_Registry.ToggleHeadlessInstall(AIO_Registry.HeadlessMode);
                // The helper splits this at its last comma, so C:\Downloads\Tool.Installer.exe,/S
                // runs the installer with /S and answers with an error if it exits non-zero.
                await backgroundRunner.SendRequest(file + ",/S");
            }
            else
            {
                // The quoted pair is what the helper's copy request expects; it creates the bin
                // folder if needed and overwrites a same-named file.
                await backgroundRunner.SendRequest($"AiO_Copy:\"{file}\",\"{SetPath.ZentalioBinPath}\"", true);
            }
        }
    }
}
