using System;
using ElvoNor.Core;
using ElvoNor.Core.Enums;
using ElvoNor.Models.GameInfo;
using Newtonsoft.Json;

namespace ElvoNor.Models.Workspace
{
    /// <summary>
    /// What the environment actions read of a workspace.
    /// </summary>
    public interface IWorkspace
    {
        string Path { get; }
        Drive Letter { get; }
        IGameInfo GameInfo { get; }
        bool Debug { get; }
        ActionB ActionB { get; }
        Action<string, string> DialogCallback { get; }
        Action<string> ProgressCallback { get; }
    }

    /// <summary>
    /// A folder mapped to a drive letter for one game. Name, Path, Letter and the game settings
    /// are kept in workspaces.json; the rest is set by the workspace manager.
    /// </summary>
    public class Workspace : ModelBase, IWorkspace
    {
        private string _name;
        private string _path = string.Empty;
        private Drive _letter = Drive.P;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string Path
        {
            get => _path;
            set
            {
                _path = value;
                OnPropertyChanged(nameof(Path));
            }
        }

        public Drive Letter
        {
            get => _letter;
            set
            {
                _letter = value;
                OnPropertyChanged(nameof(Letter));
            }
        }

        /// <summary>
        /// Made here, so that loading the file fills this instance.
        /// </summary>
        public IGameInfo GameInfo { get; set; } = new GameInfo.GameInfo();

        [JsonIgnore]
        public bool Debug { get; set; }

        [JsonIgnore]
        public ActionB ActionB { get; set; }

        [JsonIgnore]
        public Action<string, string> DialogCallback { get; set; }

        [JsonIgnore]
        public Action<string> ProgressCallback { get; set; }
    }
}
