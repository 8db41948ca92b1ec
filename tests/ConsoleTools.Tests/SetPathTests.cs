/*
 * Runs SetPath under Mono with HOME set to a temp folder, whose Mono registry file holds the
 * user's environment key. The first run appends ToolsBin to Path and exits with 2, and a second
 * run exits with 0 and leaves the file unchanged. A home folder without the key makes the program
 * exit with 1.
 */
using System.IO;
using Xunit;

namespace ConsoleTools.Tests
{
    public class SetPathTests
    {
        private const string Program = "SetPath.exe";
        private const string ToolsBin = @"C:\Program Files (x86)\Zentalio\DePboTools\bin";

        [Fact]
        public void AddsToolsFolderToUserPathOnce()
        {
            string home = MonoProgram.NewFolder();
            // Mono stores each CurrentUser registry key as a folder under HOME/.mono/registry,
            // with the key's values in values.xml.
            string environment = Path.Combine(home, ".mono", "registry", "CurrentUser", "environment");
            Directory.CreateDirectory(environment);
            File.WriteAllText(Path.Combine(environment, "values.xml"), "<values><value name=\"Path\" type=\"string\">A</value></values>");

            Assert.Equal(2, MonoProgram.Run(Program, home).ExitCode);
            string values = File.ReadAllText(Path.Combine(environment, "values.xml"));
            // Finding "A;" then the folder then "<" shows the folder was appended after a
            // semicolon at the end of the value.
            Assert.Contains("A;" + ToolsBin + "<", values);

            Assert.Equal(0, MonoProgram.Run(Program, home).ExitCode);
            // An identical file after the second run shows that the folder is not added twice.
            Assert.Equal(values, File.ReadAllText(Path.Combine(environment, "values.xml")));
        }

        [Fact]
        public void MissingEnvironmentKeyIsAnError()
        {
            // A fresh folder has no registry folders at all.
            Assert.Equal(1, MonoProgram.Run(Program, MonoProgram.NewFolder()).ExitCode);
        }
    }
}
