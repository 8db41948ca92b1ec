using System;
using ElvoNor.Analytics;
using ElvoNor.Core;
using ElvoNor.Core.Helpers.EventArgs;
using ElvoNor.Core.Pipes;
using ElvoNor.Localization;
using ElvoNor.Models.Debug;
using MahApps.Metro.Controls.Dialogs;

namespace ElvoNor.ViewModels
{
    /// <summary>
    /// A window's view model with the app's services, its progress and its dialogs.
    /// </summary>
    public abstract class ViewModelExpandedBase : ViewModelBase
    {
        protected ViewModelExpandedBase(
            DebugInformation debugInformation,
            ProgressViewModel progressViewModel,
            ActionB actionB,
            IBackgroundRunner backgroundRunner,
            IDialogCoordinator dialogCoordinator,
            IAnalyzer analytics
        )
        {
            DebugInformation = debugInformation;
            ProgressViewModel = progressViewModel;
            ActionB = actionB;
            BackgroundRunner = backgroundRunner;
            DialogCoordinator = dialogCoordinator;
            Analytics = analytics;
        }

        public DebugInformation DebugInformation { get; }
        public ProgressViewModel ProgressViewModel { get; }
        public ActionB ActionB { get; }
        public IBackgroundRunner BackgroundRunner { get; }
        public IDialogCoordinator DialogCoordinator { get; }
        public IAnalyzer Analytics { get; }

        /// <summary>
        /// Set by WindowService when it opens the window.
        /// </summary>
        public MainWindowViewModel ParentVM { get; set; }

        /// <summary>
        /// Set by WindowService when it opens the window.
        /// </summary>
        public WindowService WindowService { get; set; }

        public void DialogCallback(string title, string message)
        {
            // Returns at once, so the caller never learns when or how the dialog closes.
            _ = DialogCoordinator.ShowMessageAsync(this, title, message);
        }

        /// <summary>
        /// Asks yes or no, and runs the action on yes.
        /// </summary>
        public async void DialogYesNoCallback(string title, string message, Action action)
        {
            var result = await DialogCoordinator.ShowMessageAsync(this, title, message, MessageDialogStyle.AffirmativeAndNegative,
                new MetroDialogSettings { AffirmativeButtonText = Resource1.Yes, NegativeButtonText = Resource1.No });
            if (result == MessageDialogResult.Affirmative)
            {
                action();
            }
        }

        /// <summary>
        /// Fits EventHandler&lt;DialogTriggeredEventArgs&gt;, so a model's event can be hooked
        /// straight to it.
        /// </summary>
        protected void OnDialogTriggered(object sender, DialogTriggeredEventArgs e)
        {
            DialogCallback(e.Title, e.Message);
        }

        /// <summary>
        /// Fits EventHandler&lt;ProgressTriggeredEventArgs&gt;, so a model's progress goes straight
        /// to the overlay.
        /// </summary>
        protected void OnProgressTriggered(object sender, ProgressTriggeredEventArgs e)
        {
            ProgressViewModel.UpdateText(e.Message);
        }
    }
}
