/*
 * Backs the window where a user edits an install profile of tools. It loads a plain profile or a
 * zipped suite, exposes the commands the view binds to, and runs install, uninstall, update,
 * download, launch, readme, import, save and export actions on the profile's tools. Most actions
 * follow the same path: they show text through ProgressViewModel, pass the download or file action
 * to RennerelStore or BackgroundRunner, and wait for BackgroundRunner messages. They then refresh
 * the tool with GetInformation, save the profile and ask ParentVM to re-check. InitPage sets the
 * profile's path and calls Init, and the commands then act on the ToolsProfiles that this loads.
 * Installs put missing dependencies ahead of the chosen tool, and uninstalls work out which
 * dependencies no other remaining tool still needs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors.Core;
using ElvoNor.Analytics;
using ElvoNor.Core;
using ElvoNor.Core.Static;
using ElvoNor.Core.Pipes;
using ElvoNor.Localization;
using ElvoNor.Models.Rennerel;
using ElvoNor.Models.Debug;
using ElvoNor.Models.ZentalioTools;
using MahApps.Metro.Controls.Dialogs;

namespace ElvoNor.ViewModels
{
    /// <summary>
    /// View model for the custom install profile window. It shares one IZentalioToolsInstallProfile
    /// instance with the view through InstallProfile.
    /// </summary>
    public class CustomProfileViewModel : ViewModelExpandedBase
    {
        /// <summary>
        /// Store that downloads and installs items; its dialog and progress events are wired in the
        /// constructor.
        /// </summary>
        private readonly RennerelStore _rennerelStore;
        /// <summary>
        /// The profile whose ToolsProfiles every command reads and changes, and which most commands
        /// save afterwards.
        /// </summary>
        private readonly IZentalioToolsInstallProfile _zentalioToolsInstallProfile;

        public CustomProfileViewModel(
            IDialogCoordinator dialogCoordinator,
            IAnalyzer analytics,
            ActionB actionB,
            IBackgroundRunner backgroundRunner,
            RennerelStore rennerelStore,
            ProgressViewModel progressViewModel,
            DebugInformation debugInformation,
            IZentalioToolsInstallProfile zentalioToolsInstallProfile
        ) : base(
            debugInformation,
            progressViewModel,
            actionB,
            backgroundRunner,
            dialogCoordinator,
            analytics
        )
        {
            _rennerelStore = rennerelStore;
            _zentalioToolsInstallProfile = zentalioToolsInstallProfile;

            // Events raised by the store and by the profile are routed to this view model, so
            // their dialogs and progress show in this window. Both ProgressTriggered events share
            // one handler.
            _rennerelStore.DialogTriggered += OnDialogTriggered;
            _rennerelStore.ProgressTriggered += OnProgressTriggered;
            zentalioToolsInstallProfile.ProgressTriggered += OnProgressTriggered;
        }

        /// <summary>
        /// Loads the profile chosen by the file's extension: ".maios" is unpacked and its included
        /// tools are installed, ".maiop" is loaded as it is, and any other value, including the
        /// default empty string, is passed straight to the profile as its path. With onStart true,
        /// a successful suite or non-empty profile import is saved at once, and PerformSaveProfile
        /// also closes the window.
        /// </summary>
        internal async Task InitPage(string importedObject = "", bool onStart = false)
        {
            Analytics.TelemetryClient.TrackEvent("Opened custom install profile");
            Analytics.TelemetryClient.TrackPageView("Custom profile window");

            // Times the whole load, including any installs done for a suite, for the metric sent
            // at the end.
            Stopwatch stopwatch = Stopwatch.StartNew();
            ProgressViewModel.UpdateText(Resource1.FetchingDataFromRennerel);

            // The comparison is exact and case-sensitive, so "x.MAIOS" falls through to the last
            // branch.
            if (Path.GetExtension(importedObject) ==  ".maios")
            {
                Analytics.TelemetryClient.TrackEvent("Imported custom install suite");
                // The suite is unpacked into a fixed folder under the local temp path, so each
                // import replaces the previous one.
                var directoryToUnpackTo = Path.Combine(MagicStrings.AiO_LocalTemp, "suite_extract");
                if(Directory.Exists(directoryToUnpackTo))
                {
                    // The old folder is removed first because ExtractToDirectory throws when a
                    // file it would write already exists.
                    Directory.Delete(directoryToUnpackTo, true);
                }
                ZipFile.ExtractToDirectory(importedObject, directoryToUnpackTo);
                // A suite archive is expected to carry its profile as aio_suite_profile.json at
                // its root; Init then reads it from the extract folder.
                _zentalioToolsInstallProfile.ProfilePath = Path.Combine(directoryToUnpackTo, "aio_suite_profile.json");
                await _zentalioToolsInstallProfile.Init();
                // Each tool marked Included in the suite's profile is installed with
                // skipDependencies true, so no dependency prompt appears and each install uses the
                // tool's default installer. Installs run one after another because each is
                // awaited.
                foreach (var tool in _zentalioToolsInstallProfile.ToolsProfiles)
                {
                    if(tool.Included == true)
                    {
                        await PerformInstallTool(tool, true);
                    }
                }
                if(onStart == true)
                {
                    PerformSaveProfile();
                }
            }
            else if(Path.GetExtension(importedObject) == ".maiop")
            {
                Analytics.TelemetryClient.TrackEvent("Imported custom install profile");
                _zentalioToolsInstallProfile.ProfilePath = importedObject;
                await _zentalioToolsInstallProfile.Init();
                // The non-empty check only matters when a caller passes onStart with an empty
                // value, which the extension test already rules out.
                if(onStart == true && importedObject != "")
                {
                    PerformSaveProfile();
                }
            }
            else
            {
                // With no recognised extension the value is used as the profile path unchanged,
                // which is how the window opens with its default profile.
                _zentalioToolsInstallProfile.ProfilePath = importedObject;
                await _zentalioToolsInstallProfile.Init();
            }
            // InstallProfile returns the same object, so the notification is what makes bindings
            // re-read the reloaded tool list.
            OnPropertyChanged(nameof(InstallProfile));
            ProgressViewModel.ProgressStop();
            Analytics.TelemetryClient.TrackMetric("Custom install profile load details", stopwatch.Elapsed.TotalMilliseconds, new Dictionary<string, string>());
        }

        /// <summary>
        /// Exposes the shared profile to the view; commands change its tools in place.
        /// </summary>
        public IZentalioToolsInstallProfile InstallProfile
        {
            get { return _zentalioToolsInstallProfile; }
        }

        /// <summary>
        /// Backing fields for the commands below, each created on the first read of its property
        /// and reused afterwards.
        /// </summary>
        ICommand openToolWikiPage;
        ICommand showToolInformation;
        ICommand _installSpecificToolVersion;
        ICommand _uninstallSpecificToolVersion;
        ICommand installTool;
        ICommand includeItem;
        ICommand suiteLockItem;
        ICommand updateTool;
        ICommand downloadTool;
        ICommand playTool;
        ICommand playToolCommandLine;
        ICommand toolReadme;
        ICommand importProfile;
        ICommand saveProfile;
        ICommand exportProfile;

        /// <summary>
        /// Whether the tool information panel is shown; PerformShowToolInformation is the only code
        /// here that sets it.
        /// </summary>
        private bool mIsToolsInfoOpen;
        public bool IsToolsInfoOpen
        {
            set
            {
                mIsToolsInfoOpen = value;
                OnPropertyChanged(nameof(IsToolsInfoOpen));
            }
            get { return mIsToolsInfoOpen; }
        }

        /// <summary>
        /// Description text shown in the information panel.
        /// </summary>
        private string mInfoText;
        public string InfoText
        {
            set
            {
                mInfoText = value;
                OnPropertyChanged(nameof(InfoText));
            }
            get { return mInfoText; }
        }

        /// <summary>
        /// Name of the tool in the information panel; PerformShowToolInformation compares it to
        /// decide whether a click closes the panel or switches tools. It is set to null on close.
        /// </summary>
        private string mInfoToolName;
        public string InfoToolName
        {
            set
            {
                mInfoToolName = value;
                OnPropertyChanged(nameof(InfoToolName));
            }
            get { return mInfoToolName; }
        }

        public ICommand OpenToolWikiPage
        {
            get
            {
                // Created lazily with ??, so every binding shares one command object.
                return openToolWikiPage ?? (openToolWikiPage = new ActionCommand(
                    PerformOpenToolWikiPage
                ));
            }
        }

        /// <summary>
        /// Opens a link through the shell with the "open" verb, so the system's default handler for
        /// that kind of link starts. Any exception is sent to telemetry and swallowed, so a bad
        /// link does nothing visible.
        /// </summary>
        private static void OpenLink(string link, IAnalyzer analytics)
        {
            try
            {
                var processStartInfo = new ProcessStartInfo(link)
                {
                    UseShellExecute = true,
                    Verb = "open"
                };
                Process.Start(processStartInfo);
            }
            catch (Exception e)
            {
                analytics.TelemetryClient.TrackException(e);
            }
        }

        /// <summary>
        /// Opens the wiki of the tool last shown in the information panel. A tool without a
        /// WikiLink leaves the command without effect.
        /// </summary>
        private void PerformOpenToolWikiPage()
        {
            Analytics.TelemetryClient.TrackEvent("Opened tool wiki for " + InfoToolName);
            if (CurrentInfoTool.WikiLink == null)
                return;
            OpenLink(CurrentInfoTool.WikiLink, Analytics);
        }

        /// <summary>
        /// Set only by PerformShowToolInformation when a tool's details are shown, and not cleared
        /// when the panel closes. It raises no change notification.
        /// </summary>
        public ZentalioTool CurrentInfoTool { get; set; }

        public ICommand ShowToolInformation
        {
            get
            {
                // The command parameter is cast to ZentalioTool, so a null parameter reaches
                // PerformShowToolInformation as null and closes the panel.
                return showToolInformation ?? (showToolInformation = new ActionCommand(
                    zentalioTool => { PerformShowToolInformation((ZentalioTool)zentalioTool); }
                ));
            }
        }
        /// <summary>
        /// Toggles or switches the information panel. With the panel closed, clicking tool A opens
        /// it for A; clicking A again closes it and clears InfoToolName; clicking B while A is
        /// shown keeps it open and swaps in B's name, text and CurrentInfoTool. A null tool always
        /// closes it.
        /// </summary>
        private void PerformShowToolInformation(ZentalioTool zentalioTool)
        {
            if (zentalioTool == null)
            {
                IsToolsInfoOpen = false;
                Analytics.TelemetryClient.TrackEvent("Closed tool information for " + InfoToolName);
                return;
            }
            if (IsToolsInfoOpen == false)
            {
                // The panel is known to be closed here, so this always sets it to true and the
                // event reads "Opened".
                IsToolsInfoOpen = !IsToolsInfoOpen;
                InfoToolName = zentalioTool.Name;
                InfoText = zentalioTool.Description;
                CurrentInfoTool = zentalioTool;
                Analytics.TelemetryClient.TrackEvent(
                    (IsToolsInfoOpen == true ? "Opened" : "Closed") +
                    " tool information for " + zentalioTool.Name
                );
            }
            else
            {
                if (zentalioTool.Name == InfoToolName)
                {
                    // Same tool clicked again: the panel closes, and InfoText and CurrentInfoTool
                    // keep their old values.
                    IsToolsInfoOpen = !IsToolsInfoOpen;
                    InfoToolName = null;
                    Analytics.TelemetryClient.TrackEvent(
                        (IsToolsInfoOpen == true ? "Opened" : "Closed") +
                        " tool information for " + zentalioTool.Name
                    );
                }
                else
                {
                    // A different tool while open: IsToolsInfoOpen stays true, so the event
                    // reports "Opened".
                    InfoToolName = zentalioTool.Name;
                    InfoText = zentalioTool.Description;
                    CurrentInfoTool = zentalioTool;
                    Analytics.TelemetryClient.TrackEvent(
                        (IsToolsInfoOpen == true ? "Opened" : "Closed") +
                        " tool information for " + zentalioTool.Name
                    );
                }
            }
        }

        public ICommand InstallSpecificToolVersion
        {
            get
            {
                // ActionCommand takes a synchronous delegate, so this async lambda runs as async
                // void and the command returns at its first await.
                return _installSpecificToolVersion ?? (_installSpecificToolVersion = new ActionCommand(
                    async zentalioToolInstaller => { await PerformInstallSpecificToolVersion((ZentalioToolInstaller)zentalioToolInstaller); }
                ));
            }
        }
        /// <summary>
        /// Installs the specific installer picked by the user. InstallToolProcess takes the tool
        /// from the installer and later pins the tool to this installer's version.
        /// </summary>
        private async Task PerformInstallSpecificToolVersion(ZentalioToolInstaller zentalioToolInstaller)
        {
            Analytics.TelemetryClient.TrackEvent(
                "Installing cherrypicked tool " + zentalioToolInstaller.Name + " version " + zentalioToolInstaller.Version
            );
            await InstallToolProcess(zentalioToolInstaller.ZentalioTool, false, zentalioToolInstaller);
        }

        public ICommand UninstallSpecificToolVersion
        {
            get
            {
                return _uninstallSpecificToolVersion ?? (_uninstallSpecificToolVersion = new ActionCommand(
                    async zentalioTool => { await PerformUninstallSpecificToolVersion((ZentalioTool)zentalioTool); }
                ));
            }
        }
        /// <summary>
        /// Removes a tool. A plain file tool is deleted from the bin folder. A tool with an
        /// installer is uninstalled, after a check for tools that depend on it and an optional pass
        /// over its own dependencies. On the paths that finish, the profile is saved and ParentVM
        /// re-checks at the end.
        /// </summary>
        private async Task PerformUninstallSpecificToolVersion(ZentalioTool zentalioTool)
        {
            Analytics.TelemetryClient.TrackEvent(
                "Uninstalling cherrypicked tool " + zentalioTool.Name + " version " + zentalioTool.InstalledVersion
            );

            if (zentalioTool.IsInstaller == false)
            {
                // Non-installer tools are single files in the bin folder, so removal is a delete
                // request to the background runner.
                var _process = Resource1.DeletingTool;
                var binDirectory = "C:\\Program Files (x86)\\Zentalio\\DePboTools\\bin\\";
                // The path is normalised before checking. For example, a FullName of "..\\x.exe"
                // resolves to the DePboTools folder itself and fails the prefix test. A null
                // FullName resolves to the bin folder alone and fails the length test.
                var toolFile = Path.GetFullPath(Path.Combine(binDirectory, zentalioTool.FullName ?? ""));
                // Paths with a quote, paths that are the folder itself, and paths outside the bin
                // folder stop the action with only the progress cleared; nothing is deleted or
                // saved.
                if (toolFile.Contains('"') ||
                    toolFile.Length <= binDirectory.Length ||
                    !toolFile.StartsWith(binDirectory, StringComparison.OrdinalIgnoreCase))
                {
                    ProgressViewModel.ProgressStop();
                    return;
                }
                ProgressViewModel.UpdateText(string.Format(Resource1.ProgressCombined2, _process, zentalioTool.Name));
                await Task.Delay(1000);
                // The path is wrapped in quotes in the request, which is why a path containing a
                // quote was turned away above.
                await BackgroundRunner.SendRequest("AiO_Delete:" + '"' + toolFile + '"', true);
                await BackgroundRunner.WaitForMessages();
                await Task.Delay(1000);
                // After deletion the tool is no longer included or suite-locked, and
                // GetInformation(true) reloads its state.
                zentalioTool.Included = false;
                zentalioTool.SuiteLocked = false;
                zentalioTool.GetInformation(true);
                await Task.Delay(100);
            }
            else
            {
                // Finds installed tools that list this tool as a dependency; the warning names
                // only the first of them.
                var toolsOnDependency = _zentalioToolsInstallProfile.ToolsProfiles.Where(
                    x => x.IsUninstalled == false &&
                    x.Dependencies != null &&
                    x.Dependencies.Contains(zentalioTool.Name)
                ).ToList();
                if (toolsOnDependency.Count > 0)
                {
                    string msg = string.Format(Resource1.ToolIsDependency, toolsOnDependency.First().Name);
                    var dependencyWarningResult = await DialogCoordinator.ShowMessageAsync(
                        this,
                        Resource1.Warning,
                        msg
                    );
                    // Here the Affirmative answer cancels the uninstall, and any other result
                    // carries on. This early return skips the save and the update check at the
                    // end.
                    if (dependencyWarningResult == MessageDialogResult.Affirmative)
                    {
                        return;
                    }
                }
                // The uninstall list always starts with the chosen tool, so a list longer than one
                // means dependencies were added.
                List<ZentalioTool> toolsToUninstall = new()
                {
                    zentalioTool
                };
                // Only dependencies that are still installed are considered for removal.
                var resolvedDependencies = _zentalioToolsInstallProfile.ResolveDependencies(zentalioTool).Where(
                    x => x.IsUninstalled == false
                ).ToList();
                foreach (var tool in resolvedDependencies)
                {
                    // A dependency is added only if no other installed tool needs it, apart from
                    // the chosen tool and tools that are themselves in resolvedDependencies. For
                    // example, if R depends on D and T also depends on D, D stays, and D's own
                    // dependencies are not visited.
                    if (_zentalioToolsInstallProfile.ToolsProfiles.Where(
                            x => x.IsUninstalled == false &&
                            x.Dependencies != null &&
                            x.Dependencies.Contains(tool.Name) &&
                            x.Name != zentalioTool.Name &&
                            !resolvedDependencies.Contains(x)
                        ).ToList().Count == 0
                    )
                    {
                        toolsToUninstall.Add(tool);
                        // The installed dependencies of each removable dependency are checked by
                        // the same rule, leaving out ones already in resolvedDependencies since
                        // the outer loop handles them.
                        foreach (var innerTool in _zentalioToolsInstallProfile.ResolveDependencies(tool).Where(
                            x => x.IsUninstalled == false &&
                            !resolvedDependencies.Contains(x)
                        ).ToList())
                        {
                            if (_zentalioToolsInstallProfile.ToolsProfiles.Where(
                                x => x.IsUninstalled == false &&
                                x.Dependencies != null &&
                                x.Dependencies.Contains(innerTool.Name) &&
                                x.Name != zentalioTool.Name &&
                                !resolvedDependencies.Contains(x)
                            ).ToList().Count == 0
                            )
                            {
                                toolsToUninstall.Add(innerTool);
                            }
                        }
                    }
                }
                bool uninstallDependencies = false;
                // The prompt appears only when at least one dependency is removable. Yes removes
                // them too, No removes only the chosen tool, and Cancel ends without saving.
                if (toolsToUninstall.Count > 1)
                {
                    var mySettings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = Resource1.Yes,
                        NegativeButtonText = Resource1.No,
                        FirstAuxiliaryButtonText = Resource1.Cancel,
                    };

                    var result = await DialogCoordinator.ShowMessageAsync(
                        this,
                        Resource1.Warning,
                        Resource1.UninstallToolDependencies,
                        MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary,
                        mySettings
                    );
                    if (result == MessageDialogResult.FirstAuxiliary)
                    {
                        return;
                    }
                    else
                    {
                        uninstallDependencies = result == MessageDialogResult.Affirmative;
                    }
                    if (uninstallDependencies == true)
                    {
                        // Drops any entries already marked uninstalled before the loop runs.
                        toolsToUninstall.RemoveAll(x => x.IsUninstalled == true);
                    }
                }

                var _process = Resource1.UninstallingTool;
                foreach (var tool in toolsToUninstall)
                {
                    // When the user answered No, dependencies are not uninstalled. A dependency
                    // that no installed tool lists any more is only marked IsUnlocked.
                    if (uninstallDependencies == false && tool != zentalioTool)
                    {
                        if (_zentalioToolsInstallProfile.ToolsProfiles.Where(
                            x => x.IsUninstalled == false &&
                            x.Dependencies != null &&
                            x.Dependencies.Contains(tool.Name)
                        ).ToList().Count == 0)
                        {
                            tool.IsUnlocked = true;
                        }
                        continue;
                    }
                    ProgressViewModel.UpdateText(string.Format(Resource1.ProgressCombined2, _process, tool.Name));
                    await Task.Delay(1000);

                    // Uninstallers are looked up in the "docs" folder beside bin, that is, inside
                    // DePboTools, searching all subfolders.
                    var directory = Path.Combine(Directory.GetParent("C:\\Program Files (x86)\\Zentalio\\DePboTools\\bin").FullName, "docs");
                    // A match needs "uninstall" in the file name and the tool name followed by a
                    // dot somewhere in the full path.
                    var uninstallers = Directory.GetFiles(directory, "*uninstall*", SearchOption.AllDirectories).Where(x => x.Contains(tool.Name + ".")).ToArray();

                    // This takes the first matching uninstaller and runs it with the /S argument.
                    // When no file matches, the user is told and the tool is left as it is.
                    if (uninstallers.Length == 0)
                    {
                        DialogCallback(Resource1.Error, string.Format(Resource1.UninstallerNotFound, tool.Name, directory));
                        continue;
                    }
                    // The request is "path,/S"; the false flag here differs from the true used for
                    // deletes.
                    await BackgroundRunner.SendRequest(uninstallers[0] + ",/S", false);
                    await BackgroundRunner.WaitForMessages();
                    await Task.Delay(1000);
                    ProgressViewModel.UpdateText(Resource1.FinalizingUninstall);
                    // This polls every 100 ms until the tool's registry key is gone, so the state
                    // is reset only after the uninstaller has actually finished. After a minute
                    // the user is told that the tool is still installed.
                    var watch = Stopwatch.StartNew();
                    while (AIO_Registry.ZentalioRegistrySpecificKeyFound(tool.Name) == true)
                    {
                        if (watch.Elapsed > TimeSpan.FromMinutes(1))
                        {
                            DialogCallback(Resource1.Error, string.Format(Resource1.UninstallNotFinished, tool.Name));
                            break;
                        }
                        await Task.Delay(100);
                    }
                    // The state is reset even when the minute ran out, so the tool's suite pin is
                    // cleared either way; "0.00" undoes the version that an install with a
                    // specific installer stored.
                    tool.Included = false;
                    tool.SuiteLocked = false;
                    tool.SuiteMinDllVersion = "0.00";
                    tool.SuiteVersion = "0.00";
                    tool.GetInformation(true);
                    await Task.Delay(100);
                }
            }
            // Reached by both branches unless an earlier return happened; the uninstall changes
            // are saved, then ParentVM refreshes its update state.
            ProgressViewModel.ProgressStop();
            _zentalioToolsInstallProfile.Save();
            await ParentVM.UpdateCheck(true);
        }

        /// <summary>
        /// Three-button Yes/No/Cancel dialog asking whether missing dependencies should be
        /// installed too; InstallToolProcess maps each answer.
        /// </summary>
        private async Task<MessageDialogResult> InstallDependenciesPrompt()
        {
            var mySettings = new MetroDialogSettings()
            {
                AffirmativeButtonText = Resource1.Yes,
                NegativeButtonText = Resource1.No,
                FirstAuxiliaryButtonText = Resource1.Cancel,
            };

            return await DialogCoordinator.ShowMessageAsync(
                this,
                Resource1.Warning,
                Resource1.InstallToolDependencies,
                MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary,
                mySettings
            );
        }

        public ICommand InstallTool
        {
            get
            {
                // The parameter is cast to ZentalioTool, and the install runs with dependency
                // checks on.
                return installTool ?? (installTool = new ActionCommand(
                    async zentalioTool => { await PerformInstallTool((ZentalioTool)zentalioTool); }
                ));
            }
        }
        /// <summary>
        /// Logs the event and installs with the tool's default installer; InitPage passes
        /// skipDependencies true when installing a suite's tools.
        /// </summary>
        private async Task PerformInstallTool(ZentalioTool zentalioTool, bool skipDependencies = false)
        {
            Analytics.TelemetryClient.TrackEvent("Installing tool " + zentalioTool.Name + " version " + zentalioTool.LatestVersion);
            await InstallToolProcess(zentalioTool, skipDependencies);
        }

        /// <summary>
        /// The downloaded installer whose name plus ".exe" is the tool's FullName, else one that
        /// the store downloads first.
        /// </summary>
        private static ZentalioToolInstaller DefaultInstaller(ZentalioTool tool)
        {
            // For example, a FullName of "Foo.exe" picks the installer named "Foo". If none is
            // found, a new installer named "Foo" that points back to the tool is built instead.
            return tool.Installers.Find(x => x.Name + ".exe" == tool.FullName)
                ?? new ZentalioToolInstaller { Name = Path.GetFileNameWithoutExtension(tool.FullName), ZentalioTool = tool };
        }

        /// <summary>
        /// Installs a tool and, if the user agrees, its missing dependencies. It marks dependencies
        /// as locked, then saves the profile and asks ParentVM for an update check. With an
        /// explicit installer, the tool is pinned to that installer's version and its FullName is
        /// switched to that installer.
        /// </summary>
        private async Task InstallToolProcess(
            ZentalioTool baseZentalioTool,
            bool skipDependencies = false,
            ZentalioToolInstaller baseZentalioToolInstaller = null
        )
        {

            List<ZentalioToolInstaller> zentalioToolInstallersToInstall = new();
            List<ZentalioTool> dependenciesToInstall = new();
            List<ZentalioTool> dependenciesToLock = new();
            if (baseZentalioToolInstaller == null)
            {
                // With no specific installer given, the default one is the installer whose name
                // plus ".exe" equals the tool's FullName.
                zentalioToolInstallersToInstall.Add(DefaultInstaller(baseZentalioTool));
            }
            else
            {
                zentalioToolInstallersToInstall.Add(baseZentalioToolInstaller);
                // The tool comes from the installer, so a caller may pass any tool value alongside
                // a specific installer.
                baseZentalioTool = baseZentalioToolInstaller.ZentalioTool;
            }
            var _process = Resource1.Installing;
            if (skipDependencies == false)
            {
                // The missing dependencies of each missing dependency are added too, at every
                // depth.
                dependenciesToInstall = ZentalioToolsInstallProfile.FollowDependencies(
                    _zentalioToolsInstallProfile.ResolveDependencies(baseZentalioTool).Where(x => x.IsUninstalled == true).ToList(),
                    dependency => _zentalioToolsInstallProfile.ResolveDependencies(dependency).Where(x => x.IsUninstalled == true)
                );
                // Every dependency, at any depth, gets locked after installation, whether or not
                // it was installed just now.
                dependenciesToLock = ZentalioToolsInstallProfile.FollowDependencies(
                    _zentalioToolsInstallProfile.ResolveDependencies(baseZentalioTool),
                    _zentalioToolsInstallProfile.ResolveDependencies
                );
                // No prompt appears when nothing is missing. Cancel, or any result other than Yes
                // or No, ends before anything is installed.
                if (dependenciesToInstall.Count > 0)
                {
                    var result = await InstallDependenciesPrompt();
                    bool includeDependencies = false;
                    switch (result)
                    {
                        case MessageDialogResult.FirstAuxiliary:
                            return;
                        case MessageDialogResult.Affirmative:
                            includeDependencies = true;
                            break;
                        case MessageDialogResult.Negative:
                            includeDependencies = false;
                            break;
                        default:
                            return;
                    }
                    if (includeDependencies == true)
                    {
                        foreach (var tool in dependenciesToInstall)
                        {
                            var _installer = DefaultInstaller(tool);
                            // The Any check keeps a tool from being queued twice. A new installer
                            // object is built each time, so the check compares tools, not
                            // installers.
                            if (zentalioToolInstallersToInstall.Any(x => x.ZentalioTool == tool) == false)
                            {
                                // Each dependency is inserted at the front, so all of them install
                                // before the chosen tool and their order is reversed. Dependencies
                                // [A, B] give the queue [B, A, base].
                                zentalioToolInstallersToInstall.Insert(0, _installer);
                            }
                        }
                    }
                }
            }
            // Contains dependencies and the tools that the user selected to install.
            foreach (var _zentalioToolInstaller in zentalioToolInstallersToInstall)
            {
                var tool = _zentalioToolInstaller.ZentalioTool;
                ProgressViewModel.UpdateText(string.Format(Resource1.ProgressCombined2, _process, tool.Name));
                await Task.Delay(1000);
                // Only an installer the user picked is installed from its own Path. Default
                // installers, including the base one when none was picked, pass an empty path and
                // leave the choice to the store.
                if (_zentalioToolInstaller == baseZentalioToolInstaller)
                {
                    await _rennerelStore.DownloadAndInstallItemAsync(
                        tool.FullName,
                        tool.IsInstaller,
                        ParentVM.RennerelInformation.License,
                        BackgroundRunner,
                        _zentalioToolInstaller.Path
                    );
                }
                else
                {
                    await _rennerelStore.DownloadAndInstallItemAsync(
                        tool.FullName,
                        tool.IsInstaller,
                        ParentVM.RennerelInformation.License,
                        BackgroundRunner,
                        ""
                    );
                }

                await BackgroundRunner.WaitForMessages();
                await Task.Delay(1000);
                tool.Included = true;
                // Installed dependencies are locked; the chosen tool is pinned to the picked
                // installer's file and versions only when a specific installer was given.
                if (baseZentalioTool != tool)
                {
                    tool.IsUnlocked = false;
                }
                else if (baseZentalioToolInstaller != null)
                {
                    tool.LocalFile = baseZentalioToolInstaller;
                    tool.SuiteLocked = true;
                    tool.SuiteMinDllVersion = _zentalioToolInstaller.MinDllVersion;
                    tool.SuiteVersion = _zentalioToolInstaller.Version;
                }
                tool.GetInformation(true);
                await Task.Delay(100);
            }
            // Every dependency found for locking is locked, including when the user answered No to
            // installing missing ones.
            dependenciesToLock.ForEach(x =>
            {
                x.IsUnlocked = false;
            });
            ProgressViewModel.ProgressStop();
            if (baseZentalioToolInstaller != null)
            {
                // With FullName renamed to the picked installer's name plus ".exe",
                // DefaultInstaller later finds this same installer for the tool.
                baseZentalioTool.FullName = baseZentalioToolInstaller.Name + ".exe";
            }
            _zentalioToolsInstallProfile.Save();
            await ParentVM.UpdateCheck(true);
            // After a delay, readme availability is refreshed for the dependencies found missing,
            // even if they were not installed; this step is skipped for installs with a specific
            // installer.
            if (baseZentalioToolInstaller == null)
            {
                await Task.Delay(1000);
                foreach (var tool in dependenciesToInstall)
                {
                    tool.HasReadme = File.Exists(tool.ReadmePath) == true;
                }
            }
        }

        public ICommand IncludeItem
        {
            get
            {
                return includeItem ?? (includeItem = new ActionCommand(
                    zentalioTool => { PerformIncludeItem((ZentalioTool)zentalioTool); }
                ));
            }
        }
        /// <summary>
        /// Runs after the view has toggled Included, so the event wording reflects the new state.
        /// Dependency checks are applied to the tool and the profile is saved.
        /// </summary>
        private void PerformIncludeItem(ZentalioTool zentalioTool)
        {
            Analytics.TelemetryClient.TrackEvent(
                (zentalioTool.Included == true ? "Including" : "Excluding") + " tool " +
                zentalioTool.Name + " version " + zentalioTool.LatestVersion
            );
            _zentalioToolsInstallProfile.CheckForDependencies(zentalioTool);
            _zentalioToolsInstallProfile.Save();
        }

        public ICommand SuiteLockItem
        {
            get
            {
                return suiteLockItem ?? (suiteLockItem = new ActionCommand(
                    zentalioTool => { PerformSuiteLockItem((ZentalioTool)zentalioTool); }
                ));
            }
        }
        /// <summary>
        /// Same flow as PerformIncludeItem, keyed on SuiteLocked instead of Included.
        /// </summary>
        private void PerformSuiteLockItem(ZentalioTool zentalioTool)
        {
            Analytics.TelemetryClient.TrackEvent(
                (zentalioTool.SuiteLocked == true ? "Suitelocking" : "Un-Suitelocking") + " tool " +
                zentalioTool.Name + " version " + zentalioTool.LatestVersion
            );
            _zentalioToolsInstallProfile.CheckForDependencies(zentalioTool);
            _zentalioToolsInstallProfile.Save();
        }

        public ICommand UpdateTool
        {
            get
            {
                return updateTool ?? (updateTool = new ActionCommand(
                    zentalioTool => { PerformUpdateTool((ZentalioTool)zentalioTool); }
                ));
            }
        }
        /// <summary>
        /// Installs the latest build via FullNameLatest instead of FullName. InstalledVersion is
        /// then set to LatestVersion directly, and GetInformation(true) is called.
        /// </summary>
        private async void PerformUpdateTool(ZentalioTool zentalioTool)
        {
            Analytics.TelemetryClient.TrackEvent("Updating tool " + zentalioTool.Name + " version " + zentalioTool.LatestVersion);
            var _process = Resource1.Updating;
            ProgressViewModel.UpdateText(string.Format(Resource1.ProgressCombined2, _process, zentalioTool.Name));
            await Task.Delay(1);
            await _rennerelStore.DownloadAndInstallItemAsync(
                zentalioTool.FullNameLatest,
                zentalioTool.IsInstaller,
                ParentVM.RennerelInformation.License,
                BackgroundRunner,
                ""
            );
            // The version and saved state are updated only after the background runner's messages
            // are drained.
            await BackgroundRunner.WaitForMessages();
            zentalioTool.InstalledVersion = zentalioTool.LatestVersion;
            zentalioTool.GetInformation(true);
            await Task.Delay(100);
            ProgressViewModel.ProgressStop();
            _zentalioToolsInstallProfile.Save();
            await ParentVM.UpdateCheck(true);
        }

        public ICommand DownloadTool
        {
            get
            {
                return downloadTool ?? (downloadTool = new ActionCommand(
                    zentalioTool => { PerformDownloadTool((ZentalioTool)zentalioTool); }
                ));
            }
        }
        /// <summary>
        /// Fetches the tool's current FullName like an install, then refreshes with
        /// GetInformation(false). It does not mark the tool included and does not run the ParentVM
        /// update check.
        /// </summary>
        private async void PerformDownloadTool(ZentalioTool zentalioTool)
        {
            Analytics.TelemetryClient.TrackEvent("Downloading tool " + zentalioTool.Name + " version " + zentalioTool.LatestVersion);
            var _process = Resource1.Downloading;
            ProgressViewModel.UpdateText(string.Format(Resource1.ProgressCombined2, _process, zentalioTool.Name));
            await Task.Delay(1);
            await _rennerelStore.DownloadAndInstallItemAsync(
                zentalioTool.FullName,
                zentalioTool.IsInstaller,
                ParentVM.RennerelInformation.License,
                BackgroundRunner,
                ""
            );
            await BackgroundRunner.WaitForMessages();
            await Task.Delay(100);
            zentalioTool.GetInformation(false);
            ProgressViewModel.ProgressStop();
            _zentalioToolsInstallProfile.Save();
        }

        public ICommand PlayTool
        {
            get
            {
                return playTool ?? (playTool = new ActionCommand(
                    zentalioTool => { PerformPlayTool((ZentalioTool)zentalioTool); }
                ));
            }
        }

        private async void PerformPlayTool(ZentalioTool zentalioTool)
        {
            Analytics.TelemetryClient.TrackEvent("Starting tool " + zentalioTool.Name + " version " + zentalioTool.LatestVersion);
            // The tool is started by its Name inside the bin folder, with no arguments.
            var toolPath = Path.Combine("C:\\Program Files (x86)\\Zentalio\\DePboTools\\bin", zentalioTool.Name);
            await ActionB.StartProcess(toolPath, "", false);
        }

        public ICommand PlayToolCommandLine
        {
            get
            {
                return playToolCommandLine ?? (playToolCommandLine = new ActionCommand(
                    zentalioTool => { PerformPlayToolCommandLine((ZentalioTool)zentalioTool); }
                ));
            }
        }

        /// <summary>
        /// Opens the tool through cmd.exe. Names with anything but letters and digits start
        /// nothing. Listed names get "Dos" appended, so "DeRap" runs as "/c DeRapDos"; "pboProject"
        /// runs as "/c pboProject +?".
        /// </summary>
        private async void PerformPlayToolCommandLine(ZentalioTool zentalioTool)
        {
            Analytics.TelemetryClient.TrackEvent("Starting tool " + zentalioTool.Name + " version " + zentalioTool.LatestVersion);
            var dosTools = new List<string>
            {
                "DeAnm",
                "DePew",
                "DeRap",
                "DeRtm",
                "DeWrp",
                "DeWss",
                "ExtractPbo"
            };
            var toolArgument = zentalioTool.Name;
            if (string.IsNullOrEmpty(toolArgument) || !toolArgument.All(char.IsLetterOrDigit))
            {
                return;
            }
            if (dosTools.Contains(toolArgument))
            {
                toolArgument = toolArgument + "Dos";
            }
            if (toolArgument == "pboProject")
            {
                toolArgument = toolArgument + " +?";
            }
            await ActionB.StartProcess("cmd.exe", "/c " + toolArgument, false);
            return;
        }

        public ICommand ToolReadme
        {
            get
            {
                return toolReadme ?? (toolReadme = new ActionCommand(
                    zentalioTool => { PerformToolReadme((ZentalioTool)zentalioTool); }
                ));
            }
        }
        /// <summary>
        /// Hands the tool's ReadmePath to ActionB.StartProcess with empty arguments.
        /// </summary>
        private async void PerformToolReadme(ZentalioTool zentalioTool)
        {
            Analytics.TelemetryClient.TrackEvent("Opening tool readme for " + zentalioTool.Name + " version " + zentalioTool.LatestVersion);
            var toolReadme = zentalioTool.ReadmePath;
            await ActionB.StartProcess(toolReadme, "");
        }

        public ICommand ImportProfile
        {
            get
            {
                return importProfile ?? (importProfile = new ActionCommand(
                    PerformImportProfile
                ));
            }
        }
        /// <summary>
        /// Asks whether to import a profile or a suite, then loads the chosen file through InitPage
        /// without onStart, so nothing is saved and the window stays open. An empty path from the
        /// file browser is taken as a cancel. The duration includes the time spent in dialogs.
        /// </summary>
        private async void PerformImportProfile()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            ProgressViewModel.UpdateText(Resource1.AIOProfileImporting);
            var mySettings = new MetroDialogSettings()
            {
                AnimateShow = true,
                AnimateHide = true,
                AffirmativeButtonText = Resource1.Profile,
                NegativeButtonText = Resource1.Suite,
            };

            var result = await DialogCoordinator.ShowMessageAsync(
                this,
                Resource1.Import,
                Resource1.ImportTypeSelection,
                MessageDialogStyle.AffirmativeAndNegative,
                mySettings
            );

            // Any answer other than the Profile button leads to the suite browser.
            if (result == MessageDialogResult.Affirmative)
            {
                var customProfileLocation = FileBrowser.BrowseOpen("Zentalio AIO " + Resource1.Profile + " (*.maiop)|*.maiop");
                if (customProfileLocation != "")
                {
                    await InitPage(customProfileLocation);
                    Analytics.TelemetryClient.TrackEvent("Import profile", new Dictionary<string, string>()
                    {
                    }, new Dictionary<string, double>
                    {
                        { "duration", stopwatch.Elapsed.TotalMilliseconds }
                    });
                }
            }
            else
            {
                var customSuiteLocation = FileBrowser.BrowseOpen("Zentalio AIO " + Resource1.Suite + " (*.maios)|*.maios");
                if (customSuiteLocation != "")
                {
                    await InitPage(customSuiteLocation);
                    Analytics.TelemetryClient.TrackEvent("Import suite", new Dictionary<string, string>()
                    {
                    }, new Dictionary<string, double>
                    {
                        { "duration", stopwatch.Elapsed.TotalMilliseconds }
                    });
                }
            }
            // InitPage already stops progress after a load; this also clears it when the browse
            // was cancelled.
            ProgressViewModel.ProgressStop();
        }

        public ICommand SaveProfile
        {
            get
            {
                return saveProfile ?? (saveProfile = new ActionCommand(
                    PerformSaveProfile
                ));
            }
        }
        /// <summary>
        /// Saves the profile to its current path, logs the duration and closes the window. InitPage
        /// calls it after an import made at startup.
        /// </summary>
        public void PerformSaveProfile()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            _zentalioToolsInstallProfile.Save();
            Analytics.TelemetryClient.TrackEvent("Save profile", new Dictionary<string, string>()
            {
            }, new Dictionary<string, double>
            {
                { "duration", stopwatch.Elapsed.TotalMilliseconds }
            });
            WindowService.CloseWindow();
            return;
        }

        public ICommand ExportProfile
        {
            get
            {
                return exportProfile ?? (exportProfile = new ActionCommand(
                    PerformExportProfile
                ));
            }
        }
        /// <summary>
        /// Asks whether to export a profile or a suite, then saves to the chosen path. A suite
        /// export returns a message, and a non-empty message is shown as an error while the export
        /// event is still logged. An empty path from the browser skips saving.
        /// </summary>
        private async void PerformExportProfile()
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            ProgressViewModel.UpdateText(Resource1.AIOProfileExporting);
            var mySettings = new MetroDialogSettings()
            {
                AnimateShow = true,
                AnimateHide = true,
                AffirmativeButtonText = Resource1.Profile,
                NegativeButtonText = Resource1.Suite,
            };

            var result = await DialogCoordinator.ShowMessageAsync(
                this,
                Resource1.Export,
                Resource1.ExportTypeSelection,
                MessageDialogStyle.AffirmativeAndNegative,
                mySettings
            );

            if (result == MessageDialogResult.Affirmative)
            {
                var customProfileLocation = FileBrowser.BrowseSave("Zentalio AIO " + Resource1.Profile + " (*.maiop)|*.maiop");
                if (customProfileLocation != "")
                {
                    // The one-argument Save writes the profile to the chosen file.
                    _zentalioToolsInstallProfile.Save(customProfileLocation);
                    Analytics.TelemetryClient.TrackEvent("Export profile", new Dictionary<string, string>()
                    {
                    }, new Dictionary<string, double>
                    {
                        { "duration", stopwatch.Elapsed.TotalMilliseconds }
                    });
                }
            }
            else
            {
                var customSuiteLocation = FileBrowser.BrowseSave("Zentalio AIO " + Resource1.Suite + " (*.maios)|*.maios");
                if (customSuiteLocation != "")
                {
                    var _dialog = _zentalioToolsInstallProfile.Save(customSuiteLocation, true);
                    if (_dialog != "")
                    {
                        DialogCallback(Resource1.Error, _dialog);
                    }
                    Analytics.TelemetryClient.TrackEvent("Export suite", new Dictionary<string, string>()
                    {
                    }, new Dictionary<string, double>
                    {
                        { "duration", stopwatch.Elapsed.TotalMilliseconds }
                    });
                }
            }
            ProgressViewModel.ProgressStop();
        }
    }
}
