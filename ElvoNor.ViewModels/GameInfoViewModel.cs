/*
 * Exposes a game-info model to the view with two lazily created, cached commands for choosing the
 * game and symlink folders. Each command runs a folder browser and writes a non-empty result into
 * the model. A symlink folder named a3 or dz is first passed to the dialog callback.
 */
using System;
using System.IO;
using System.Windows.Input;
using ElvoNor.Core.Static;
using ElvoNor.Localization;
using ElvoNor.Models.GameInfo;
using Microsoft.Xaml.Behaviors.Core;

namespace ElvoNor.ViewModels {
	public class GameInfoViewModel : ViewModelBase {
		private readonly IGameInfo _gameInfo;
		private readonly Action<string, string, Action>  _dialogCallback;
		
		private ICommand _browseGamePath = null;
		private ICommand _browseSymlinkPath = null;

		public GameInfoViewModel(IGameInfo gameInfo, Action<string, string, Action> dialogCallback) {
			_gameInfo = gameInfo;
			_dialogCallback = dialogCallback;
		}

		public IGameInfo GameInfo {
			get {
				return _gameInfo;
			}
		}

		//BrowseGamePath
		public ICommand BrowseGamePath {
			get {
				return _browseGamePath ?? (_browseGamePath = new ActionCommand(() => {
					PerformBrowseGamePath(); 
				    }));
			    }
		    }

		private void PerformBrowseGamePath() {
			string path = FolderBrowser.BrowseOpen();

			// An empty result leaves the current path unchanged.
			if (path != "") {
				GameInfo.CustomGamePath = path;
			}
		}

		//BrowseSymlinkPath
        public ICommand BrowseSymlinkPath {
			get {
				return _browseSymlinkPath ?? (_browseSymlinkPath = new ActionCommand(() => {
					PerformBrowseSymlinkPath(); 
				    }));
			    }
		    }

		private void PerformBrowseSymlinkPath() {
			string _path = FolderBrowser.BrowseOpen();

			if (_path != "") {
				string path = Path.GetFileName(_path);

				// This is an exact, case-sensitive match on the last folder name, and the model
				// only gets this path if the callback invokes the supplied action.
				if (path.Equals("a3") || path.Equals("dz")) {
					_dialogCallback(Resource1.Error, string.Format(Resource1.ExtractionPathContainsProtectedFolderName, path, Environment.NewLine, _path), new Action (delegate {
						GameInfo.SymlinkPath = _path;
					}));
				} else {
					GameInfo.SymlinkPath = _path;
				}
			}
		}
	}
}
