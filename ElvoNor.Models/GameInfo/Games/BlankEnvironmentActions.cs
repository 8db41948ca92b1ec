/*
 * Fallback decorator for game types without specific handling: GamePath is empty, and both the
 * checks and the setup only delegate to the base decorator.
 */
using ElvoNor.Core.Pipes;
using ElvoNor.Models.Workspace;
using System.Threading.Tasks;

namespace ElvoNor.Models.GameInfo.Games
{
    public class BlankEnvironmentActions : EnvironmentActionsBaseDecorator
    {
        /// <summary>
        /// Empty, so GameInfo.GamePath is empty as well unless a custom path overrides it.
        /// </summary>
        public override string GamePath => "";
        public BlankEnvironmentActions(EnvironmentActionsComponent environmentActionsComponent) : base(environmentActionsComponent)
        {
        }

        public override async Task<bool> RequirementChecks(IWorkspace workspace, IBackgroundRunner backgroundRunner, IWorkspace currentWorkspace = null)
        {
            // check for base requirements
            if (await base.RequirementChecks(workspace, backgroundRunner, currentWorkspace) == false) return false;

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

            // Reached only after the base setup succeeds; with no extraction or linking in
            // between, the post step receives the empty GamePath.
            if (await base.EnvironmentSetupPost(GamePath, workspace) == false) return false;

            return true;
        }
    }
}
