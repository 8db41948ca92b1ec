/*
 * Builds the installer's local data paths under the user's local application data folder:
 * downloads and temp subfolders, key, license, profile and workspace files at its root, and
 * filelist.json inside temp. Nothing is created here; Init.FirstRun creates temp and downloads
 * when the root folder is missing.
 */
using System;
using System.IO;

namespace ElvoNor.Core.Static
{
    /// <summary>
    /// Local app data paths, recomputed on every access, e.g.
    /// %LOCALAPPDATA%\Zentalio_AIO_Installer\temp\filelist.json.
    /// </summary>
    public class MagicStrings
    {
        // Folders
        public static string AiO_LocalAppData => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zentalio_AIO_Installer");
        public static string AiO_LocalDownloads => Path.Combine(AiO_LocalAppData, "downloads");
        public static string AiO_LocalTemp => Path.Combine(AiO_LocalAppData, "temp");
        // access key file
        public static string AiO_LocalBetaKey => Path.Combine(AiO_LocalAppData, "AIO_unlocker.key");
        public static string AiO_LocalRennerelLicense => Path.Combine(AiO_LocalAppData, "bytexlicense.key");
        public static string AiO_LocalRennerelTemp => Path.Combine(AiO_LocalTemp, "filelist.json");
        public static string AiO_LocalProfile => Path.Combine(AiO_LocalAppData, "profile.json");
        public static string AiO_LocalWorkspaces => Path.Combine(AiO_LocalAppData, "workspaces.json");
    }
}
