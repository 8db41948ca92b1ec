using System.IO;
using System.Windows.Forms;

namespace ElvoNor.Core.Static
{
    /// <summary>
    /// First-run setup and the shared tools docs path.
    /// </summary>
    public static class Init
    {
        /// <summary>
        /// Set by AIO_Registry.GetInstalledTools; null until that runs with at least one installed
        /// tool.
        /// </summary>
        public static string ZentalioPath { get; set; }

        public static void FirstRun()
        {
            // Registry key first so later settings writes are not dropped by the Initialized
            // checks.
            AIO_Registry.Initialize();
            CreateLocalAppDataFolder();
        }

        private static void CreateLocalAppDataFolder()
        {
            // Checks whether the Zentalio App Data folder exists otherwise it will create both the main folder and the temp
            if (!Directory.Exists(MagicStrings.AiO_LocalAppData))
            {
                // CreateDirectory also creates the missing parent folder, so creating the children
                // covers the main folder too.
                Directory.CreateDirectory(MagicStrings.AiO_LocalTemp);
                Directory.CreateDirectory(MagicStrings.AiO_LocalDownloads);
            }
        }
    }
}
