/*
 * Calls must come in order. Init fills CurrentVersion and GetBranch reads the branch from the
 * settings, and GetVersions needs both because it copies CurrentVersion and then asks that
 * branch's CDN. LatestVersion changes only on a successful, non-empty answer, and the main window
 * compares the two strings for inequality, so any different answer counts as an update, even an
 * older one. DownloadInstaller builds the file name from LatestVersion and uses the same branch.
 * Every branch other than Stable goes through BetaQuery, which appends the branch and the escaped
 * key.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using ElvoNor.Core.Enums;
using ElvoNor.Core.Static;
using ElvoNor.Core.Web;
using ElvoNor.Models.Beta;
using ElvoNor.Models.Development;

namespace ElvoNor.Models.Updater
{
    public interface IUpdateInformation
    {
        string CurrentVersion { get; }
        string LatestVersion { get; }
        bool AiOUpdateAvailable { get; set; }
        Branch Branch { get; }

        void Init();
        Task GetBranch();
        Task GetVersions();
        Task<int> DownloadInstaller(string path);
    }

    /// <summary>
    /// The installer's own version against the latest one on the update branch's CDN: the stable
    /// CDN, or the beta CDN with the branch and its key, which decides what it gives.
    /// </summary>
    public class UpdateInformation : ModelBase, IUpdateInformation
    {
        private readonly HttpRequestController _httpRequestController;
        private readonly IBetaInformation _betaInformation;
        private readonly IDevelopmentInformation _developmentInformation;
        private string _currentVersion;
        private string _latestVersion;
        private bool _aiOUpdateAvailable;

        public UpdateInformation(HttpRequestController httpRequestController, IBetaInformation betaInformation, IDevelopmentInformation developmentInformation)
        {
            _httpRequestController = httpRequestController;
            _betaInformation = betaInformation;
            _developmentInformation = developmentInformation;
        }

        public string CurrentVersion
        {
            get => _currentVersion;
            private set
            {
                _currentVersion = value;
                OnPropertyChanged(nameof(CurrentVersion));
            }
        }

        public string LatestVersion
        {
            get => _latestVersion;
            private set
            {
                _latestVersion = value;
                OnPropertyChanged(nameof(LatestVersion));
            }
        }

        public bool AiOUpdateAvailable
        {
            get => _aiOUpdateAvailable;
            set
            {
                _aiOUpdateAvailable = value;
                OnPropertyChanged(nameof(AiOUpdateAvailable));
            }
        }

        public Branch Branch { get; private set; }

        /// <summary>
        /// The running program's own version, stored when the stored one differs.
        /// </summary>
        public void Init()
        {
            CurrentVersion = Assembly.GetEntryAssembly()?.GetName().Version?.ToString(3) ?? "";
            if (AIO_Registry.InstalledVersion != CurrentVersion)
            {
                AIO_Registry.SetInstalledVersion(CurrentVersion);
            }
        }

        public Task GetBranch()
        {
            Branch = AIO_Registry.UpdateBranch;
            return Task.CompletedTask;
        }

        /// <summary>
        /// A failed request leaves LatestVersion at CurrentVersion, so no update is claimed.
        /// </summary>
        public async Task GetVersions()
        {
            LatestVersion = CurrentVersion;
            // Stable uses the bare path. Any other branch calls the beta CDN with the query from
            // BetaQuery and also passes the bare name.
            var response = await (Branch == Branch.Stable
                ? _httpRequestController.ZentalioCDNWebService.GetAsyncAnalytics("version")
                : _httpRequestController.ZentalioBetaCDNWebService.GetAsyncAnalytics(BetaQuery("version"), "version"));
            if (!response.IsSuccessStatusCode) return;

            // Trimmed, so a trailing newline in the answer does not make the two versions differ.
            var version = (await response.Content.ReadAsStringAsync()).Trim();
            if (version != "") LatestVersion = version;
        }

        /// <summary>
        /// The installer of LatestVersion from the same CDN; gives the status code.
        /// </summary>
        public Task<int> DownloadInstaller(string path)
        {
            // Uses the same name pattern as the local path that UpdateController passes in, since
            // both are built from LatestVersion.
            var file = $"Zentalio_AiO_Installer_{LatestVersion}.exe";
            return Branch == Branch.Stable
                ? _httpRequestController.ZentalioCDNWebService.DownloadFileAnalytics(new Uri(file, UriKind.Relative), path)
                : _httpRequestController.ZentalioBetaCDNWebService.DownloadFileAnalytics(new Uri(BetaQuery(file), UriKind.Relative), path, file);
        }

        private string BetaQuery(string file)
        {
            // Any branch other than Beta that reaches this point uses the development key. With
            // Branch Beta and key "ab c", the query for version is version?branch=Beta&key=ab%20c.
            var key = Branch == Branch.Beta ? _betaInformation.Key : _developmentInformation.Key;
            return $"{file}?branch={Branch}&key={Uri.EscapeDataString(key)}";
        }
    }
}
