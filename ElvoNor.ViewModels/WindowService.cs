using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ElvoNor.Core.Enums;
using ElvoNor.Views;

namespace ElvoNor.ViewModels
{
    /// <summary>
    /// Opens the app's windows with their view models, and closes them.
    /// </summary>
    public class WindowService
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly List<Window> _openWindows = new();
        private Window _mainWindow;
        private MainWindowViewModel _mainWindowViewModel;

        public WindowService(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Shows the main window; its start-up work runs once it has loaded.
        /// </summary>
        public void RegisterWindow(MainWindowViewModel mainWindowViewModel)
        {
            _mainWindowViewModel = mainWindowViewModel;
            mainWindowViewModel.WindowService = this;
            _mainWindow = new MainWindow { DataContext = mainWindowViewModel };
            _mainWindow.Loaded += async (_, _) => await mainWindowViewModel.WindowLoaded();
            _mainWindow.Show();
        }

        /// <summary>
        /// Shows the window of that type with its view model, owned by the main window.
        /// </summary>
        public ViewModelExpandedBase OpenWindow(WindowType windowType)
        {
            ViewModelExpandedBase viewModel;
            Window window;
            switch (windowType)
            {
                case WindowType.CustomProfile:
                    viewModel = (ViewModelExpandedBase)_serviceProvider.GetService(typeof(CustomProfileViewModel));
                    window = new CustomProfileWindow();
                    break;
                default:
                    viewModel = (ViewModelExpandedBase)_serviceProvider.GetService(typeof(WorkspaceManagerViewModel));
                    window = new WorkspaceManagerWindow();
                    break;
            }
            viewModel.ParentVM = _mainWindowViewModel;
            viewModel.WindowService = this;
            window.DataContext = viewModel;
            window.Owner = _mainWindow;
            window.Closed += (_, _) => _openWindows.Remove(window);
            _openWindows.Add(window);
            window.Show();
            return viewModel;
        }

        /// <summary>
        /// Closes the active window, the one the user pressed in, or else the window opened last.
        /// </summary>
        public void CloseWindow()
        {
            if (_openWindows.Count == 0) return;

            (_openWindows.FirstOrDefault(x => x.IsActive) ?? _openWindows[^1]).Close();
        }
    }
}
