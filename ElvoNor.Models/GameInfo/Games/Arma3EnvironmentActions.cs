/*
 * Adds the Arma3 game type's checks and workspace setup on top of the base decorator, with the
 * install path read from AIO_Registry.ArmaInstallPath. RequirementChecks runs the base checks and
 * then requires Addons\A3.pbo under that path. EnvironmentSetup runs the base setup, optionally
 * clears folders and extracts the game's pbos, links folders from SymlinkPath through the
 * background runner, runs the base post-setup and finally FixBullDozer. Any step that reports
 * false stops the chain and returns false.
 */
using ElvoNor.Core.Enums;
using ElvoNor.Core.Pipes;
using ElvoNor.Core.Static;
using ElvoNor.Models.Workspace;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ElvoNor.Models.GameInfo.Games
{
    public class Arma3EnvironmentActions : EnvironmentActionsBaseDecorator
    {
        /// <summary>
        /// Always the registry value; no method of this class reads GameInfo.CustomGamePath.
        /// </summary>
        public override string GamePath => AIO_Registry.ArmaInstallPath;


        public Arma3EnvironmentActions(EnvironmentActionsComponent environmentActionsComponent) : base(environmentActionsComponent)
        {
        }

        public override async Task<bool> RequirementChecks(IWorkspace workspace, IBackgroundRunner backgroundRunner, IWorkspace currentWorkspace = null)
        {
            // check for base requirements
            if (await base.RequirementChecks(workspace, backgroundRunner, currentWorkspace) == false) return false;

            // check for game specific
            if (!File.Exists(GamePath + "\\Addons\\A3.pbo"))
            {
                // Shows a localized error dialog naming GamePath and fails the check, so setup is
                // not reached.
                workspace.DialogCallback(Localization.Resource1.Error, string.Format(Localization.Resource1.MainArmaAddonNotFound, GamePath));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Will specifically do the environmental setup for this game
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="backgroundRunner"></param>
        /// <returns></returns>
        public override async Task<bool> EnvironmentSetup(IWorkspace workspace, IBackgroundRunner backgroundRunner)
        {
            // Do base environmental setup
            if (await base.EnvironmentSetup(workspace, backgroundRunner) == false) return false;

            // Game Specifics
            var gameName = workspace.GameInfo.GameType.ToString().ToLower();
            // Example: GameType Arma3 gives gameName "arma3"; with SymlinkExisting and SymlinkPath
            // "E:\Shared", extractPath is E:\Shared\arma3\a3, otherwise it is <workspace.Path>\a3.
            var extractPath = workspace.GameInfo.SymlinkExisting ? Path.Combine(workspace.GameInfo.SymlinkPath, gameName, "a3") : Path.Combine(workspace.Path, "a3");
            // Extraction runs only while that folder is absent, so a finished extraction is not
            // repeated.
            if (workspace.GameInfo.ExtractGame && !Directory.Exists(extractPath))
            {
                // Setup
                if (workspace.GameInfo.IncrementalExtraction == false)
                {
                    // Clear folders (take precautions to remove certain files from the "arma3" folder
                    string[] folders = new string[] { "a3", "bin", "core", "languagecore", "languagecore_f", "languagecore_h", "dta" };
                    // Non-incremental runs remove these workspace folders through the base
                    // RemoveAllFolders before extracting.
                    await RemoveAllFolders(workspace, folders.ToList());
                }

                // extract all pbos
                await ExtractAllPbos(workspace);
            }

            // Symlink existing
            if (workspace.GameInfo.SymlinkExisting)
            {
                // Each subdirectory of SymlinkPath\arma3 is linked as workspace.Path\<its name>,
                // one request at a time, waiting for the runner's messages before the next;
                // GetDirectories throws if that folder does not exist.
                foreach (var dir in Directory.GetDirectories(Path.Combine(workspace.GameInfo.SymlinkPath, gameName)))
                {
                    var dirName = Path.GetFileName(dir);
                    await backgroundRunner.SendRequest($"AiO_SymLink:\"{Path.Combine(workspace.Path, dirName)}\",\"{dir}\"", raw: true);
                    await backgroundRunner.WaitForMessages();
                }
            }
            // Do base environmental setup (after-game extractions)
            if (await base.EnvironmentSetupPost(GamePath, workspace) == false) return false;
            // Runs only after the base post step has succeeded.
            if (await FixBullDozer(workspace) == false) return false;
            return true;
        }

        private async Task ExtractAllPbos(IWorkspace workspace)
        {
            // progress bar callback here to inform user about the general step status
            workspace.ProgressCallback(Localization.Resource1.ExtractingFolders);

            // The main addon is extracted on its own, with ExtractPbo's default arguments, before
            // every other addon.
            await ExtractPbo(GamePath, @"Addons\a3.pbo", workspace);

            string[] addonsPbos = Directory.GetFiles(GamePath + "\\Addons", "*.pbo");

            foreach (string _pboFile in addonsPbos)
            {
                if (_pboFile.Contains("a3.pbo")) continue;

                // filter mission pbos if not wanted
                if (!workspace.GameInfo.ExtractMissions && (_pboFile.Contains("dubbing") || _pboFile.Contains("mission") || _pboFile.Contains("data_layers"))) continue;

                // Passes the path relative to GamePath, such as Addons\x.pbo, with the same extra
                // arguments as the other addons.
                await ExtractPbo(GamePath, Path.GetRelativePath(GamePath, _pboFile), workspace, true, "a3");

                // In debug mode only the first addon that passes the filters is extracted.
                if (workspace.Debug == true) { break; }
            }

            // Optional content folders; those missing under GamePath are skipped, but one that
            // exists without an Addons subfolder makes GetFiles throw.
            string[] _dlcFolders = new string[]
            {
                "argo",
                "curator",
                "heli",
                "jets",
                "kart",
                "mark",
                "orange",
                "tacops",
                "tank",
                "enoch",
                "aow",
                "expansion",
            };

            foreach (var item in _dlcFolders)
            {
                var dir = GamePath + "\\" + item;
                if (!Directory.Exists(dir)) continue;

                foreach (string _pboFile in Directory.GetFiles(dir + "\\Addons", "*.pbo"))
                {
                    if (_pboFile.Contains("a3.pbo")) continue;

                    // filter mission pbos if not wanted
                    if (workspace.GameInfo.ExtractMissions == false && (_pboFile.Contains("dubbing") || _pboFile.Contains("mission") || _pboFile.Contains("data_layers"))) continue;
                    await ExtractPbo(GamePath, Path.GetRelativePath(GamePath, _pboFile), workspace, true, "a3");
                    // In debug mode the inner break stops after the first pbo and the outer break
                    // after the first folder that exists.
                    if (workspace.Debug == true) break;
                }

                if (workspace.Debug == true) break;
            }

            // Dta pbos use the default arguments and are not filtered by ExtractMissions or Debug.
            string[] _dtaPbos = Directory.GetFiles(GamePath + "\\Dta", "*.pbo");

            foreach (string _pboFile in _dtaPbos)
            {
                await ExtractPbo(GamePath, Path.GetRelativePath(GamePath, _pboFile), workspace);
            }

        }

        /// <summary>
        /// Deletes every .dll in the root of the workspace drive plus buldozer.exe and
        /// steam_appid.txt there, then starts the "fix_buldozer" action with the game's arma3.exe
        /// path; File.Delete does not throw for a missing file, and the method always returns true.
        /// </summary>
        public async Task<bool> FixBullDozer(IWorkspace workspace)
        {
            // in case we symlinked using the bullzdozer
            foreach (string _dllFile in Directory.GetFiles($"{workspace.Letter}:\\", "*.dll"))
            {
                File.Delete(_dllFile);
            }
            File.Delete($"{workspace.Letter}:\\buldozer.exe");
            File.Delete($"{workspace.Letter}:\\steam_appid.txt");

            await workspace.ActionB.StartProcess("fix_buldozer", $"\"{GamePath}\\arma3.exe\"", false, true);
            return true;
        }
    }
}
