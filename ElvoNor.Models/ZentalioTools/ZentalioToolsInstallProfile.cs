using ElvoNor.Core.Enums;
using ElvoNor.Core.Helpers.EventArgs;
using ElvoNor.Core.Static;
using ElvoNor.Models.Rennerel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace ElvoNor.Models.ZentalioTools
{
    /// <summary>
    /// Global profile that contains all of Rennerel's Zentalio tools
    /// </summary>
    public class ZentalioToolsInstallProfile : IZentalioToolsInstallProfile
    {
        // events
        public event EventHandler<ProgressTriggeredEventArgs> ProgressTriggered;

        private readonly RennerelStore _rennerelStore;

        /// <summary>
        /// Basic interaction list with tools in here
        /// </summary>
        public ObservableCollection<ZentalioTool> ToolsProfiles { get; set; }

        /// <summary>
        /// Does this profile actually include any tools on the list (profile may have no tools in them)
        /// </summary>
        public bool IncludesTools { get; set; }

        /// <summary>
        /// external path to profile
        /// </summary>
        public string ProfilePath { get; set; }

        public ZentalioToolsInstallProfile(RennerelStore rennerelStore)
        {
            _rennerelStore = rennerelStore;

            // The constructor blocks until Init finishes, so ToolsProfiles and IncludesTools are
            // filled when it returns; ProfilePath is still unset at this point, so the fetch uses
            // an empty path.
            Task.Run(() => Init()).Wait();
        }

        /// <summary>
        /// initialization of data async after constructor
        /// </summary>
        /// <returns></returns>
        public async Task Init()
        {
            ToolsProfiles = new ObservableCollection<ZentalioTool>();

            // An unset ProfilePath is passed as an empty string rather than null.
            var _toolsProfileCache = await RennerelStore.FetchProfile(ProfilePath ?? string.Empty);

            // Subscribers attached after construction miss these progress messages, since the
            // constructor waits for Init before returning.
            ProgressTriggered?.Invoke(this, new ProgressTriggeredEventArgs(Localization.Resource1.FetchingIndDataFromRennerel));

            ZentalioDownloadFile[] downloads = await _rennerelStore.GetAllDownloads(new RennerelLicense(), false);

            ProgressTriggered?.Invoke(this, new ProgressTriggeredEventArgs(string.Format(Localization.Resource1.ProcessingIndData, Localization.Resource1.Tools)));
            // Tools are added in the order the downloads arrive; no de-duplication by name is done
            // here.
            foreach (var _download in downloads)
            {
                // Skip any download that contains "Zentalio AIO Install" in the names or "Zentalio_AiO_Installer_" in the full name

                if (_download.fullName.Contains("Zentalio AIO Install.exe") || _download.fullName.Contains("Zentalio_AiO_Installer_")) continue;

                ToolsProfiles.Add(new ZentalioTool(_download, _toolsProfileCache, true));
            }

            // Only tools that start locked are looked at; a tool stays locked while an included
            // tool that is not yet installed lists it as a dependency.
            foreach (ZentalioTool _tool in ToolsProfiles.Where(x => !x.IsUnlocked))
            {
                if (!UnlockCheck(_tool, true))
                {
                    _tool.IsUnlocked = true;
                }
            }

            // Recomputed once the list is complete so the flag matches the loaded selection.
            IncludesTools = ProfileIncludesTools();
        }

        /// <summary>
        /// True when at least one tool is included; false for a null or empty list.
        /// </summary>
        internal bool ProfileIncludesTools()
        {
            if (ToolsProfiles == null) return false;

            int _includedCount = 0;
            foreach (ZentalioTool _zentalioTool in ToolsProfiles)
            {
                if (_zentalioTool.Included) _includedCount++;
            }
            return _includedCount > 0;
        }

        /// <summary>
        /// Rescans all selected tool's dependencies and applies the necessary changes
        /// </summary>
        internal void RescanDependencies()
        {
            // Only tools whose name is a key of ZentalioToolDependencies and that are included are
            // rescanned, once per matching pair.
            foreach (var item in ZentalioTool.ZentalioToolDependencies)
            {
                foreach (var _tool in ToolsProfiles)
                {
                    if (_tool.Name == item.Key && _tool.Included)
                    {
                        CheckForDependencies(_tool);
                    }
                }
            }
        }

        /// <summary>
        /// Determines what other tools are required (or should be disabled) if said tool is enabled or disabled
        /// </summary>
        /// <param name="_zentalioTool"></param>
        public void CheckForDependencies(ZentalioTool _zentalioTool)
        {
            // The whole chain is followed: A needing B, B needing C and C needing D yields B, C
            // and D.
            List<ZentalioTool> _tools = FollowDependencies(ResolveDependencies(_zentalioTool), ResolveDependencies);

            foreach (var _requiredTool in _tools)
            {
                foreach (var _profileTool in ToolsProfiles)
                {
                    if (_requiredTool.Name == _profileTool.Name)
                    {
                        // Including a tool forces its dependencies on and locks them, since
                        // IsUnlocked becomes false.
                        if (_zentalioTool.Included)
                        {
                            _profileTool.Included = true;
                            _profileTool.IsUnlocked = !_zentalioTool.Included;
                        }
                        else
                        {
                            // Excluding a tool unlocks a dependency only when no other included
                            // tool still lists it.
                            if (!UnlockCheck(_profileTool))
                            {
                                _profileTool.IsUnlocked = !_zentalioTool.Included;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds to found, at any depth, the tools that dependenciesOf gives for those in it, each
        /// once, and returns it. Each tool added goes onto a work list, taken from its end, whose
        /// tools are followed in turn.
        /// </summary>
        public static List<ZentalioTool> FollowDependencies(List<ZentalioTool> found, Func<ZentalioTool, IEnumerable<ZentalioTool>> dependenciesOf)
        {
            List<ZentalioTool> _toolsToFollow = new List<ZentalioTool>(found);
            for (int i = _toolsToFollow.Count - 1; i >= 0; i = _toolsToFollow.Count - 1)
            {
                ZentalioTool _followed = _toolsToFollow[i];
                _toolsToFollow.RemoveAt(i);
                foreach (var _dependency in dependenciesOf(_followed).Where(x => !found.Contains(x)))
                {
                    found.Add(_dependency);
                    _toolsToFollow.Add(_dependency);
                }
            }
            return found;
        }

        /// <summary>
        /// Returns true when any included tool with a non-empty dependency list names
        /// _zentalioTool; with checkInstalled, tools already installed (a state above NotInstalled)
        /// are ignored.
        /// </summary>
        private bool UnlockCheck(ZentalioTool _zentalioTool, bool checkInstalled = false)
        {
            bool _return = false;
            foreach (var _tool in ToolsProfiles)
            {
                // There was once a crash where theoretically all tools included dep would be null, and thus this would crash.
                // But just found it admittedly would be better to stick it behind some checks and call it a day.
                if (_tool.Included && _tool.Dependencies != null && _tool.Dependencies.Count > 0)
                {
                    if (checkInstalled && _tool.State > ZentalioToolState.NotInstalled)
                    {
                        continue;
                    }

                    if (_tool.Dependencies.FindIndex(x => x == _zentalioTool.Name) != -1)
                    {
                        _return = true;
                    }
                }
            }
            return _return;
        }

        /// <summary>
        /// Determines what other tools are required (or should be disabled) if said tool is enabled or disabled
        /// </summary>
        /// <param name="_zentalioTool"></param>
        public List<ZentalioTool> ResolveDependencies(ZentalioTool _zentalioTool)
        {
            // A tool without dependencies, or with names matching no tool in the list, yields an
            // empty list.
            List<ZentalioTool> _return = new List<ZentalioTool>();
            if (_zentalioTool.Dependencies != null && _zentalioTool.Dependencies.Count > 0)
            {
                // Get all the required tools of this specific tool
                foreach (var _tool in ToolsProfiles)
                {
                    if (_zentalioTool.Dependencies.Contains(_tool.Name))
                    {
                        _return.Add(_tool);
                    }
                }
            }
            return _return;
        }

        /// <summary>
        /// Save current instance
        /// </summary>
        /// <param name="path"></param>
        public string Save(string path = null, bool suite = false)
        {
            // Refreshed first so the flag reflects the current selection when the profile is
            // written.
            IncludesTools = ProfileIncludesTools();

            // Suite export bundles every installed installer with the profile JSON into a zip
            // written to path; path must be set in this mode.
            if (suite)
            {
                var _errorMessages = new List<string>();
                foreach (var _tool in ToolsProfiles)
                {
                    if (_tool.IsInstaller && !_tool.IsUninstalled)
                    {
                        // Installer file name is
                        // Name.InstalledVersion.MinDllVersion.Installer.exe, e.g.
                        // "Foo.1.2.3.Installer.exe" for version 1.2 and minimum DLL version 3.
                        var _fileName = _tool.Name + "." + _tool.InstalledVersion + "." + _tool.MinDllVersion + ".Installer.exe";
                        var _filePathLocation = Path.Combine(MagicStrings.AiO_LocalDownloads, _fileName);
                        // The alternative lookup copies a found installer into the local
                        // downloads, so the later copy step finds it there.
                        if (File.Exists(_filePathLocation) == false && !CheckAlternativePath(_fileName))
                        {
                            _errorMessages.Add(_filePathLocation);
                        }
                    }
                }

                // All missing installers are reported together and nothing is written when any is
                // missing.
                if (_errorMessages.Count > 0)
                {
                    string error = string.Format(Localization.Resource1.SuiteExportFailedToLocateInstallers, Environment.NewLine);

                    _errorMessages.ForEach(x => { error += $"\"{Path.GetFileNameWithoutExtension(x)}\"{Environment.NewLine}"; });

                    error += Localization.Resource1.SuiteExportFailedTryReinstallingTools;

                    return error;
                }

                // Continue with creating file
                var tempSuiteInstallDir = Path.Combine(MagicStrings.AiO_LocalDownloads, "tempzipfolder");

                // Leftovers from an earlier failed run are removed, so only this selection is zipped.
                if (Directory.Exists(tempSuiteInstallDir)) Directory.Delete(tempSuiteInstallDir, true);
                Directory.CreateDirectory(tempSuiteInstallDir);

                // Copy installers
                foreach (var _tool in ToolsProfiles)
                {
                    if (_tool.IsInstaller && !_tool.IsUninstalled)
                    {
                        var _fileName = _tool.Name + "." + _tool.InstalledVersion + "." + _tool.MinDllVersion + ".Installer.exe";
                        var _filePathLocation = Path.Combine(MagicStrings.AiO_LocalDownloads, _fileName);
                        File.Copy(_filePathLocation, Path.Combine(tempSuiteInstallDir, _fileName), true);
                    }
                }

                // Save Profile
                var toolProfileJson = JsonConvert.SerializeObject(ToolsProfiles.ToArray());
                File.WriteAllText(Path.Combine(tempSuiteInstallDir, "aio_suite_profile.json"), toolProfileJson);

                // Zip File
                var _tempExportLocation = Path.Combine(MagicStrings.AiO_LocalTemp, "tempzip.maios");
                // CreateFromDirectory throws if the target exists, so any earlier temp zip is
                // removed first.
                if (File.Exists(_tempExportLocation)) File.Delete(_tempExportLocation);

                ZipFile.CreateFromDirectory(tempSuiteInstallDir, _tempExportLocation);
                File.Copy(_tempExportLocation, path, true);

                File.Delete(_tempExportLocation);
                Directory.Delete(tempSuiteInstallDir, true);
            }
            else
            {
                var toolProfileJson = JsonConvert.SerializeObject(ToolsProfiles.ToArray());
                File.WriteAllText(path ?? MagicStrings.AiO_LocalProfile, toolProfileJson);
            }

            return string.Empty;
        }

        /// <summary>
        /// Looks for the installer in the tools' own downloads folder and copies it to the local downloads when found
        /// </summary>
        /// <param name="installerName"></param>
        private static bool CheckAlternativePath(string installerName)
        {
            // GetParent strips the final "bin", so this looks in the DePboTools\downloads folder.
            var _alternativePath = Path.Combine(Directory.GetParent("C:\\Program Files (x86)\\Zentalio\\DePboTools\\bin").FullName, "downloads", installerName);
            if (!File.Exists(_alternativePath)) return false;

            File.Copy(_alternativePath, Path.Combine(MagicStrings.AiO_LocalDownloads, installerName), true);
            return true;
        }
    }

    /// <summary>
    /// Same behaviour as the real profile without waiting in the constructor, without the
    /// installed-state check when unlocking, and with a plain JSON save only; callers must call
    /// Init themselves.
    /// </summary>
    public class ZentalioToolsInstallProfileMock : IZentalioToolsInstallProfile
    {
        // events
        public event EventHandler<ProgressTriggeredEventArgs> ProgressTriggered;
        /// <summary>
        /// Default location to save to ... :)
        /// </summary>
        private static string DefaultSavePath { get { return LocalAIOAppData + "\\profile.json"; } }
        private static string LocalAIOAppData { get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Zentalio_AIO_Installer"; } }

        private readonly RennerelStore _rennerelStore;

        /// <summary>
        /// Basic interaction list with tools in here
        /// </summary>
        public ObservableCollection<ZentalioTool> ToolsProfiles { get; set; }

        /// <summary>
        /// Does this profile actually include any tools on the list (profile may have no tools in them)
        /// </summary>
        public bool IncludesTools { get; set; }

        /// <summary>
        /// external path to profile
        /// </summary>
        public string ProfilePath { get; set; }

        public ZentalioToolsInstallProfileMock(RennerelStore rennerelStore)
        {
            _rennerelStore = rennerelStore;
        }

        /// <summary>
        /// initialization of data async after constructor
        /// </summary>
        /// <returns></returns>
        public async Task Init()
        {
            ToolsProfiles = new ObservableCollection<ZentalioTool>();

            var _toolsProfileCache = await RennerelStore.FetchProfile(ProfilePath ?? string.Empty);

            ProgressTriggered?.Invoke(this, new ProgressTriggeredEventArgs(Localization.Resource1.FetchingIndDataFromRennerel));

            ZentalioDownloadFile[] downloads = await _rennerelStore.GetAllDownloads(new RennerelLicense(), false);

            ProgressTriggered?.Invoke(this, new ProgressTriggeredEventArgs(string.Format(Localization.Resource1.ProcessingIndData, string.Empty)));
            foreach (var _download in downloads)
            {
                // Skip any download that contains "Zentalio AIO Install" in the names or "Zentalio_AiO_Installer_" in the full name
                if (_download.fullName.Contains("Zentalio AIO Install.exe") || _download.fullName.Contains("Zentalio_AiO_Installer_")) continue;

                ToolsProfiles.Add(new ZentalioTool(_download, _toolsProfileCache, true));
            }

            IncludesTools = ProfileIncludesTools();
        }

        internal bool ProfileIncludesTools()
        {
            if (ToolsProfiles == null) return false;

            int _includedCount = 0;
            foreach (ZentalioTool _zentalioTool in ToolsProfiles)
            {
                if (_zentalioTool.Included) _includedCount++;
            }
            return _includedCount > 0;
        }

        /// <summary>
        /// Rescans all selected tool's dependencies and applies the necessary changes
        /// </summary>
        internal void RescanDependencies()
        {
            foreach (var item in ZentalioTool.ZentalioToolDependencies)
            {
                foreach (var _tool in ToolsProfiles)
                {
                    if (_tool.Name == item.Key && _tool.Included)
                    {
                        CheckForDependencies(_tool);
                    }
                }
            }
        }

        /// <summary>
        /// Determines what other tools are required (or should be disabled) if said tool is enabled or disabled
        /// </summary>
        /// <param name="_zentalioTool"></param>
        public void CheckForDependencies(ZentalioTool _zentalioTool)
        {
            List<ZentalioTool> _tools = ZentalioToolsInstallProfile.FollowDependencies(ResolveDependencies(_zentalioTool), ResolveDependencies);

            foreach (var _requiredTool in _tools)
            {
                foreach (var _profileTool in ToolsProfiles)
                {
                    if (_requiredTool.Name == _profileTool.Name)
                    {
                        if (_zentalioTool.Included)
                        {
                            _profileTool.Included = true;
                            _profileTool.IsUnlocked = !_zentalioTool.Included;
                        }
                        else
                        {
                            if (!UnlockCheck(_profileTool))
                            {
                                _profileTool.IsUnlocked = !_zentalioTool.Included;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when any included tool with dependencies still names _zentalioTool.
        /// </summary>
        private bool UnlockCheck(ZentalioTool _zentalioTool)
        {
            bool _return = false;
            foreach (var _tool in ToolsProfiles)
            {
                // There was once a crash where theoretically all tools included dep would be null, and thus this would crash.
                // But just found it admittedly would be better to stick it behind some checks and call it a day.
                if (_tool.Included && _tool.Dependencies != null && _tool.Dependencies.Count > 0)
                {
                    if (_tool.Dependencies.FindIndex(x => x == _zentalioTool.Name) != -1)
                    {
                        _return = true;
                    }
                }
            }
            return _return;
        }

        /// <summary>
        /// Determines what other tools are required (or should be disabled) if said tool is enabled or disabled
        /// </summary>
        /// <param name="_zentalioTool"></param>
        public List<ZentalioTool> ResolveDependencies(ZentalioTool _zentalioTool)
        {
            List<ZentalioTool> _return = new List<ZentalioTool>();
            if (_zentalioTool.Dependencies != null && _zentalioTool.Dependencies.Count > 0)
            {
                // Get all the required tools of this specific tool
                foreach (var _tool in ToolsProfiles)
                {
                    if (_zentalioTool.Dependencies.Contains(_tool.Name))
                    {
                        _return.Add(_tool);
                    }
                }
            }
            return _return;
        }

        /// <summary>
        /// Save current instance
        /// </summary>
        /// <param name="_path"></param>
        public string Save(string _path = null, bool _suite = false)
        {
            // The suite flag is ignored; only the JSON profile is written, to DefaultSavePath when
            // no path is given.
            IncludesTools = ProfileIncludesTools();
            var toolProfileJson = JsonConvert.SerializeObject(ToolsProfiles.ToArray());
            File.WriteAllText(_path ?? DefaultSavePath, toolProfileJson);
            return string.Empty;
        }
    }
}
