using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using ElvoNor.Core.Static;

namespace ElvoNor.Models.Updater
{
    /// <summary>
    /// Downloads the latest installer and starts it.
    /// </summary>
    public class UpdateController
    {
        private readonly IUpdateInformation _updateInformation;

        public UpdateController(IUpdateInformation updateInformation)
        {
            _updateInformation = updateInformation;
        }

        /// <summary>
        /// False when the download failed or the installer could not be started.
        /// </summary>
        public async Task<bool> Update()
        {
            var installer = Path.Combine(MagicStrings.AiO_LocalDownloads, $"Zentalio_AiO_Installer_{_updateInformation.LatestVersion}.exe");
            if (!File.Exists(installer) && await _updateInformation.DownloadInstaller(installer) != 200)
            {
                return false;
            }

            try
            {
                // Started elevated and not waited for, so the program can quit and let it replace
                // the program's files.
                Process.Start(new ProcessStartInfo(installer) { UseShellExecute = true, Verb = "runas" });
            }
            catch (Win32Exception)
            {
                // The elevation prompt was declined, or the file can't be started.
                return false;
            }
            return true;
        }
    }
}
