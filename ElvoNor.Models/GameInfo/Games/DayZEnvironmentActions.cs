/*
 * Adds the DayZ game type's checks and workspace setup on top of the base decorator, with the
 * install path read from AIO_Registry.DayZInstallPath. RequirementChecks runs the base checks and
 * then requires Addons\DZ.pbo. EnvironmentSetup follows the same order as the Arma3 decorator
 * (base setup, optional clearing and extraction into "dz", linking from SymlinkPath, base
 * post-setup) but has no final fix-up step. Any step that reports false ends the chain with false.
 */
using ElvoNor.Core.Enums;
using ElvoNor.Core.Pipes;
using ElvoNor.Core.Static;
using ElvoNor.Models.Workspace;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ElvoNor.Models.GameInfo.Games
{
    public class DayZEnvironmentActions: EnvironmentActionsBaseDecorator
    {
        public override string GamePath => AIO_Registry.DayZInstallPath;

        public DayZEnvironmentActions(EnvironmentActionsComponent environmentActionsComponent): base(environmentActionsComponent)
        {
        }

        public override async Task<bool> RequirementChecks(IWorkspace workspace, IBackgroundRunner backgroundRunner, IWorkspace currentWorkspace = null)
        {
            // check for base requirements
            if (await base.RequirementChecks(workspace, backgroundRunner, currentWorkspace) == false) return false;

            // check for game specific

            if (!File.Exists(GamePath + "\\Addons\\DZ.pbo"))
            {
                // Reports the missing addon with the same localized message the Arma3 check uses,
                // formatted with GamePath.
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
            // Example: GameType DayZ gives gameName "dayz", so with SymlinkExisting and
            // SymlinkPath "E:\Shared", extractPath is E:\Shared\dayz\dz, otherwise
            // <workspace.Path>\dz; extraction runs only while it is absent.
            var extractPath = workspace.GameInfo.SymlinkExisting ? Path.Combine(workspace.GameInfo.SymlinkPath, gameName, "dz") : Path.Combine(workspace.Path, "dz");
            if (workspace.GameInfo.ExtractGame && !Directory.Exists(extractPath))
            {
                if (workspace.GameInfo.IncrementalExtraction == false)
                {
                    // Clear folders
                    string[] folders = new string[] { "dz", "dta", "bin", "core", "languagecore", "gui", "scripts", "system", "graphics" };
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
                // Each subdirectory of SymlinkPath\dayz is linked as workspace.Path\<its name>,
                // waiting for the runner's messages before the next request; GetDirectories throws
                // if the folder does not exist.
                foreach (var dir in Directory.GetDirectories(Path.Combine(workspace.GameInfo.SymlinkPath, gameName)))
                {
                    var dirName = Path.GetFileName(dir);
                    await backgroundRunner.SendRequest($"AiO_SymLink:\"{Path.Combine(workspace.Path, dirName)}\",\"{dir}\"", raw: true);
                    await backgroundRunner.WaitForMessages();
                }
            }

            // The post step is the last one here.
            if (await base.EnvironmentSetupPost(GamePath, workspace) == false) return false;

            return true;
        }

        private async Task ExtractAllPbos(IWorkspace workspace)
        {
            // Main DayZ
            // progress bar callback here to inform user about the general step status
            workspace.ProgressCallback(Localization.Resource1.ExtractingFolders);

            // Unlike the Arma3 extraction, no addon is skipped and no mission filter is applied,
            // so ExtractMissions has no effect for this game type.
            string[] addonsPbos = Directory.GetFiles(GamePath + "\\Addons", "*.pbo");

            foreach (string _pboFile in addonsPbos)
            {
                await ExtractPbo(GamePath, Path.GetRelativePath(GamePath, _pboFile), workspace, true, "dz");
                if (workspace.Debug == true) break;
            }

            // A single optional content folder; it is skipped when absent under GamePath.
            string[] _dlcFolders = new string[]
            {
                "bliss"
            };

            foreach (var item in _dlcFolders)
            {
                var dir = GamePath + "\\" + item;
                if (!Directory.Exists(dir)) continue;

                foreach (string _pboFile in Directory.GetFiles(dir + "\\Addons", "*.pbo"))
                {
                    await ExtractPbo(GamePath, Path.GetRelativePath(GamePath, _pboFile), workspace, true, "dz");
                    // In debug mode only the first pbo of the first existing folder is extracted.
                    if (workspace.Debug == true) break;
                }

                if (workspace.Debug == true) break;
            }

            // DayZ Data Files (weapons, clothing, etc)
            foreach (string _pboFile in Directory.GetFiles(GamePath + "\\Dta", "*.pbo"))
            {
                // Dta pbos use the default arguments and are extracted whatever Debug is set to.
                await ExtractPbo(GamePath, Path.GetRelativePath(GamePath, _pboFile), workspace);
            }

        }
    }
}
