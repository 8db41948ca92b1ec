/*
 * Keeps the installer's per-user settings as values under HKCU\Software\Zentalio AIO Installer,
 * each value named by a lowercased enum member. Initialize creates that key. Until it exists,
 * Initialized is false, every settings getter returns its default and every settings setter does
 * nothing. The properties read the registry again on every access, and nothing is cached. The game
 * path, tool and runtime lookups read other keys and skip the Initialized check. FindInstalled,
 * GetInstalledTools, ZentalioRegistryKeysFound and CleanupOldKeys each replace the shared
 * _zentalioFolders array with the current subkey names under Software\Zentalio.
 */
using ElvoNor.Core.Enums;
using ElvoNor.Localization;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElvoNor.Core.Static
{
    /// <summary>
    /// Static accessors for the installer's settings under the current user's registry key, plus
    /// lookups of game installs and the Zentalio tools keys.
    /// </summary>
    public class AIO_Registry
    {
        /// <summary>
        /// Each member is stored under its lowercased name, e.g. UpdateBranch becomes the value
        /// "updatebranch"; Initialized is written as the integer 1, and the others are written as
        /// strings.
        /// </summary>
        public enum AiORegistryKey
        {
            Initialized,
            Version,
            Locale,
            UpdateBranch,
            RennerelLicense,
            DevelopmentKey,
            WorkspaceIncrement
        }

        /// <summary>
        /// Flags read by GetMode and written by SetMode as DWORD 1 or 0 under the lowercased member
        /// name, e.g. TelemetryMode becomes "telemetrymode".
        /// </summary>
        public enum AiORegistryMode
        {
            AdvancedMode,
            HeadlessMode,
            BackgroundRunnerVisible,
            MainmenuButtonTransitionMode,
            EnvironmentSetupAfterNewInstall,
            TelemetryMode,
            CustomBackgroundsMode,
            IgnoreLicenseCheck
        }

        /// <summary>
        /// Initialize creates the key by this name under Software, while the other members open it
        /// through AIO_SUBKEY; both constants must name the same key.
        /// </summary>
        private const string AIO_SUBKEYNAME = "Zentalio AIO Installer";
        private const string AIO_SUBKEY = @"Software\" + AIO_SUBKEYNAME;
        private const string SOFTWARE = "Software";
        /// <summary>
        /// Game paths under HKLM's WOW6432Node branch; DAYZPATH_ALT is tried only when DAYZPATH
        /// cannot be opened.
        /// </summary>
        private const string ARMA3PATH = @"Software\WOW6432Node\bohemia interactive\arma 3";
        private const string DAYZPATH = @"Software\WOW6432Node\bohemia interactive\DayZ";
        private const string DAYZPATH_ALT = @"Software\Bohemia Interactive\Dayz";
        /// <summary>
        /// Value name that holds the install folder inside each game key.
        /// </summary>
        private const string MAIN = "main";
        private const string ZENTALIO_REGISTRY_KEY = @"Software\Zentalio";
        /// <summary>
        /// Shared between the subkey lookups; each lookup replaces the array rather than changing
        /// it in place.
        /// </summary>
        private static string[] _zentalioFolders;

        #region Properties
        /// <summary>
        /// True when the settings key exists, whatever its "initialized" value holds; every read
        /// opens and releases the key again.
        /// </summary>
        public static bool Initialized
        {
            get
            {
                using RegistryKey aioKey = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY);
                return aioKey != null;
            }
        }
        public static bool AdvancedMode
        {
            get
            {
                return GetMode(AiORegistryMode.AdvancedMode);
            }
        }

        public static bool HeadlessMode
        {
            get
            {
                return GetMode(AiORegistryMode.HeadlessMode);
            }
        }

        public static bool BackgroundRunnerVisible
        {
            get
            {
                return GetMode(AiORegistryMode.BackgroundRunnerVisible);
            }
        }

        public static bool MainMenuButtonTransitionMode
        {
            get
            {
                return GetMode(AiORegistryMode.MainmenuButtonTransitionMode);
            }
        }

        public static bool EnvironmentSetupAfterNewInstall
        {
            get
            {
                return GetMode(AiORegistryMode.EnvironmentSetupAfterNewInstall);
            }
        }

        public static string ArmaInstallPath
        {
            get { return GetArmaInstallPath(); }
        }
        public static string DayZInstallPath
        {
            get { return GetDayZInstallPath(); }
        }

        public static bool TelemetryMode
        {
            get { return GetMode(AiORegistryMode.TelemetryMode); }
        }

        public static bool CustomBackgroundsMode
        {
            get { return GetMode(AiORegistryMode.CustomBackgroundsMode); }
        }

        public static bool IgnoreLicenseCheck
        {
            get { return GetMode(AiORegistryMode.IgnoreLicenseCheck); }
        }

        public static Branch UpdateBranch
        {
            get { return GetUpdateBranch(); }
        }

        public static string RennerelLicense
        {
            get { return GetRennerelLicense(); }
        }

        public static string DevelopmentKey
        {
            get { return GetDevelopmentKey(); }
        }

        public static Language UserLanguage
        {
            get { return GetUserLanguage(); }
        }

        public static string InstalledVersion
        {
            get { return GetInstalledVersion(); }
        }

        public static int WorkspaceIncrement
        {
            get { return GetWorkspaceIncrement(); }
        }

        #endregion

        public static void Initialize()
        {
            // CreateSubKey opens the key if it already exists, so a repeat call only rewrites
            // "initialized" as 1; this must run before any settings setter can store anything.
            Registry.CurrentUser.OpenSubKey(SOFTWARE, true).CreateSubKey(AIO_SUBKEYNAME, true).SetValue(AiORegistryKey.Initialized.ToString().ToLower(), 1);

        }

        public static string GetInstalledVersion()
        {
            // Both an uninitialized state and a missing "version" value give ""; the cast expects
            // the string SetInstalledVersion writes.
            if (!Initialized) { return ""; }

            using RegistryKey aioKey = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY);
            var value = aioKey.GetValue(AiORegistryKey.Version.ToString().ToLower());

            return value == null ? "" : (string)value;
        }

        public static void SetInstalledVersion(string _version)
        {
            if (!Initialized) { return; }

            using RegistryKey aioKey = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY, true);
            aioKey.SetValue(AiORegistryKey.Version.ToString().ToLower(), _version);
        }

        private static Language GetUserLanguage()
        {
            if (!Initialized) { return 0; }

            using RegistryKey aioKey = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY);
            var value = aioKey.GetValue(AiORegistryKey.Locale.ToString().ToLower());

            if (value == null) { return 0; }

            // Matches the member name written by SetUserLanguage; when uninitialized, or when the
            // value is missing or not a known name, the result is Language value 0.
            if (!Enum.TryParse(typeof(Language), (string)value, out var language)) { return 0; }

            return (Language)language;
        }

        public static void SetUserLanguage(Language _language)
        {
            if (!Initialized) { return; }

            using RegistryKey aioKey = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY, true);
            aioKey.SetValue(AiORegistryKey.Locale.ToString().ToLower(), _language.ToString());
        }

        private static Branch GetUpdateBranch()
        {
            // Beta is the fallback for all three failures: uninitialized, no value, or text that
            // does not parse; e.g. "Canary" gives Branch.Canary, "Nightly" gives Beta.
            if (!Initialized) { return Branch.Beta; }

            using RegistryKey aioKey = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY);
            var value = aioKey.GetValue(AiORegistryKey.UpdateBranch.ToString().ToLower());

            if (value == null) { return Branch.Beta; }

            // Enum.TryParse also accepts numeric text, so a stored "3" would give Canary.
            if (!Enum.TryParse(typeof(Branch), (string)value, out var branch)) { return Branch.Beta; }

            return (Branch)branch;
        }

        public static void SetUpdateBranch(Branch _branch)
        {
            if (!Initialized) { return; }

            using RegistryKey aioKey = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY, true);
            aioKey.SetValue(AiORegistryKey.UpdateBranch.ToString().ToLower(), _branch.ToString());
        }

        private static string GetRennerelLicense()
        {
            if (!Initialized) { return ""; }

            using RegistryKey aioKey = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY);
            var value = aioKey.GetValue(AiORegistryKey.RennerelLicense.ToString().ToLower());

            if (value == null) { return ""; }

            // ToString returns text whatever kind of value is stored; the same "rennerellicense"
            // value is written by SetLicenseKey.
            return value.ToString();
        }

        public static void SetLicenseKey(string _license)
        {
            if (!Initialized) { return; }

            using RegistryKey aioKey = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY, true);
            // Writes the value that GetRennerelLicense reads back.
            aioKey.SetValue(AiORegistryKey.RennerelLicense.ToString().ToLower(), _license);
        }

        private static string GetDevelopmentKey()
        {
            if (!Initialized) { return ""; }

            using RegistryKey aioKey = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY);
            var value = aioKey.GetValue(AiORegistryKey.DevelopmentKey.ToString().ToLower());

            if (value == null) { return ""; }

            // Same pattern as the license getter, reading "developmentkey", which
            // SetDevelopmentKey writes.
            return value.ToString();
        }

        public static void SetDevelopmentKey(string _key)
        {
            if (!Initialized) { return; }

            using RegistryKey aioKey = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY, true);
            aioKey.SetValue(AiORegistryKey.DevelopmentKey.ToString().ToLower(), _key);
        }

        public static bool GetMode(AiORegistryMode mode)
        {
            if (!Initialized) { return false; }

            using RegistryKey aioKey = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY);
            // Looks the flag up by its lowercased name, matching what SetMode writes.
            var value = aioKey.GetValue(mode.ToString().ToLower());
            if (value == null) {

                // A flag never written counts as off, except TelemetryMode, which counts as on
                // until explicitly set to 0.
                switch (mode)
                {
                    case AiORegistryMode.TelemetryMode: return true;
                    default: return false;
                }     
            }

            // Unboxes as int to match the DWORD SetMode stores; any nonzero number counts as on.
            return (int)value != 0;
        }

        public static void SetMode(AiORegistryMode mode, bool value)
        {
            if (!Initialized) { return; }

            // Stored as 1 or 0 so GetMode can compare against zero.
            int setValue = value ? 1 : 0;
            using RegistryKey aioKey = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY, true);
            aioKey.SetValue(mode.ToString().ToLower(), setValue);
        }

        private static string GetArmaInstallPath()
        {
            RegistryKey arma3ToolsLocalMachineSub = Registry.LocalMachine.OpenSubKey(ARMA3PATH);

            // Returns "" when the key is missing, but null when the key exists without a string
            // "main" value, because as yields null.
            return arma3ToolsLocalMachineSub == null ? "" : arma3ToolsLocalMachineSub.GetValue(MAIN) as string;
        }

        private static string GetDayZInstallPath()
        {
            RegistryKey dayZToolsLocalMachineSub = Registry.LocalMachine.OpenSubKey(DAYZPATH);
            // The alternative path is tried only when the first key is absent, not when it exists
            // without a main value.
            dayZToolsLocalMachineSub ??= Registry.LocalMachine.OpenSubKey(DAYZPATH_ALT);

            return dayZToolsLocalMachineSub == null ? "" : dayZToolsLocalMachineSub.GetValue(MAIN) as string;
        }


        private static int GetWorkspaceIncrement()
        {
            if (!Initialized) { return 1; }

            using RegistryKey aioKey = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY);
            var value = aioKey.GetValue(AiORegistryKey.WorkspaceIncrement.ToString().ToLower());

            if (value == null) { return 1; }

            // Stored as text by IncrementWorkspaceIncrement and parsed back; when uninitialized,
            // missing or unparsable, the result is 1.
            if (int.TryParse((string)value, out var increment)) { return increment; }

            return 1;
        }

        public static void IncrementWorkspaceIncrement()
        {
            if (!Initialized) { return; }

            // Reads through the property, so with no stored value the first call writes "2", the
            // next "3", and so on.
            int increment = WorkspaceIncrement + 1;
            using RegistryKey aioKey = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY, true);
            aioKey.SetValue(AiORegistryKey.WorkspaceIncrement.ToString().ToLower(), increment.ToString());
        } 

        public static void RemoveKeys(List<string> keys)
        {
            if (!Initialized) { return; }

            // Each entry is a value name under the settings key; DeleteValue with false skips
            // names that are not present instead of failing.
            foreach (var key in keys)
            {
                using RegistryKey keyToDelete = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY, true);
                if (keyToDelete == null) { continue; }
                keyToDelete.DeleteValue(key, false);
            }
        }

        public static void UpdateKeysToLowerCase(List<AiORegistryKey> keys)
        {
            if (!Initialized)
            {
                return;
            }

            foreach (var key in keys)
            {
                using RegistryKey keysToRename = Registry.CurrentUser.OpenSubKey(AIO_SUBKEY, true);

                // Looks up the value under the enum's exact-case name, e.g. "UpdateBranch", and
                // skips keys that have no value.
                var registryValue = keysToRename.GetValue(key.ToString());
                if (registryValue == null) { continue; }

                keysToRename?.DeleteValue(key.ToString(), false);
                // Rewrites the same data under the lowercased name, e.g. "updatebranch", which the
                // getters read.
                keysToRename.SetValue(key.ToString().ToLower(), registryValue);
            }
        }


        /// <summary>
        /// Returns one {name, version} pair per subkey under Software\Zentalio, with "000" when a
        /// subkey has no version value.
        /// </summary>
        public static List<String[]> FindInstalled()
        {
            // Cleared first, so when Software\Zentalio is missing both the field and the returned
            // list end up empty.
            _zentalioFolders = Array.Empty<string>();

            RegistryKey toolsKey = Registry.CurrentUser.OpenSubKey(ZENTALIO_REGISTRY_KEY);
            List<String[]> installedToolsNames = new();

            if (toolsKey != null)
            {
                _zentalioFolders = toolsKey.GetSubKeyNames();

                for (int i = 0; i < _zentalioFolders.Length; i++)
                {
                    String name = _zentalioFolders[i];
                    using RegistryKey toolKey = toolsKey.OpenSubKey(_zentalioFolders[i]);
                    // Read as an object and turned into text, so a version stored as a number or
                    // as a string becomes, e.g., {"DePbo", "2"}.
                    var version = toolKey.GetValue("version");
                    String strVersion = (version == null) ? "000" : version.ToString();
                    installedToolsNames.Add(new String[] { name, strVersion });

                }
                toolsKey.Close();
            }
            return installedToolsNames;
        }

        /// <summary>
        /// Also sets Init.ZentalioPath from the first subkey's Path plus "\docs"; an empty list
        /// leaves it unchanged.
        /// </summary>
        public static string[] GetInstalledTools()
        {
            _zentalioFolders = Array.Empty<string>();

            RegistryKey toolsKey = Registry.CurrentUser.OpenSubKey(ZENTALIO_REGISTRY_KEY);

            if (toolsKey != null)
            {
                _zentalioFolders = toolsKey.GetSubKeyNames();
                // Only the first name in the returned subkey array sets the path; e.g. Path
                // "C:\Tools\X" gives "C:\Tools\X\docs", and a missing Path gives "\docs" because
                // null concatenates as empty.
                if (_zentalioFolders.Length > 0)
                {
                    using RegistryKey toolKey = toolsKey.OpenSubKey(_zentalioFolders[0]);
                    Init.ZentalioPath = (toolKey.GetValue("Path") as string) + "\\docs";
                }
                toolsKey.Close();
            }
            // Returns the field's array itself; later lookups replace the field, so this array is
            // not changed afterwards.
            return _zentalioFolders;
        }

        /// <summary>
        /// True only when Software\Zentalio exists and has at least one subkey.
        /// </summary>
        public static bool ZentalioRegistryKeysFound()
        {
            bool exists = false;
            RegistryKey toolsKey = Registry.CurrentUser.OpenSubKey(ZENTALIO_REGISTRY_KEY);

            if (toolsKey != null)
            {
                // Also refreshes _zentalioFolders; when Software\Zentalio is missing, the field
                // keeps its previous contents.
                _zentalioFolders = toolsKey.GetSubKeyNames();
                if (_zentalioFolders.Length > 0)
                {
                    exists = true;
                }
                toolsKey.Close();
            }
            return exists;
        }

        /// <summary>
        /// Checks to see if the registry key is installed with the name defined
        /// </summary>
        /// <param name="toolName">The name of the tool to check for the registry value</param>
        public static bool ZentalioRegistrySpecificKeyFound(string toolName)
        {
            bool exists = false;
            RegistryKey toolsKey = Registry.CurrentUser.OpenSubKey(ZENTALIO_REGISTRY_KEY);

            if (toolsKey != null)
            {
                using RegistryKey toolKey = toolsKey.OpenSubKey(toolName);
                // Looks for a subkey named toolName, not for a value; false as well when
                // Software\Zentalio itself is missing.
                exists = toolKey != null;
                toolsKey.Close();
            }
            return exists;
        }

        /// <summary>
        /// Checks if the locally installed VC redistributable is outside of the older evergreen versions
        /// </summary>
        /// <returns>boolean - true or false</returns>
        public static bool ValidRedistVersion()
        {


            string registryPath = @"SOFTWARE\Microsoft\DevDiv\VC\Servicing\14.0\RuntimeMinimum"; //Detects version of Visual Studio Runtime Libraries
            RegistryKey toolsKey = Registry.LocalMachine.OpenSubKey(registryPath);

            bool isCurrent = false;

            if (toolsKey is not null)
            {
                // Strips every "v" and splits on dots; e.g. "v14.25.28508" gives parts 14, 25 and
                // 28508.
                string[] versionParts = ((string)toolsKey.GetValue("Version")).Replace("v", "").Split(".");
                // Compares major, then minor, then build against 14.25.28508: "v14.25.28508" and
                // "v14.26.0" pass, "v14.24.99999" does not.
                if (int.Parse(versionParts[0]) > 14 || (int.Parse(versionParts[0]) == 14 && int.Parse(versionParts[1]) > 25) ||
                    (int.Parse(versionParts[0]) == 14 && int.Parse(versionParts[1]) == 25 && int.Parse(versionParts[2]) >= 28508))
                {
                    isCurrent = true;
                }
                toolsKey.Close();
            }

            return isCurrent;
        }

        /// <summary>
        /// For removing all Zentalio Tools registry keys
        /// </summary>
        public static void CleanupOldKeys()
        {
            using RegistryKey toolsKey = Registry.CurrentUser.OpenSubKey(ZENTALIO_REGISTRY_KEY, true);

            if (toolsKey != null)
            {
                // Removes each direct subkey of Software\Zentalio but keeps that key; with no
                // subkeys it returns early, and using still releases the handle.
                _zentalioFolders = toolsKey.GetSubKeyNames();
                if (_zentalioFolders.Length == 0)
                {
                    return;
                }

                for (int i = 0; i < _zentalioFolders.Length; i++)
                {
                    toolsKey.DeleteSubKey(_zentalioFolders[i]);
                }

                toolsKey.Close();
            }

        }

        /// <summary>
        /// Use to temporarily switch to/from headless mode during installation
        /// </summary>
        /// <param name="_state">Defines if Miker Tools should start in headless or normal mode</param>
        public static void ToggleHeadlessInstall(bool _state)
        {

            // Creates Software\Zentalio and its DePbo subkey as needed before writing the headless
            // DWORD (1 or 0).
            RegistryKey toolsKey = Registry.CurrentUser.OpenSubKey(ZENTALIO_REGISTRY_KEY);

            if (toolsKey is null)
            {
                using RegistryKey softwareKey = Registry.CurrentUser.OpenSubKey(SOFTWARE, true);
                softwareKey.CreateSubKey("Zentalio").Close();
                // Reopened because the first open returned null before the key existed.
                toolsKey = Registry.CurrentUser.OpenSubKey(ZENTALIO_REGISTRY_KEY);
            }


            // Opened writable from the read-only parent handle, since writability is set per open;
            // null here means DePbo does not exist yet.
            RegistryKey depboKey = toolsKey.OpenSubKey("DePbo", true);

            if (depboKey is null)
            {
                using RegistryKey writableToolsKey = Registry.CurrentUser.OpenSubKey(ZENTALIO_REGISTRY_KEY, true);
                writableToolsKey.CreateSubKey("DePbo").Close();
                // The handle returned by CreateSubKey is closed at once, so the new key is opened
                // again for writing.
                depboKey = toolsKey.OpenSubKey("DePbo", true);
            }


            // Written as a DWORD, 1 for headless and 0 for normal.
            depboKey.SetValue("headless", _state ? 1 : 0, RegistryValueKind.DWord);
            depboKey.Close();
            toolsKey.Close();
        }

    }
}
