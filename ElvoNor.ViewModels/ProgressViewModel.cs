/*
 * Switches a view between a main grid and a progress bar while work runs, and passes status text
 * to a shared progress model. The first UpdateText call of a run shows the bar and hides the grid,
 * and every call sets the message. ProgressStop reverses the visibility once. The ProgressActive
 * flag keeps the two calls paired, so repeated calls never flip visibility twice.
 */
using ElvoNor.Models.Progress;
using System;
using System.Windows;

namespace ElvoNor.ViewModels
{
    public class ProgressViewModel : ViewModelBase
    {
        private readonly IProgress _progress;

        /// <summary>
        /// Left at the enum default, Visible, so the main grid shows before any progress starts.
        /// </summary>
        private Visibility mShowMainGrid;

        private bool _progressActive;
        /// <summary>
        /// Starts hidden to match ProgressActive being false.
        /// </summary>
        private Visibility mShowProgressBar = Visibility.Hidden;

        public ProgressViewModel(IProgress progress)
        {
            _progress = progress;
        }

        public IProgress Progress
        {
            get
            {
                return _progress;
            }
        }

        public Visibility ShowMainGrid
        {
            get { return mShowMainGrid; }
            set
            {
                mShowMainGrid = value;
                OnPropertyChanged(nameof(ShowMainGrid));
            }
        }

        public Visibility ShowProgressBar
        {
            get { return mShowProgressBar; }
            set
            {
                mShowProgressBar = value;
                OnPropertyChanged(nameof(ShowProgressBar));
            }
        }

        public bool ProgressActive
        {
            get { return _progressActive; }
            set
            {
                _progressActive = value;
                OnPropertyChanged(nameof(ProgressActive));
            }
        }

        /// <summary>
        /// Changes only the message and leaves visibility alone, so other view models can post text
        /// without showing the bar.
        /// </summary>
        internal void SetProgressText(string message)
        {
            Progress.Message = message;
        }

        public void UpdateText(string message)
        {
            if (!ProgressActive)
            {
                ShowProgressBar = Visibility.Visible;
                ShowMainGrid = Visibility.Hidden;
                // Inside this guard the flag is false, so the toggle always sets it to true.
                ProgressActive = !ProgressActive;
            }
            SetProgressText(message);
        }

        public void ProgressStop()
        {
            // A stop without an active run leaves the grid and bar as they are.
            if (!ProgressActive)
            {
                return;
            }

            ShowProgressBar = Visibility.Hidden;
            ShowMainGrid = Visibility.Visible;
            ProgressActive = !ProgressActive;
        }
    }
}
