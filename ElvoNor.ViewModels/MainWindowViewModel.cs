/*
 * Drives the main window on top of the shared view-model base, which receives ActionB, the
 * background runner, the progress and dialog parts and analytics. WindowLoaded is the start-up
 * sequence. It starts the elevated helper and waits for it first, then handles the redistributable
 * and the image library, and opens a start-up file only while the helper is running. Commands are
 * built on the first read of their property and kept in their fields. The settings hold no state
 * of their own: they read and write AIO_Registry directly and raise change notification after each
 * write. UpdateInstaller does nothing until UpdateCheck has set AiOUpdateAvailable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ElvoNor.Analytics;
using ElvoNor.Core;
using ElvoNor.Core.Enums;
using ElvoNor.Core.Pipes;
using ElvoNor.Core.Static;
using ElvoNor.Localization;
using ElvoNor.Models.Debug;
using ElvoNor.Models.Rennerel;
using ElvoNor.Models.Updater;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Xaml.Behaviors.Core;

namespace ElvoNor.ViewModels
{
    /// <summary>
    /// The main window: its start-up work, the windows it opens, the tools' upkeep, the installer's
    /// update and the settings.
    /// </summary>
    public class MainWindowViewModel : ViewModelExpandedBase
    {
        private readonly UpdateInformationViewModel _updateInformationViewModel;
        private readonly UpdateController _updateController;
        private readonly AssemblyLoader _assemblyLoader;

        /// <summary>
        /// Backing fields for the commands. Each field is filled once, on the first read of its
        /// property.
        /// </summary>
        ICommand openCustomProfile;
        ICommand openWorkspaceManager;
        ICommand uninstallAllTools;
        ICommand addToPath;
        ICommand checkForUpdates;
        ICommand updateInstaller;

        public MainWindowViewModel(
            DebugInformation debugInformation,
            ProgressViewModel progressViewModel,
            ActionB actionB,
            IBackgroundRunner backgroundRunner,
            IDialogCoordinator dialogCoordinator,
            IAnalyzer analytics,
            IRennerelInformation rennerelInformation,
            UpdateInformationViewModel updateInformationViewModel,
            UpdateController updateController,
            AssemblyLoader assemblyLoader
        ) : base(
            debugInformation,
            progressViewModel,
            actionB,
            backgroundRunner,
            dialogCoordinator,
            analytics
        )
        {
            RennerelInformation = rennerelInformation;
            _updateInformationViewModel = updateInformationViewModel;
            _updateController = updateController;
            _assemblyLoader = assemblyLoader;
        }

        public IRennerelInformation RennerelInformation { get; }

        /// <summary>
        /// Read through the view model on every access, so it follows whichever model that view
        /// model holds.
        /// </summary>
        public IUpdateInformation UpdateInformation => _updateInformationViewModel.Model;

        /// <summary>
        /// The profile or suite that the program was started with, or null.
        /// </summary>
        public string StartupFile { get; set; }

        /// <summary>
        /// Starts the background helper and waits for it before any request can go out, then
        /// installs the VC redistributable when it is missing and loads the image library. Once
        /// the helper is connected, a start-up file is imported in the custom profile window.
        /// </summary>
        public async Task WindowLoaded()
        {
            ProgressViewModel.UpdateText(Resource1.StartingBackgroundRunner);
            // As in the other StartProcess calls, the third and fourth arguments set elevated and
            // isPipe. Whether the helper came up is read from ClientPipe.ClientProcess right
            // after.
            await ActionB.StartProcess(Path.Combine(AppContext.BaseDirectory, "ElvoNor.BackgroundRunner.exe"), "", true, true);
            // Null means the helper is not running. Start-up then carries on without it, and the
            // start-up file at the end is skipped.
            if (ClientPipe.ClientProcess == null)
            {
                DialogCallback(Resource1.Error, Resource1.BackgroundRunnerNotStarted);
            }
            else
            {
                // The helper must be connected as the pipe client before any request goes out,
                // because each request waits for an answer line.
                await BackgroundRunner.WaitForClient();
            }

            // The redistributable is downloaded and installed only when the stored version is not
            // valid, with errors reported through DialogCallback.
            if (!AIO_Registry.ValidRedistVersion())
            {
                ProgressViewModel.UpdateText(Resource1.InstallingRedistributable);
                await ActionB.DownloadAndInstallRedistVersion(DialogCallback);
            }

            if (AIO_Registry.CustomBackgroundsMode)
            {
                // Runs only with custom backgrounds turned on, and TryLoadAssembly reports its
                // steps as progress text.
                await _assemblyLoader.TryLoadAssembly(ProgressViewModel.UpdateText);
            }
            // Stops the progress overlay after all the steps above, whichever of them ran.
            ProgressViewModel.ProgressStop();

            // Without a running helper, the start-up file is not opened at all.
            if (StartupFile != null && ClientPipe.ClientProcess != null)
            {
                await ((CustomProfileViewModel)WindowService.OpenWindow(WindowType.CustomProfile)).InitPage(StartupFile, true);
            }
        }

        /// <summary>
        /// Reads the latest version again; unless silent, tells the user when an update is there.
        /// </summary>
        public async Task UpdateCheck(bool silent)
        {
            await UpdateInformation.GetBranch();
            await UpdateInformation.GetVersions();
            // This is plain string inequality. CurrentVersion 1.4.2 against LatestVersion 1.4.1
            // still sets it true, while a failed request leaves the two equal and sets it false.
            UpdateInformation.AiOUpdateAvailable = (UpdateInformation.CurrentVersion != UpdateInformation.LatestVersion);
            if (!silent && UpdateInformation.AiOUpdateAvailable)
            {
                DialogCallback(Resource1.UpdateAvailableTitle, string.Format(Resource1.UpdateAvailable, UpdateInformation.LatestVersion));
            }
        }

        #region Commands
        public ICommand OpenCustomProfile
        {
            get
            {
                return openCustomProfile ?? (openCustomProfile = new ActionCommand(async () =>
                {
                    await ((CustomProfileViewModel)WindowService.OpenWindow(WindowType.CustomProfile)).InitPage();
                }));
            }
        }

        public ICommand OpenWorkspaceManager
        {
            get
            {
                return openWorkspaceManager ?? (openWorkspaceManager = new ActionCommand(() =>
                {
                    WindowService.OpenWindow(WindowType.WorkspaceManager);
                }));
            }
        }

        public ICommand UninstallAllTools
        {
            get
            {
                return uninstallAllTools ?? (uninstallAllTools = new ActionCommand(async () =>
                {
                    // Passes the helper so that uninstalling can send it requests. The progress
                    // overlay is stopped once the call returns.
                    await ActionB.UninstallAllTools(ProgressViewModel.UpdateText, DialogCallback, DialogYesNoCallback, BackgroundRunner);
                    ProgressViewModel.ProgressStop();
                }));
            }
        }

        public ICommand AddToPath
        {
            get
            {
                return addToPath ?? (addToPath = new ActionCommand(async () =>
                {
                    int result = await SetPath.ProcessMain();
                    DialogCallback(Resource1.SetPathTitle, result switch
                    {
                        0 => Resource1.SetPathDone,
                        1 => Resource1.SetPathNotReadable,
                        2 => Resource1.SetPathTooLong,
                        _ => Resource1.SetPathNotAccepted
                    });
                    // RegistryValueTest is computed rather than stored, so the view sees the new
                    // Path state only after this notification.
                    OnPropertyChanged(nameof(RegistryValueTest));
                }));
            }
        }

        /// <summary>
        /// True when the tools' folder is on the user's Path.
        /// </summary>
        public bool RegistryValueTest => SetPath.RegistryValueTest;

        public ICommand CheckForUpdates
        {
            get
            {
                return checkForUpdates ?? (checkForUpdates = new ActionCommand(async () =>
                {
                    await UpdateCheck(false);
                }));
            }
        }

        /// <summary>
        /// Downloads and starts the new installer, then ends the program for it.
        /// </summary>
        public ICommand UpdateInstaller
        {
            get
            {
                return updateInstaller ?? (updateInstaller = new ActionCommand(async () =>
                {
                    // Does nothing until an update check has set AiOUpdateAvailable.
                    if (!UpdateInformation.AiOUpdateAvailable) return;

                    ProgressViewModel.UpdateText(string.Format(Resource1.ProgressCombined2, Resource1.Updating, UpdateInformation.LatestVersion));
                    // True means the new installer was started, so the program quits at once.
                    // False covers both a failed download and a start that did not happen.
                    if (await _updateController.Update())
                    {
                        Application.Current.Shutdown();
                        return;
                    }
                    ProgressViewModel.ProgressStop();
                    DialogCallback(Resource1.Error, Resource1.UpdateDownloadFailed);
                }));
            }
        }
        #endregion

        #region Settings
        public Branch[] Branches => Enum.GetValues<Branch>();

        public Branch UpdateBranch
        {
            get { return AIO_Registry.UpdateBranch; }
            set
            {
                // Only stored here. UpdateInformation reads it on its next GetBranch, which
                // happens at the next update check.
                AIO_Registry.SetUpdateBranch(value);
                OnPropertyChanged(nameof(UpdateBranch));
            }
        }

        /// <summary>
        /// Only languages that have an entry in LanguageInfo.Mapping are offered.
        /// </summary>
        public Language[] Languages => LanguageInfo.Mapping.Keys.ToArray();

        /// <summary>
        /// Takes effect at the next start.
        /// </summary>
        public Language UserLanguage
        {
            get { return AIO_Registry.UserLanguage; }
            set
            {
                AIO_Registry.SetUserLanguage(value);
                OnPropertyChanged(nameof(UserLanguage));
            }
        }

        public string LicenseKey
        {
            // Shows only the stored setting. RennerelLicense.Key can also come from the key file,
            // which this getter does not show.
            get { return AIO_Registry.RennerelLicense; }
            set
            {
                AIO_Registry.SetLicenseKey(value);
                OnPropertyChanged(nameof(LicenseKey));
            }
        }

        /// <summary>
        /// The modes a user sets; IgnoreLicenseCheck is none of them.
        /// </summary>
        public List<ModeSetting> Modes { get; } = Enum.GetValues<AIO_Registry.AiORegistryMode>()
            .Where(x => x != AIO_Registry.AiORegistryMode.IgnoreLicenseCheck)
            .Select(x => new ModeSetting(x))
            .ToList();
        #endregion
    }

    /// <summary>
    /// One mode of the settings, read and written through AIO_Registry at once.
    /// </summary>
    public class ModeSetting
    {
        public ModeSetting(AIO_Registry.AiORegistryMode mode)
        {
            Mode = mode;
        }

        public AIO_Registry.AiORegistryMode Mode { get; }

        /// <summary>
        /// Looks up the resource string named exactly like the mode, in Resource1.Culture; a mode
        /// without such a string gives null.
        /// </summary>
        public string Label => Resource1.ResourceManager.GetString(Mode.ToString(), Resource1.Culture);

        /// <summary>
        /// Nothing is cached: every read goes to AIO_Registry, and setting the value raises no
        /// change notification.
        /// </summary>
        public bool IsOn
        {
            get { return AIO_Registry.GetMode(Mode); }
            set { AIO_Registry.SetMode(Mode, value); }
        }
    }
}
