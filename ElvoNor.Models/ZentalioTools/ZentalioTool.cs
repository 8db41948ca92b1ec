/*
 * Models one downloadable tool for display: it starts from a remote file name, derives the tool
 * name and version numbers from it, looks up the installed version among registry entries, and
 * joins these with static description, link, capability and dependency tables. GetInformation is
 * the entry point. It fills the properties, restores per-tool settings from a saved profile list,
 * scans the local downloads folder for installer files, and ends by calling UpdateStates.
 * UpdateStates checks the file system, picks one ZentalioToolState through ResolveState and sets
 * the boolean flags from it. Only the public instance properties without JsonIgnore are written by
 * Newtonsoft.Json; most properties raise change notifications through ModelBase.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ElvoNor.Core.Enums;
using ElvoNor.Core.Static;
using ElvoNor.Localization;
using ElvoNor.Models.Rennerel;
using Newtonsoft.Json;
using static ElvoNor.Core.Static.MagicStrings;

namespace ElvoNor.Models.ZentalioTools
{
    public class ZentalioTool : ModelBase
    {
        /// <summary>
        /// Every ZentalioToolState value that ResolveState can return must have an entry here,
        /// because UpdateStates indexes this map directly and a missing key would throw
        /// KeyNotFoundException.
        /// </summary>
        [JsonIgnore]
        private readonly Dictionary<ZentalioToolState, string>
            _zentalioToolStateToString = new Dictionary<ZentalioToolState, string>
            {
                {ZentalioToolState.NotSupported, Resource1.NotSupported},
                {ZentalioToolState.NotDownloaded, Resource1.NotDownloaded},
                {ZentalioToolState.Downloaded, Resource1.Downloaded},
                {ZentalioToolState.NotInstalled, Resource1.NotInstalled},
                {ZentalioToolState.OutDated, Resource1.Outdated},
                {ZentalioToolState.UpToDate, Resource1.UpToDate},
                {ZentalioToolState.Subscriber, Resource1.Subscriber}
            };

        /// <summary>
        /// Remote file whose fullName is the source for the tool name, both versions, FullName and
        /// FullNameLatest in GetInformation.
        /// </summary>
        [JsonIgnore]
        private readonly ZentalioDownloadFile _remoteFile;

        [JsonIgnore]
        private string _installedVersion;

        [JsonIgnore]
        private bool _isLatest;

        [JsonIgnore]
        private bool _isNotInstaller;

        [JsonIgnore]
        private bool _isOutdated;

        [JsonIgnore]
        private bool _isSubscriber;

        [JsonIgnore]
        private bool _isUninstalled;

        [JsonIgnore]
        private ZentalioToolState _state;

        [JsonIgnore]
        private string _stateToString;

        /// <summary>
        /// Saved profile entries. GetInformation without reparse copies the persisted settings from
        /// the entry whose Name equals this tool's parsed name, so the list must be non-null in
        /// that case, since Find is called on it.
        /// </summary>
        [JsonIgnore]
        private readonly List<ZentalioTool> _toolsProfileTemp;

        [JsonIgnore]
        private ZentalioToolInstaller _localFile;

        [JsonIgnore]
        private string _minDllVersion;

        [JsonIgnore]
        private bool _included;

        [JsonIgnore]
        private bool _hasDescription;

        [JsonIgnore] private bool _hasGUI;

        [JsonIgnore] private bool _hasCmdLine;

        [JsonIgnore] private bool _hasReadme;

        [JsonIgnore]
        private List<ZentalioToolInstaller> _installers;

        [JsonIgnore]
        private bool _isDownloaded;

        [JsonIgnore]
        private bool _suiteLocked;

        /// <summary>
        /// Starts as true so a tool with no profile entry is unlocked; GetInformation also applies
        /// true in that case.
        /// </summary>
        [JsonIgnore]
        private bool _isUnlocked = true;

        /// <summary>
        /// "0.00" is the no-suite marker: GetInformation rebuilds FullName only when SuiteVersion
        /// differs from it.
        /// </summary>
        [JsonIgnore]
        private string _suiteVersion = "0.00";

        [JsonIgnore]
        private string _suiteMinDllVersion = "0.00";

        [JsonIgnore]
        private bool _toolPathExists;

        /// <summary>
        /// With init false nothing is parsed, so FullName and Name stay null, and IsInstaller
        /// throws NullReferenceException until GetInformation has run.
        /// </summary>
        public ZentalioTool(ZentalioDownloadFile remoteFile, List<ZentalioTool> toolsProfileTemp, bool init = false)
        {
            _remoteFile = remoteFile;
            _toolsProfileTemp = toolsProfileTemp;

            if (init)
            {
                GetInformation(false);
            }
        }

        /// <summary>
        /// Persisted with IsUnlocked, Included, SuiteLocked, SuiteVersion and SuiteMinDllVersion,
        /// the only public instance properties without JsonIgnore; these are also the values
        /// GetInformation restores from the profile list.
        /// </summary>
        public string Name { get; set; }

        public bool IsUnlocked
        {
            get => _isUnlocked;
            set
            {
                _isUnlocked = value;
                OnPropertyChanged(nameof(IsUnlocked));
            }
        }

        public bool Included
        {
            get => _included;
            set
            {
                _included = value;
                OnPropertyChanged(nameof(Included));
            }
        }

        [JsonIgnore]
        public string FullName { get; set; }

        /// <summary>
        /// Always the remote file name, even when FullName is rebuilt from suite versions.
        /// </summary>
        [JsonIgnore]
        public string FullNameLatest { get; set; }

        [JsonIgnore]
        public List<string> Dependencies { get; set; }

        [JsonIgnore]
        public string Description { get; set; }

        [JsonIgnore]
        public string WikiLink { get; set; }

        [JsonIgnore]
        public string LatestVersion { get; set; }

        /// <summary>
        /// Always false, so ResolveState never yields NotSupported and IsNotInstaller reduces to
        /// !IsInstaller &amp;&amp; !IsDownloaded.
        /// </summary>
        [JsonIgnore]
        public static bool IsNotSupported => false;

        /// <summary>
        /// Ordinal, case-sensitive substring test, so a FullName rebuilt from suite versions, which
        /// ends in ".Installer.exe", also counts as an installer.
        /// </summary>
        [JsonIgnore]
        public bool IsInstaller => FullName.Contains("Installer");

        [JsonIgnore]
        public bool IsDownloaded
        {
            get => _isDownloaded;
            set
            {
                _isDownloaded = value;
                OnPropertyChanged(nameof(IsDownloaded));
            }
        }

        /// <summary>
        /// Built from Name under a fixed docs folder; UpdateStates probes it to set HasReadme.
        /// </summary>
        [JsonIgnore]
        public string ReadmePath => Path.Combine("C:\\Program Files (x86)\\Zentalio\\DePboTools\\docs", Name, Name + ".ReadMe.htm");

        /// <summary>
        /// Expected executable named after Name in the fixed bin folder; it is checked only when
        /// UpdateStates runs.
        /// </summary>
        [JsonIgnore]
        public string ToolPath => Path.Combine("C:\\Program Files (x86)\\Zentalio\\DePboTools\\bin", Name + ".exe");

        [JsonIgnore]
        public bool ToolPathExists
        {
            get => _toolPathExists;
            set
            {
                _toolPathExists = value;
                OnPropertyChanged(nameof(ToolPathExists));
            }
        }

        /// <summary>
        /// Returns the shared static dictionary itself, so a change made through it is seen by
        /// every tool.
        /// </summary>
        [JsonIgnore]
        public static Dictionary<string, List<string>> ZentalioToolDependencies => _zentalioToolDependencies;

        [JsonIgnore]
        public bool HasDescription
        {
            get => _hasDescription;
            set
            {
                _hasDescription = value;
                OnPropertyChanged(nameof(HasDescription));
            }
        }

        [JsonIgnore]
        public bool IsNotInstaller
        {
            get => _isNotInstaller;
            set
            {
                _isNotInstaller = value;
                OnPropertyChanged(nameof(IsNotInstaller));
            }
        }

        [JsonIgnore]
        public bool IsUninstalled
        {
            get => _isUninstalled;
            set
            {
                _isUninstalled = value;
                OnPropertyChanged(nameof(IsUninstalled));
            }
        }

        [JsonIgnore]
        public bool IsLatest
        {
            get => _isLatest;
            set
            {
                _isLatest = value;
                OnPropertyChanged(nameof(IsLatest));
            }
        }

        [JsonIgnore]
        public bool IsOutdated
        {
            get => _isOutdated;
            set
            {
                _isOutdated = value;
                OnPropertyChanged(nameof(IsOutdated));
            }
        }

        [JsonIgnore]
        public bool IsSubscriber
        {
            get => _isSubscriber;
            set
            {
                _isSubscriber = value;
                OnPropertyChanged(nameof(IsSubscriber));
            }
        }

        [JsonIgnore]
        public ZentalioToolState State
        {
            get => _state;
            set
            {
                _state = value;
                OnPropertyChanged(nameof(State));
            }
        }

        [JsonIgnore]
        public string StateToString
        {
            get => _stateToString;
            set
            {
                _stateToString = value;
                OnPropertyChanged(nameof(StateToString));
            }
        }

        [JsonIgnore]
        public string InstalledVersion
        {
            get => _installedVersion;
            set
            {
                _installedVersion = value;
                OnPropertyChanged(nameof(InstalledVersion));
            }
        }

        [JsonIgnore]
        public string MinDllVersion
        {
            get => _minDllVersion;
            set
            {
                _minDllVersion = value;
                OnPropertyChanged(nameof(MinDllVersion));
            }
        }

        [JsonIgnore]
        public bool HasGUI
        {
            get => _hasGUI;
            set
            {
                _hasGUI = value;
                OnPropertyChanged(nameof(HasGUI));
            }
        }

        [JsonIgnore]
        public bool HasCmdLine
        {
            get => _hasCmdLine;
            set
            {
                _hasCmdLine = value;
                OnPropertyChanged(nameof(HasCmdLine));
            }
        }

        [JsonIgnore]
        public bool HasReadme
        {
            get => _hasReadme;
            set
            {
                _hasReadme = value;
                OnPropertyChanged(nameof(HasReadme));
            }
        }

        [JsonIgnore]
        public List<ZentalioToolInstaller> Installers
        {
            get => _installers;
            set
            {
                _installers = value;
                OnPropertyChanged(nameof(Installers));
            }
        }

        [JsonIgnore]
        public ZentalioToolInstaller LocalFile
        {
            get => _localFile;
            set
            {
                _localFile = value;
                OnPropertyChanged(nameof(LocalFile));
            }
        }

        /// <summary>
        /// When true, and the installed version differs from the latest one, GetInformation uses
        /// SuiteMinDllVersion as MinDllVersion.
        /// </summary>
        public bool SuiteLocked
        {
            get => _suiteLocked;
            set
            {
                _suiteLocked = value;
                OnPropertyChanged(nameof(SuiteLocked));
            }
        }

        public string SuiteVersion
        {
            get => _suiteVersion;
            set
            {
                _suiteVersion = value;
                OnPropertyChanged(nameof(SuiteVersion));
            }
        }

        /// <summary>
        /// Used with SuiteVersion to rebuild FullName, and as the MinDllVersion override when the
        /// suite is locked.
        /// </summary>
        public string SuiteMinDllVersion
        {
            get => _suiteMinDllVersion;
            set
            {
                _suiteMinDllVersion = value;
                OnPropertyChanged(nameof(SuiteMinDllVersion));
            }
        }

        /// <summary>
        /// Checks run in priority order and the first match wins; for example, a downloaded file
        /// reports Downloaded even when an older version is installed.
        /// </summary>
        private ZentalioToolState ResolveState()
        {
            if (IsNotSupported)
            {
                return ZentalioToolState.NotSupported;
            }

            // With IsNotSupported always false, a file that is neither an installer nor present in
            // the bin folder is reported as NotDownloaded.
            if (!IsInstaller && !IsDownloaded)
            {
                return ZentalioToolState.NotDownloaded;
            }

            if (IsDownloaded)
            {
                return ZentalioToolState.Downloaded;
            }

            // "N/A" is the marker GetInformation stores when no registry entry matched the parsed
            // name.
            if (InstalledVersion == "N/A")
            {
                return ZentalioToolState.NotInstalled;
            }

            // Both strings must be plain decimals such as "8.15"; a LatestVersion of "N/A",
            // meaning no version was found in the file name, makes double.Parse throw
            // FormatException. Example against latest 8.20: installed 8.15 gives OutDated, 8.20
            // gives UpToDate, and 8.30 gives Subscriber.
            double installedVersion = double.Parse(InstalledVersion, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
            double latestVersion = double.Parse(LatestVersion, NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);

            if (installedVersion < latestVersion)
            {
                return ZentalioToolState.OutDated;
            }

            if (installedVersion == latestVersion)
            {
                return ZentalioToolState.UpToDate;
            }

            if (installedVersion > latestVersion)
            {
                return ZentalioToolState.Subscriber;
            }

            // Reached only if none of the three comparisons holds.
            return ZentalioToolState.UpToDate;
        }

        /// <summary>
        /// Recomputes every derived flag from the current properties and the file system, so call
        /// it after changing FullName, InstalledVersion, LatestVersion or Description. IsDownloaded
        /// is set first because ResolveState reads it.
        /// </summary>
        public void UpdateStates()
        {
            // Looks for FullName exactly, so a FullName rebuilt from suite versions is searched
            // under that rebuilt name.
            IsDownloaded = File.Exists("C:\\Program Files (x86)\\Zentalio\\DePboTools\\bin\\" + FullName);

            State = ResolveState();

            StateToString = _zentalioToolStateToString[State];

            // Same condition as the NotDownloaded branch of ResolveState.
            IsNotInstaller = !IsNotSupported && !IsInstaller && !IsDownloaded;
            IsUninstalled = IsInstaller && State == ZentalioToolState.NotInstalled;
            // A downloaded file counts as latest, just as UpToDate does.
            IsLatest = IsDownloaded || State == ZentalioToolState.UpToDate;
            IsOutdated = State == ZentalioToolState.OutDated;
            IsSubscriber = State == ZentalioToolState.Subscriber;
            // False when the description table has no entry for Name.
            HasDescription = Description != null;

            HasReadme = File.Exists(ReadmePath);

            ToolPathExists = File.Exists(ToolPath);
        }

        /// <summary>
        /// Fills the model from the remote file name. With reparse true, the persisted settings
        /// already on the object are kept. With false, they are reloaded from the profile list, or
        /// reset to defaults when no entry matches. Every call ends with DiscoverLocalInstallers
        /// and then UpdateStates.
        /// </summary>
        public void GetInformation(bool reparse = false)
        {
            // Keeps only entries whose second element is non-null; element 0 is compared with the
            // parsed tool name and element 1 is the version.
            List<string[]> installed = AIO_Registry.FindInstalled().Where(x => x[1] != null).ToList();

            // Group 1 is the lazy prefix up to the first point where one of the alternatives,
            // followed by a dot, matches. Because one alternative is empty, this is usually the
            // text before the first dot: "Tool.8.15.6.20.Installer.exe" gives "Tool", and
            // "Tool_v0.9" also gives "Tool".
            string fileName = Regex.Match(_remoteFile.fullName, "(.*?)(_v0||v0|-0)\\..*").Groups[1].Value;

            // A dot is inserted after the first character of the registry version, so "815"
            // becomes "8.15"; when no entry matches the name, "N/A" is used.
            string installedVersion = installed.Find(x => x[0] == fileName) != null
                ? installed.Where(x => x[0] == fileName).ToList()[0][1].Insert(1, ".")
                : "N/A";

            if(fileName == "Eliteness")
                Console.WriteLine("test");

            // The first d.dd match is the latest version and the second is the minimum DLL
            // version; either stays "N/A" when missing.
            string[] versions = GetVersionsFromFileName(_remoteFile.fullName);
            string minDllVersion = versions[1];
            string latestVersion = versions[0];

            FullNameLatest = _remoteFile.fullName;
            FullName = _remoteFile.fullName;

            // Only these five properties come from the profile; everything below is recomputed on
            // every call.
            if (!reparse)
            {
                bool included = false;
                bool isUnlocked = true;
                bool suiteLocked = false;
                string suiteVersion = "0.00";
                string suiteMinDllVersion = "0.00";

                // Matches on Name, so the profile entry must carry the same parsed name.
                if (_toolsProfileTemp.Find(x => x.Name == fileName) != null)
                {
                    included = _toolsProfileTemp.Find(x => x.Name == fileName).Included;
                    isUnlocked = _toolsProfileTemp.Find(x => x.Name == fileName).IsUnlocked;
                    suiteLocked = _toolsProfileTemp.Find(x => x.Name == fileName).SuiteLocked;
                    suiteVersion = _toolsProfileTemp.Find(x => x.Name == fileName).SuiteVersion;
                    suiteMinDllVersion = _toolsProfileTemp.Find(x => x.Name == fileName).SuiteMinDllVersion;
                }

                Included = included;
                IsUnlocked = isUnlocked;
                SuiteLocked = suiteLocked;
                SuiteVersion = suiteVersion;
                SuiteMinDllVersion = suiteMinDllVersion;
            }

            _zentalioToolDescriptions.TryGetValue(fileName, out string description);
            _zentalioToolWikiPages.TryGetValue(fileName, out string wikiLink);
            _zentalioToolDependencies.TryGetValue(fileName, out List<string> dependencies);
            bool hasGUI = _zentalioToolHasGUI.Contains(fileName);
            bool hasCmdLine = _zentalioToolHasCmdLine.Contains(fileName);

            // Name must be set before DiscoverLocalInstallers, which uses it in the file search
            // pattern. InstalledVersion must be set before it as well, since each installer's
            // IsInstalledVersion is compared against it.
            Name = fileName;
            InstalledVersion = installedVersion;
            // A saved suite version replaces FullName with a built installer name: Name "Tool",
            // SuiteVersion "8.15" and SuiteMinDllVersion "6.20" give
            // "Tool.8.15.6.20.Installer.exe". This makes IsInstaller true and changes the file
            // UpdateStates looks for.
            if(SuiteVersion != "0.00")
                FullName = $"{Name}.{SuiteVersion}.{SuiteMinDllVersion}.Installer.exe";
            LatestVersion = latestVersion;
            MinDllVersion = minDllVersion;
            Description = description;
            WikiLink = wikiLink;
            Dependencies = dependencies;
            HasGUI = hasGUI;
            HasCmdLine = hasCmdLine;

            DiscoverLocalInstallers();

            // The suite override applies only when the tool is installed, its installed version
            // differs from the latest one as text, and the suite is locked.
            if (InstalledVersion != "N/A")
            {
                if (LatestVersion != InstalledVersion) // If not latest version installed
                {
                    if (SuiteLocked)
                    {
                        MinDllVersion = SuiteMinDllVersion;
                    }
                }
            }

            // Runs last so the state reflects all properties just set.
            UpdateStates();
        }

        /// <summary>
        /// Collects digit-dot-two-digit matches in order: "Tool.8.15.6.20.Installer.exe" gives
        /// ["8.15", "6.20"], and a name with one match gives ["8.15", "N/A"]. A third match would
        /// index past the two-element array and throw IndexOutOfRangeException.
        /// </summary>
        private static string[] GetVersionsFromFileName(string fullName)
        {
            string[] versions = {"N/A", "N/A"};

            MatchCollection matches = Regex.Matches(fullName, @"(\d\.\d\d)");

            for (int i = 0; i < matches.Count; i++)
            {
                versions[i] = matches[i].Value;
            }

            return versions;
        }

        /// <summary>
        /// Rebuilds Installers from scratch on each call. It uses the files in the local downloads
        /// folder whose names contain Name, followed later by "Installer".
        /// </summary>
        private void DiscoverLocalInstallers()
        {
            List<ZentalioToolInstaller> zentalioToolInstallers = new List<ZentalioToolInstaller>();

            string[] localFiles = Directory.GetFiles(AiO_LocalDownloads, "*" + Name + "*Installer*");

            foreach (string localFile in localFiles)
            {
                // Versions are read from the whole path returned by GetFiles, not only from the
                // file name.
                string[] versions = GetVersionsFromFileName(localFile);
                zentalioToolInstallers.Add(new ZentalioToolInstaller
                {
                    Name = Path.GetFileNameWithoutExtension(localFile),
                    Path = localFile,
                    Version = versions[0],
                    MinDllVersion = versions[1],
                    IsInstalledVersion = versions[0] == InstalledVersion,
                    ZentalioTool = this
                });
            }

            // Assigning a new list raises a single change notification for Installers.
            Installers = zentalioToolInstallers;
        }

        #region DescriptionsTooltips

        /// <summary>
        /// Keyed by parsed tool name. Each resource text is formatted with Environment.NewLine as
        /// its {0} argument, so line breaks follow the platform. A name absent here leaves
        /// Description null and HasDescription false.
        /// </summary>
        [JsonIgnore]
        private static readonly Dictionary<string, string> _zentalioToolDescriptions = new Dictionary<string, string>
        {
            {
                "aaaReadMeGeneral", string.Format(Resource1.Description_aaaReadMeGeneral, Environment.NewLine)
            },
            {
                "ArmA3p", string.Format(Resource1.Description_Arma3p, Environment.NewLine)
            },
            {
                "ConvertWrp", string.Format(Resource1.Description_ConvertWrp, Environment.NewLine)
            },
            {
                "cupCore2p", string.Format(Resource1.Description_cupCore2p, Environment.NewLine)
            },
            {
                "dayz2p", string.Format(Resource1.Description_dayz2p, Environment.NewLine)
            },
            {
                "DeAnm", string.Format(Resource1.Description_DeAnm, Environment.NewLine)
            },
            {
                "DeFxy", string.Format(Resource1.Description_DeFxy, Environment.NewLine)
            },
            {
                "DeKey", string.Format(Resource1.Description_DeKey, Environment.NewLine)
            },
            {
                "DeOgg", string.Format(Resource1.Description_DeOgg, Environment.NewLine)
            },
            {
                "DeP3d", string.Format(Resource1.Description_DeP3d, Environment.NewLine)
            },
            {
                "DePax", string.Format(Resource1.Description_DePax, Environment.NewLine)
            },
            {
                "depbo-tools", string.Format(Resource1.Description_depbotools, Environment.NewLine)
            },
            {
                "DePbo", string.Format(Resource1.Description_DePbo, Environment.NewLine)
            },
            {
                "DePew", string.Format(Resource1.Description_DePew, Environment.NewLine)
            },
            {
                "DeRap", string.Format(Resource1.Description_DeRap, Environment.NewLine)
            },
            {
                "DeRoad", string.Format(Resource1.Description_DeRoad, Environment.NewLine)
            },
            {
                "DeRtm", string.Format(Resource1.Description_DeRtm, Environment.NewLine)
            },
            {
                "DeTex", string.Format(Resource1.Description_DeTex, Environment.NewLine)
            },
            {
                "DeWrp", string.Format(Resource1.Description_DeWrp, Environment.NewLine)
            },
            {
                "DeWss", string.Format(Resource1.Description_DeWss, Environment.NewLine)
            },
            {
                "Eliteness", string.Format(Resource1.Description_Eliteness, Environment.NewLine)
            },
            {
                "ExtractPbo", string.Format(Resource1.Description_ExtractPbo, Environment.NewLine)
            },
            {
                "MakePbo", string.Format(Resource1.Description_MakePbo, Environment.NewLine)
            },
            {
                "MikerosToolBox", string.Format(Resource1.Description_MikerosToolBox, Environment.NewLine)
            },
            {
                "MoveFolder", string.Format(Resource1.Description_MoveFolder, Environment.NewLine)
            },
            {
                "MoveObject", string.Format(Resource1.Description_MoveObject, Environment.NewLine)
            },
            {
                "pboDeps", string.Format(Resource1.Description_pboDeps, Environment.NewLine)
            },
            {
                "pboProject", string.Format(Resource1.Description_pboProject, Environment.NewLine)
            },
            {
                "QueryAddons", string.Format(Resource1.Description_QueryAddons, Environment.NewLine)
            },
            {
                "Rapify", string.Format(Resource1.Description_Rapify, Environment.NewLine)
            },
            {
                "texConverters", string.Format(Resource1.Description_texConverters, Environment.NewLine)
            },
            {
                "VC_redist", string.Format(Resource1.Description_VC_redist, Environment.NewLine)
            },
        };

        /// <summary>
        /// Maps a tool name to its documentation page; a name without an entry leaves WikiLink
        /// null.
        /// </summary>
        [JsonIgnore]
        private static readonly Dictionary<string, string> _zentalioToolWikiPages = new Dictionary<string, string>
        {
            {
                "ArmA3p", "https://community.bistudio.com/wiki/Arma3P"
            },
            {
                "ConvertWrp", "https://community.bistudio.com/wiki/ConvertWrp"
            },
            {
                "DeFxy", "https://community.bistudio.com/wiki/DeFxy"
            },
            {
                "DeKey", "https://community.bistudio.com/wiki/DeKey"
            },
            {
                "DeOgg", "https://community.bistudio.com/wiki/DeOgg"
            },
            {
                "DeP3d", "https://community.bistudio.com/wiki/DeP3d"
            },
            {
                "DePax", "https://community.bistudio.com/wiki/DePac"
            },
            {
                "DePbo", "https://community.bistudio.com/wiki/DePbo"
            },
            {
                "DePew", "https://community.bistudio.com/wiki/DePew"
            },
            {
                "DeRap", "https://community.bistudio.com/wiki/DeRap"
            },
            {
                "DeRtm", "https://community.bistudio.com/wiki/DeRtm"
            },
            {
                "DeTex", "https://community.bistudio.com/wiki/DeTex"
            },
            {
                "DeWrp", "https://community.bistudio.com/wiki/DeWrp"
            },
            {
                "DeWss", "https://community.bistudio.com/wiki/DeWss"
            },
            {
                "Eliteness", "https://community.bistudio.com/wiki/Eliteness"
            },
            {
                "ExtractPbo", "https://community.bistudio.com/wiki/ExtractPbo"
            },
            {
                "MakePbo", "https://community.bistudio.com/wiki/MakePbo"
            },
            {
                "MoveFolder", "https://community.bistudio.com/wiki/MoveFolder"
            },
            {
                "MoveObject", "https://community.bistudio.com/wiki/MoveObject"
            },
            {
                "pboProject", "https://community.bistudio.com/wiki/pboProject"
            },
            {
                "QueryAddons", "https://community.bistudio.com/wiki/QueryAddons"
            },
            {
                "Rapify", "https://community.bistudio.com/wiki/Rapify"
            }
        };

        /// <summary>
        /// Case-sensitive membership in this list sets HasGUI; a name can also appear in the
        /// command-line list.
        /// </summary>
        [JsonIgnore] private static readonly List<string> _zentalioToolHasGUI = new List<string>
        {
            "DeAnm",
            "DePew",
            "DeRap",
            "DeRtm",
            "DeWrp",
            "DeWss",
            "Eliteness",
            "ExtractPbo",
            "MoveFolder",
            "pboProject",
            "MikerosToolBox"
        };

        /// <summary>
        /// Case-sensitive membership in this list sets HasCmdLine.
        /// </summary>
        [JsonIgnore] private static readonly List<string> _zentalioToolHasCmdLine = new List<string>
        {
            "DeAnm",
            "ConvertWrp",
            "DeFxy",
            "DeKey",
            "DeP3d",
            "DePax",
            "DePew",
            "DeRap",
            "DeRtm",
            "DeTex",
            "DeWrp",
            "DeWss",
            "ExtractPbo",
            "MakePbo",
            "MoveObject",
            "pboDeps",
            "QueryAddons",
            "Rapify",
            "pboProject"
        };

        /// <summary>
        /// Maps a tool name to the names it needs. A name with no entry leaves Dependencies null
        /// rather than empty. Lists hold direct needs only, and a listed dependency can have its
        /// own entry, so collecting all needs takes repeated lookups.
        /// </summary>
        [JsonIgnore]
        private static readonly Dictionary<string, List<string>> _zentalioToolDependencies = new Dictionary<string, List<string>>
        {
            {
                "ConvertWrp", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "DeAnm", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "DeFxy", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "DeKey", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "DeP3d", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "DePax", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "DePbo", new List<string>
                {
                    "DeOgg"
                }
            },
            {
                "DePew", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "DeRap", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "DeRtm", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "DeTex", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "DeWrp", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "DeWss", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "Eliteness", new List<string>
                {
                    "DePbo",
                    "DeAnm",
                    "DePew",
                    "DeRap",
                    "DeRtm",
                    "DeWrp",
                    "DeWss",
                    "ExtractPbo"
                }
            },
            {
                "ExtractPbo", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "MakePbo", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "MikerosToolBox", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "MoveFolder", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "MoveObject", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "pboDeps", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "pboProject", new List<string>
                {
                    "DePbo",
                    "MakePbo",
                    "DeWss",
                    "Rapify"
                }
            },
            {
                "QueryAddons", new List<string>
                {
                    "DePbo"
                }
            },
            {
                "Rapify", new List<string>
                {
                    "DePbo"
                }
            }
        };

        #endregion
    }
}
