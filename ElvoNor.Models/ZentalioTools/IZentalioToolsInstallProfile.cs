/*
 * Defines the tools install profile as the custom profile window uses it: the tool list, whether
 * tools are included, the profile's path, an async Init, dependency checking and resolving for one
 * tool, and Save, which takes an optional path and a suite flag and returns a string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ElvoNor.Core.Helpers.EventArgs;

namespace ElvoNor.Models.ZentalioTools
{
    /// <summary>
    /// The tools profile as the custom profile window uses it.
    /// </summary>
    public interface IZentalioToolsInstallProfile
    {
        event EventHandler<ProgressTriggeredEventArgs> ProgressTriggered;

        ObservableCollection<ZentalioTool> ToolsProfiles { get; set; }
        bool IncludesTools { get; set; }
        string ProfilePath { get; set; }

        Task Init();
        void CheckForDependencies(ZentalioTool _zentalioTool);
        List<ZentalioTool> ResolveDependencies(ZentalioTool _zentalioTool);
        string Save(string path = null, bool suite = false);
    }
}
