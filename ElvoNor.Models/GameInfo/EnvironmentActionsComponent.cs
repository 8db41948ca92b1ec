using System.Threading.Tasks;
using ElvoNor.Core.Pipes;
using ElvoNor.Models.Workspace;

namespace ElvoNor.Models.GameInfo
{
    /// <summary>
    /// The checks and set-up of a workspace for one game.
    /// </summary>
    public abstract class EnvironmentActionsComponent
    {
        public abstract string GamePath { get; }

        public abstract Task<bool> RequirementChecks(IWorkspace workspace, IBackgroundRunner backgroundRunner, IWorkspace currentWorkspace = null);

        public abstract Task<bool> EnvironmentSetup(IWorkspace workspace, IBackgroundRunner backgroundRunner);
    }
}
