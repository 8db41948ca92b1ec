/*
 * Adds a fixed tool bin folder to the current user's Path in HKCU\Environment when it is not
 * already there. ProcessMain reads the raw value, returns early if the folder is present, and
 * enforces a 2048-character limit. It then appends the folder with a separator, writes the value
 * back as an expandable string, and may restart Explorer. Last, it broadcasts WM_SETTINGCHANGE so
 * running programs can reload the environment. RegistryValueTest runs only the presence check and
 * writes nothing.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Microsoft.Win32;

namespace ElvoNor.Core.Static
{
    /// <summary>
    /// Utility for modifying path sanely and easily.
    /// </summary>
    public static class SetPath
    {
        /// <summary>
        /// Handle and message for the broadcast that tells every top-level window the "Environment"
        /// settings changed.
        /// </summary>
        private const int HWND_BROADCAST = 0xFFFF;

        private const uint WM_SETTINGCHANGE = 0x001A;

        public const string ZentalioBinPath = @"C:\Program Files (x86)\Zentalio\DePboTools\bin";

        /// <summary>
        /// SendNotifyMessage returns without waiting for windows on other threads to process the
        /// message.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool SendNotifyMessage(IntPtr hWnd, uint Msg, UIntPtr wParam, string lParam);

        public static bool RegistryValueTest
        {
            get
            {
                return TestPath();
            }
        }

        private static object GetRegistryKeyValues()
        {
            try
            {
                using RegistryKey key = Registry.CurrentUser.OpenSubKey("Environment");
                // Read without expanding %VAR% entries so they survive the rewrite; gives "" when
                // Path is missing, and null when the Environment key is missing or the read
                // throws.
                return key?.GetValue("Path", "", RegistryValueOptions.DoNotExpandEnvironmentNames);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return null;
            }
        }

        /// <summary>
        /// Tests a value against the Zentalio Bin Path, to see if it's been added / removed / altered.
        /// </summary>
        /// <param name="o">A given registry value.</param>
        private static bool ContainsPath(object o)
        {
            // A plain substring check, so a longer entry that contains the bin path also counts as
            // present.
            return o.ToString().Contains(ZentalioBinPath);
        }

        private static object AddPathToRegistryValue(object o)
        {
            string val = o.ToString();
            // Adds a ";" only when the value is non-empty and does not already end with one; e.g.
            // "C:\a" becomes "C:\a;" plus the bin path, and "" becomes just the bin path.
            if (val.Length > 0 && val[^1..] != ";")
            {
                val += ";";
            }
            val += ZentalioBinPath;
            return val;
        }

        /// <summary>
        /// Only tests if the path exists.
        /// </summary>
        private static bool TestPath()
        {
            object o = GetRegistryKeyValues();

            if (o is null)
            {
                return false;
            }

            return ContainsPath(o);
        }

        private static bool SaveRegistryValue(object o)
        {
            try
            {
                using RegistryKey key = Registry.CurrentUser.OpenSubKey("Environment", true);
                // Saved as ExpandString so %VAR% entries in Path keep expanding.
                key.SetValue("Path", o.ToString(), RegistryValueKind.ExpandString);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// Main function that will attempt to apply the path.
        /// Errors:
        /// 0 - None
        /// 1 - Failed to set (Registry value blocked)
        /// 2 - Limit Hit
        /// 3 - Value not accepted
        /// </summary>
        public static async Task<int> ProcessMain(bool restartExplorer = false)
        {
            var o = GetRegistryKeyValues();

            if (o is null)
            {
                return 1;
            }


            // Already present: returns success without writing, restarting or broadcasting.
            if (ContainsPath(o))
            {
                return 0;
            }

            int limit = 2048;
            // The bin path is 46 characters, so a current Path of 2001 characters passes (2047)
            // while 2002 reaches 2048 and returns 2.
            if ((o.ToString().Length + ZentalioBinPath.Length) >= limit)
            {
                return 2;
            }

            bool success = SaveRegistryValue(AddPathToRegistryValue(o));

            if (!success)
            {
                return 3;
            }

            // Any Explorer restart finishes before the broadcast below is sent.
            if (restartExplorer)
            {
                await RestartExplorer();
            }

            //We do want to inform other programs of this change.
            SendNotifyMessage((IntPtr)HWND_BROADCAST, WM_SETTINGCHANGE, UIntPtr.Zero, "Environment");

            return 0;
        }

        private static async Task RestartExplorer()
        {
            using Process restart = new();

            // Force-kills explorer.exe through a hidden cmd, waits for that to exit, then reuses
            // the same Process object with new arguments to start Explorer again without waiting.
            restart.StartInfo = new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = "/c taskkill -f -im explorer.exe",
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = true
            };
            restart.Start();
            restart.WaitForExit();
            restart.StartInfo.Arguments = "/c explorer";
            restart.Start();

            // Only gives the method an await; it does not wait for Explorer to come back.
            await Task.Delay(1);
        }
    }
}
