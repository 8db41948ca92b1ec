using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ElvoNor.Core.Pipes;
using ElvoNor.Localization;
using ElvoNor.Models.Workspace;

namespace ElvoNor.Models.GameInfo.Games
{
    /// <summary>
    /// A game's actions built on the shared ones, with the helpers the games call.
    /// </summary>
    public abstract class EnvironmentActionsBaseDecorator : EnvironmentActionsComponent
    {
        private readonly EnvironmentActionsComponent _environmentActionsComponent;

        /// <summary>
        /// Kept from EnvironmentSetup, which every game calls before EnvironmentSetupPost.
        /// </summary>
        private IBackgroundRunner _backgroundRunner;

        protected EnvironmentActionsBaseDecorator(EnvironmentActionsComponent environmentActionsComponent)
        {
            _environmentActionsComponent = environmentActionsComponent;
        }

        public override string GamePath => _environmentActionsComponent.GamePath;

        public override Task<bool> RequirementChecks(IWorkspace workspace, IBackgroundRunner backgroundRunner, IWorkspace currentWorkspace = null)
        {
            return _environmentActionsComponent.RequirementChecks(workspace, backgroundRunner, currentWorkspace);
        }

        public override Task<bool> EnvironmentSetup(IWorkspace workspace, IBackgroundRunner backgroundRunner)
        {
            _backgroundRunner = backgroundRunner;
            return _environmentActionsComponent.EnvironmentSetup(workspace, backgroundRunner);
        }

        /// <summary>
        /// After the extraction: links the game's install folder into the workspace, named after
        /// the game. Without a game path there is nothing to link.
        /// </summary>
        protected async Task<bool> EnvironmentSetupPost(string gamePath, IWorkspace workspace)
        {
            if (string.IsNullOrEmpty(gamePath)) return true;

            var link = Path.Combine(workspace.Path, workspace.GameInfo.GameType.ToString().ToLower());
            await _backgroundRunner.SendRequest($"AiO_SymLink:\"{link}\",\"{gamePath}\"", raw: true);
            await _backgroundRunner.WaitForMessages();
            return true;
        }

        /// <summary>
        /// Deletes those of the folders under the workspace that exist.
        /// </summary>
        protected async Task RemoveAllFolders(IWorkspace workspace, List<string> folders)
        {
            foreach (var folder in folders)
            {
                var path = Path.Combine(workspace.Path, folder);
                if (!Directory.Exists(path)) continue;

                await Task.Run(() => Directory.Delete(path, true));
            }
        }

        /// <summary>
        /// Runs the suite's ExtractPbo tool on one of the game's pbos, into the workspace or, with
        /// usePrefix, into its prefixRoot folder.
        /// </summary>
        protected async Task ExtractPbo(string gamePath, string pboPath, IWorkspace workspace, bool usePrefix = false, string prefixRoot = "")
        {
            workspace.ProgressCallback(string.Format(Resource1.ExtractingPbo, Path.GetFileName(pboPath)));

            var destination = usePrefix ? Path.Combine(workspace.Path, prefixRoot) : workspace.Path;
            await workspace.ActionB.StartProcess("ExtractPbo", $"-P \"{Path.Combine(gamePath, pboPath)}\" \"{destination}\"", elevated: false, isPipe: true);
        }
    }
}
