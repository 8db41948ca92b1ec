using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using ElvoNor.Analytics;
using ElvoNor.Core;
using ElvoNor.Core.Enums;
using ElvoNor.Core.Pipes;
using ElvoNor.Core.Static;
using ElvoNor.Localization;
using ElvoNor.Models.Debug;
using ElvoNor.Models.Workspace;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Xaml.Behaviors.Core;
using Newtonsoft.Json;

namespace ElvoNor.ViewModels
{
    /// <summary>
    /// The workspaces kept in workspaces.json, saved on every change, and their set-up.
    /// </summary>
    public class WorkspaceManagerViewModel : ViewModelExpandedBase
    {
        private Workspace mSelectedWorkspace;
        private GameInfoViewModel mGameInfoViewModel;

        /// <summary>
        /// The workspace set up last, whose drive letter may be taken again while it is still the
        /// letter it was set up on, _currentLetter.
        /// </summary>
        private Workspace _currentWorkspace;
        private Drive _currentLetter;

        ICommand addWorkspace;
        ICommand removeWorkspace;
        ICommand browseWorkspacePath;
        ICommand setUpWorkspace;

        public WorkspaceManagerViewModel(
            DebugInformation debugInformation,
            ProgressViewModel progressViewModel,
            ActionB actionB,
            IBackgroundRunner backgroundRunner,
            IDialogCoordinator dialogCoordinator,
            IAnalyzer analytics
        ) : base(
            debugInformation,
            progressViewModel,
            actionB,
            backgroundRunner,
            dialogCoordinator,
            analytics
        )
        {
            // A missing file, or one holding null, leaves workspaces null, which becomes an empty
            // list below.
            var workspaces = File.Exists(MagicStrings.AiO_LocalWorkspaces)
                ? JsonConvert.DeserializeObject<List<Workspace>>(File.ReadAllText(MagicStrings.AiO_LocalWorkspaces))
                : null;
            Workspaces = new ObservableCollection<Workspace>();
            // Loaded workspaces go through Add so they are hooked up like new ones. Nothing is
            // saved while loading.
            foreach (var workspace in workspaces ?? new List<Workspace>())
            {
                Add(workspace);
            }
        }

        public ObservableCollection<Workspace> Workspaces { get; }

        public Drive[] Drives => Enum.GetValues<Drive>();

        public GameType[] GameTypes => Enum.GetValues<GameType>();

        public Workspace SelectedWorkspace
        {
            get { return mSelectedWorkspace; }
            set
            {
                mSelectedWorkspace = value;
                OnPropertyChanged(nameof(SelectedWorkspace));
                // Every selection gets a new GameInfoViewModel; no selection clears it.
                GameInfoViewModel = value == null ? null : new GameInfoViewModel(value.GameInfo, DialogYesNoCallback);
            }
        }

        public GameInfoViewModel GameInfoViewModel
        {
            get { return mGameInfoViewModel; }
            set
            {
                mGameInfoViewModel = value;
                OnPropertyChanged(nameof(GameInfoViewModel));
            }
        }

        /// <summary>
        /// Joins a workspace to the app's services and callbacks, and saves on its changes.
        /// </summary>
        private void Add(Workspace workspace)
        {
            workspace.ActionB = ActionB;
            workspace.Debug = DebugInformation.Debug;
            workspace.DialogCallback = DialogCallback;
            workspace.ProgressCallback = ProgressViewModel.UpdateText;
            // Any property change or game change rewrites the whole file.
            workspace.PropertyChanged += (_, _) => Save();
            workspace.GameInfo.ActiveChanges += (_, _) => Save();
            Workspaces.Add(workspace);
        }

        private void Save()
        {
            File.WriteAllText(MagicStrings.AiO_LocalWorkspaces, JsonConvert.SerializeObject(Workspaces, Formatting.Indented));
        }

        #region Commands
        public ICommand AddWorkspace
        {
            get
            {
                return addWorkspace ?? (addWorkspace = new ActionCommand(() =>
                {
                    // The name takes the counter before it is raised, so 3 names this workspace
                    // and the next one gets 4. The counter lives in the registry, so a removal
                    // never frees a number.
                    var workspace = new Workspace { Name = string.Format(Resource1.WorkspaceName, AIO_Registry.WorkspaceIncrement) };
                    AIO_Registry.IncrementWorkspaceIncrement();
                    Add(workspace);
                    // Adding raises no change event of its own, so the save is done here.
                    Save();
                    // Selected last, so the window shows a workspace that is already saved.
                    SelectedWorkspace = workspace;
                }));
            }
        }

        public ICommand RemoveWorkspace
        {
            get
            {
                return removeWorkspace ?? (removeWorkspace = new ActionCommand(() =>
                {
                    if (SelectedWorkspace == null) return;

                    Workspaces.Remove(SelectedWorkspace);
                    Save();
                    // Cleared after the save, which also drops its GameInfoViewModel.
                    SelectedWorkspace = null;
                }));
            }
        }

        public ICommand BrowseWorkspacePath
        {
            get
            {
                return browseWorkspacePath ?? (browseWorkspacePath = new ActionCommand(() =>
                {
                    string path = FolderBrowser.BrowseOpen();
                    // An empty path changes nothing.
                    if (SelectedWorkspace != null && path != "")
                    {
                        SelectedWorkspace.Path = path;
                    }
                }));
            }
        }

        /// <summary>
        /// Checks the game's requirements, then sets the workspace up for it.
        /// </summary>
        public ICommand SetUpWorkspace
        {
            get
            {
                return setUpWorkspace ?? (setUpWorkspace = new ActionCommand(async () =>
                {
                    // Taken once, so a change of selection during the awaits cannot switch
                    // workspaces midway.
                    var workspace = SelectedWorkspace;
                    if (workspace == null) return;

                    var environmentActions = workspace.GameInfo.EnvironmentActionsComponent;
                    // The last set-up workspace counts only while its letter is still the one it
                    // was set up on. For example, set up on X and then changed to Y gives null, so
                    // X is no longer accepted as its own.
                    var currentWorkspace = _currentWorkspace?.Letter == _currentLetter ? _currentWorkspace : null;
                    if (await environmentActions.RequirementChecks(workspace, BackgroundRunner, currentWorkspace)
                        && await environmentActions.EnvironmentSetup(workspace, BackgroundRunner))
                    {
                        // Recorded only when both the checks and the set-up succeed.
                        _currentWorkspace = workspace;
                        _currentLetter = workspace.Letter;
                    }
                    // The overlay is cleared whatever the outcome.
                    ProgressViewModel.ProgressStop();
                }));
            }
        }
        #endregion
    }
}
