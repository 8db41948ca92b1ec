using System.IO;
using System.Threading.Tasks;
using ElvoNor.Core;
using ElvoNor.Core.Static;

namespace ElvoNor.Models.Updater
{
    /// <summary>
    /// Downloads the latest installer and starts it.
    /// </summary>
    public class UpdateController
    {
        private readonly IUpdateInformation _updateInformation;
        private readonly ActionB _actionB;

        public UpdateController(IUpdateInformation updateInformation, ActionB actionB)
        {
            _updateInformation = updateInformation;
            _actionB = actionB;
        }

        /// <summary>
        /// False when the download failed and nothing was started.
        /// </summary>
        public async Task<bool> Update()
        {
            var installer = Path.Combine(MagicStrings.AiO_LocalDownloads, $"Zentalio_AiO_Installer_{_updateInformation.LatestVersion}.exe");
            if (!File.Exists(installer) && await _updateInformation.DownloadInstaller(installer) != 200)
            {
                return false;
            }

            await _actionB.StartProcess(installer, "");
            return true;
        }
    }
}
