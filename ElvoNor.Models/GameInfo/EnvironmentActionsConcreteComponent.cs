/*
 * Sits at the bottom of the decorator chain and does the work that comes before any game's own
 * steps. RequirementChecks refuses a workspace that has no path, one whose drive letter already
 * exists unless the current workspace holds it, or any workspace while the tools' bin folder is
 * missing, and reports each case through the workspace's dialog callback. EnvironmentSetup then
 * creates the folder, drops any mapping the letter still has, maps the letter with subst and
 * checks the drive root to see whether the mapping worked.
 */
using System.IO;
using System.Threading.Tasks;
using ElvoNor.Core.Pipes;
using ElvoNor.Core.Static;
using ElvoNor.Localization;
using ElvoNor.Models.Workspace;

namespace ElvoNor.Models.GameInfo
{
    /// <summary>
    /// The steps every game shares: the workspace folder mapped to its drive letter.
    /// </summary>
    public class EnvironmentActionsConcreteComponent : EnvironmentActionsComponent
    {
        /// <summary>
        /// Empty, because this base stands for no game; decorators forward this value unless they
        /// override it.
        /// </summary>
        public override string GamePath => "";

        public override Task<bool> RequirementChecks(IWorkspace workspace, IBackgroundRunner backgroundRunner, IWorkspace currentWorkspace = null)
        {
            if (string.IsNullOrWhiteSpace(workspace.Path))
            {
                workspace.DialogCallback(Resource1.Error, Resource1.WorkspaceHasNoPath);
                return Task.FromResult(false);
            }

            // A letter in use is fine only when the workspace set up last holds it.
            if (Directory.Exists($"{workspace.Letter}:\\") && currentWorkspace?.Letter != workspace.Letter)
            {
                workspace.DialogCallback(Resource1.Error, string.Format(Resource1.DriveLetterInUse, workspace.Letter));
                return Task.FromResult(false);
            }

            if (!Directory.Exists(SetPath.ZentalioBinPath))
            {
                workspace.DialogCallback(Resource1.Error, Resource1.ToolsNotInstalled);
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }

        public override async Task<bool> EnvironmentSetup(IWorkspace workspace, IBackgroundRunner backgroundRunner)
        {
            Directory.CreateDirectory(workspace.Path);

            // The letter may still point at the workspace set up last.
            if (Directory.Exists($"{workspace.Letter}:\\"))
            {
                // Frees the letter before the new mapping is made.
                await workspace.ActionB.StartProcess("subst", $"{workspace.Letter}: /D", false);
            }
            await workspace.ActionB.StartProcess("subst", $"{workspace.Letter}: \"{workspace.Path}\"", false);

            // The result of StartProcess is not checked. The existence of the drive root
            // afterwards shows whether the mapping worked; with Letter P this probes "P:\".
            if (!Directory.Exists($"{workspace.Letter}:\\"))
            {
                workspace.DialogCallback(Resource1.Error, string.Format(Resource1.DriveMappingFailed, workspace.Letter, workspace.Path));
                return false;
            }
            return true;
        }
    }
}
