/*
 * Runs an update check while the view model is built. It initializes the model, fetches the branch
 * and then the versions, and posts status text between steps. The update flag is set from the
 * fetched versions.
 */
using ElvoNor.Models.Updater;
using System.Threading.Tasks;

namespace ElvoNor.ViewModels
{
    public class UpdateInformationViewModel : ViewModelBase
    {
        private readonly IUpdateInformation _updateInformation;

        public UpdateInformationViewModel(IUpdateInformation updateInformation, ProgressViewModel progress)
        {
            updateInformation.Init();
            // Only sets text and does not show the progress bar.
            progress.SetProgressText(Localization.Resource1.InitCheckingForUpdates);
            // Wait blocks the constructor until the fetch ends, and any failure surfaces as an
            // AggregateException.
            Task.Run(() => { return updateInformation.GetBranch(); }).Wait();
            progress.SetProgressText(Localization.Resource1.CheckingVersion);
            // get versions of both, Zentalio and AiO sources.
            Task.Run(() => { return updateInformation.GetVersions(); }).Wait();

            // now check which versions are the same and apply changes.
            updateInformation.AiOUpdateAvailable = (updateInformation.CurrentVersion != updateInformation.LatestVersion);
            _updateInformation = updateInformation;
        }

        public IUpdateInformation Model
        {
            get
            {
                return _updateInformation;
            }
        }
    }
}
