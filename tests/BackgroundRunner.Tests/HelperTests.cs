/*
 * Drives the helper's request loop in memory. The requests are joined into one newline-separated
 * text and read through a StringReader, and the answers written to a StringWriter are split back
 * into lines. One test checks that copy, link, delete and install requests are each answered with
 * a done line, and that nothing after the quit request runs. The other test checks that failed and
 * unknown requests each get an error line saying why.
 */
using System;
using System.IO;
using Xunit;

namespace BackgroundRunner.Tests
{
    public class HelperTests
    {
        private static string[] Serve(params string[] requests)
        {
            var answers = new StringWriter();
            ElvoNor.BackgroundRunner.Program.Serve(new StringReader(string.Join("\n", requests)), answers);
            // Splitting on Environment.NewLine with empty entries removed means a trailing line
            // break adds no answer.
            return answers.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "helper-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void AnswersEachRequestUntilQuit()
        {
            var root = NewFolder();
            var tool = Path.Combine(root, "DePbo.dll");
            File.WriteAllText(tool, "tool");
            var bin = Path.Combine(root, "bin");
            var link = Path.Combine(root, "arma3");

            var answers = Serve(
                $"AiO_Copy:\"{tool}\",\"{bin}\"",
                $"AiO_SymLink:\"{link}\",\"{bin}\"",
                $"AiO_Delete:\"{tool}\"",
                $"AiO_Install:{Environment.ProcessPath},--version",
                "AiO_Command_Quit",
                $"AiO_Delete:\"{Path.Combine(bin, "DePbo.dll")}\"");

            // Six requests give four answers, because quit itself is not answered and the delete
            // after it is never read.
            Assert.Equal(4, answers.Length);
            Assert.All(answers, answer => Assert.StartsWith("AiO_Done:", answer));
            // The copied file is still readable through the link only because the final delete
            // came after quit.
            Assert.Equal("tool", File.ReadAllText(Path.Combine(link, "DePbo.dll")));
            Assert.False(File.Exists(tool));
        }

        [Fact]
        public void FailedAndUnknownRequestsAreAnsweredWithWhy()
        {
            var root = NewFolder();

            // The link request carries just one path, and AiO_Format is not a request the helper
            // handles.
            var answers = Serve(
                $"AiO_Copy:\"{Path.Combine(root, "missing.exe")}\",\"{root}\"",
                $"AiO_Install:{Environment.ProcessPath},--no-such-option",
                $"AiO_SymLink:\"{root}\"",
                "AiO_Format:C");

            Assert.Equal(4, answers.Length);
            Assert.All(answers, answer => Assert.StartsWith("AiO_Error:", answer));
            // With --no-such-option the process fails, so answer 1 reports its exit code; the same
            // program with --version ended as done in the other test.
            Assert.Contains("exit code", answers[1]);
            Assert.Contains("unknown request", answers[3]);
        }
    }
}
