/*
 * Holds a workspace's game settings: which game it is, its game path and a custom one, what to
 * extract or symlink, the header image, and the environment actions chain that checks and sets up
 * the workspace.
 */
using System;
using ElvoNor.Core.Enums;

namespace ElvoNor.Models.GameInfo
{
    /// <summary>
    /// A workspace's game settings.
    /// </summary>
    public interface IGameInfo
    {
        event EventHandler ActiveChanges;

        GameType GameType { get; set; }
        string GamePath { get; }
        string CustomGamePath { get; set; }
        bool OverwriteGameInformation { get; set; }
        bool ExtractGame { get; set; }
        bool ExtractMissions { get; set; }
        bool IncrementalExtraction { get; set; }
        bool SymlinkExisting { get; set; }
        string SymlinkPath { get; set; }
        string HeaderImage { get; set; }
        EnvironmentActionsComponent EnvironmentActionsComponent { get; set; }
    }
}
