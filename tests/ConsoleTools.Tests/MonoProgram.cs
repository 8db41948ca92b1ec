/*
 * Starts a built program under the mono runtime with standard output captured, and returns its
 * exit code and all of its output once it ends. NewFolder gives each test its own empty temp
 * folder.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace ConsoleTools.Tests
{
    /// <summary>
    /// Runs one of the built programs under Mono, as a user starts it.
    /// </summary>
    internal static class MonoProgram
    {
        public static (int ExitCode, string Output) Run(string program, string home, params string[] args)
        {
            var startInfo = new ProcessStartInfo("mono")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            // The program is found beside the test assembly, and each argument is wrapped in
            // double quotes so a path with spaces stays one argument.
            startInfo.Arguments = Quote(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program));
            foreach (var arg in args)
            {
                startInfo.Arguments += " " + Quote(arg);
            }
            // MONO_IOMAP set to all lets Mono map Windows-style backslash paths and letter case
            // onto the real files.
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (home != null)
            {
                // Pointing HOME at a test folder gives Mono's per-user registry a fresh location,
                // and null keeps the inherited one.
                startInfo.EnvironmentVariables["HOME"] = home;
            }
            using (var process = Process.Start(startInfo))
            {
                // Output is read to the end before waiting, so a child that fills the pipe cannot
                // block the wait.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "consoletools-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static string Quote(string arg)
        {
            return "\"" + arg + "\"";
        }
    }
}
