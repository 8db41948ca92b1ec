/*
 * Holds a workspace's game settings as bindable properties and picks, from GameType, the
 * environment-actions decorator that supplies the game's install path and its setup steps. Setting
 * GameType replaces EnvironmentActionsComponent through ResolveEnvironmentActions before raising
 * change notifications, so handlers already see the new component. Every setter except those of
 * HeaderImage and EnvironmentActionsComponent raises ActiveChanges as well as PropertyChanged.
 * GamePath gives the path in use: the custom path when overriding is on and one is set, otherwise
 * the component's detected path.
 */
using System;
using Newtonsoft.Json;
using ElvoNor.Core.Enums;
using ElvoNor.Core.Static;
using ElvoNor.Models.GameInfo.Games;

namespace ElvoNor.Models.GameInfo
{
    /// <summary>
    /// Maps general properties that specify the user's workspace's game information
    /// </summary>
    public class GameInfo : ModelBase, IGameInfo
    {
        // events
        public event EventHandler ActiveChanges;

        // class properties
        private GameType _gameType;
        /// <summary>
        /// Default header image, given as a resource path inside the ElvoNor.Views assembly; it is
        /// never serialized.
        /// </summary>
        private string _headerImage = "/ElvoNor.Views;component/Resources/arma3header_test.png";

        /// <summary>
        /// Not serialized: the constructor builds it for the default GameType, and the GameType
        /// setter rebuilds it whenever a loaded or assigned value differs, so it follows the
        /// current type.
        /// </summary>
        [JsonIgnore]
        public EnvironmentActionsComponent EnvironmentActionsComponent
        {
            get => _environmentActionsComponent;
            set
            {
                // Assigning the component already held raises no notification.
                if (_environmentActionsComponent == value) return;
                _environmentActionsComponent = value;
                OnPropertyChanged(nameof(EnvironmentActionsComponent));
            }
        }

        private string _customGamePath = string.Empty;
        private bool _overwriteGameInformation = false;
        private bool _extractGame = false;
        private bool _extractMissions = false;
        private bool _incrementalExtraction = false;
        private bool _symlinkExisting = false;
        private string _symlinkPath = string.Empty;
        private EnvironmentActionsComponent _environmentActionsComponent;

        /// <summary>
        /// Sets the game type to check against
        /// </summary>
        public GameType GameType
        {
            get => _gameType;
            set
            {
                // Assigning the current value returns early, so the component is not rebuilt and
                // no events fire.
                if (_gameType == value) return;

                _gameType = value;

                // Resolved before notifying, so PropertyChanged and ActiveChanges handlers read
                // the new component and its GamePath.
                ResolveEnvironmentActions();
                OnPropertyChanged(nameof(GameType));
                ActiveChanges?.Invoke(this, EventArgs.Empty);
            }
        }
        [JsonIgnore]
        public string HeaderImage
        {
            // No equality check, so every assignment notifies, even with an unchanged value.
            get => _headerImage; set
            {
                _headerImage = value;
                OnPropertyChanged(nameof(HeaderImage));
            }
        }
        [JsonIgnore]
        public string GamePath
        {
            get
            {
                // Example: with OverwriteGameInformation true and CustomGamePath "D:\Game", the
                // result is "D:\Game"; with overwrite true but an empty custom path, or with
                // overwrite false whatever the custom path, the component's detected path is used.
                // No notification is raised for GamePath itself; listeners rely on ActiveChanges
                // from the properties it reads.
                return _overwriteGameInformation && _customGamePath != "" ? _customGamePath : EnvironmentActionsComponent.GamePath;
            }
        }
        public string CustomGamePath
        {
            get
            {
                // An empty custom path falls back to the detected path, so the getter may return a
                // value that was never set; ShouldSerializeCustomGamePath keeps that value out of
                // the saved workspace.
                if (_customGamePath != "")
                {
                    return _customGamePath;
                }
                else
                {
                    if (EnvironmentActionsComponent != null)
                    {
                        return EnvironmentActionsComponent.GamePath;
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            // Stores any value and always notifies, even when unchanged; only an empty string
            // makes the getter fall back to the detected path.
            set
            {
                _customGamePath = value;
                OnPropertyChanged(nameof(CustomGamePath));
                ActiveChanges?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Newtonsoft.Json writes CustomGamePath only when one was set.
        /// </summary>
        public bool ShouldSerializeCustomGamePath() => _customGamePath != "";
        /// <summary>
        /// Switches GamePath between the custom path and the detected one; like CustomGamePath it
        /// notifies on every assignment.
        /// </summary>
        public bool OverwriteGameInformation
        {
            get => _overwriteGameInformation; set
            {
                _overwriteGameInformation = value;
                OnPropertyChanged(nameof(OverwriteGameInformation));
                ActiveChanges?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Read by each game decorator's EnvironmentSetup to decide whether pbos are extracted at
        /// all.
        /// </summary>
        public bool ExtractGame
        {
            get => _extractGame;
            set
            {
                if (_extractGame == value) return;
                _extractGame = value;
                OnPropertyChanged(nameof(ExtractGame));
                ActiveChanges?.Invoke(this, EventArgs.Empty);
            }
        }
        public bool ExtractMissions
        {
            get => _extractMissions;
            set
            {
                if (_extractMissions == value) return;
                _extractMissions = value;
                OnPropertyChanged(nameof(ExtractMissions));
                ActiveChanges?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// When false, setup removes a fixed list of workspace folders before extracting.
        /// </summary>
        public bool IncrementalExtraction
        {
            get => _incrementalExtraction;
            set
            {
                if (_incrementalExtraction == value) return;
                _incrementalExtraction = value;
                OnPropertyChanged(nameof(IncrementalExtraction));
                ActiveChanges?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// When true, setup looks for the extraction under SymlinkPath and links every subfolder of
        /// SymlinkPath\&lt;lowercased game type&gt; into the workspace.
        /// </summary>
        public bool SymlinkExisting
        {
            get => _symlinkExisting;
            set
            {
                if (_symlinkExisting == value) return;
                _symlinkExisting = value;
                OnPropertyChanged(nameof(SymlinkExisting));
                ActiveChanges?.Invoke(this, EventArgs.Empty);
            }
        }
        public string SymlinkPath
        {
            get => _symlinkPath;
            set
            {
                if (_symlinkPath == value) return;
                _symlinkPath = value;
                OnPropertyChanged(nameof(SymlinkPath));
                ActiveChanges?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets the EnvironmentActionsComponent based on Game Type
        /// </summary>
        private void ResolveEnvironmentActions()
        {
            // Each call wraps a new concrete component in a new decorator; any GameType other than
            // Arma3 and DayZ gets BlankEnvironmentActions, whose GamePath is empty.
            if (GameType == GameType.Arma3)
            {
                EnvironmentActionsComponent = new Arma3EnvironmentActions(new EnvironmentActionsConcreteComponent());
                return;
            }

            if (GameType == GameType.DayZ)
            {
                EnvironmentActionsComponent = new DayZEnvironmentActions(new EnvironmentActionsConcreteComponent());
                return;
            }

            EnvironmentActionsComponent = new BlankEnvironmentActions(new EnvironmentActionsConcreteComponent());
        }

        /// <summary>
        /// Needed because the GameType setter skips an unchanged default value, so without this
        /// call the component would stay null for the default type.
        /// </summary>
        public GameInfo()
        {
            // Initialize EnvironmentActionsComponent
            ResolveEnvironmentActions();
        }
    }
}
