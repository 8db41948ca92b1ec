using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;

namespace ElvoNor.BackgroundRunner
{
    /// <summary>
    /// The elevated helper that the installer's BackgroundRunner serves: it connects to its pipe,
    /// then does one request a line and answers each with one line, which the installer awaits.
    /// </summary>
    public static class Program
    {
        private const string PipeName = "AiOInstallerPipe";
        private const string QuitRequest = "AiO_Command_Quit";

        public static void Main()
        {
            using var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut);
            pipe.Connect();
            pipe.ReadMode = PipeTransmissionMode.Message;
            Serve(new StreamReader(pipe), new StreamWriter(pipe) { AutoFlush = true });
        }

        /// <summary>
        /// Answers the requests until the quit request, which gets no answer, or a closed pipe.
        /// </summary>
        public static void Serve(TextReader reader, TextWriter writer)
        {
            for (var request = reader.ReadLine(); request != null && request != QuitRequest; request = reader.ReadLine())
            {
                var answer = Handle(request);
                Console.WriteLine(answer);
                writer.WriteLine(answer);
            }
        }

        /// <summary>
        /// Does one request; a request that fails, or that is not known, is answered with why.
        /// </summary>
        private static string Handle(string request)
        {
            try
            {
                var separator = request.IndexOf(':');
                var argument = request[(separator + 1)..];
                switch (separator < 0 ? request : request[..separator])
                {
                    case "AiO_Install":
                        Install(argument);
                        break;
                    case "AiO_Delete":
                        File.Delete(argument.Trim('"'));
                        break;
                    case "AiO_SymLink":
                        var (link, target) = QuotedPair(argument);
                        Directory.CreateSymbolicLink(link, target);
                        break;
                    case "AiO_Copy":
                        var (file, folder) = QuotedPair(argument);
                        Directory.CreateDirectory(folder);
                        File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
                        break;
                    default:
                        return "AiO_Error:unknown request " + request;
                }
                return "AiO_Done:" + request;
            }
            catch (Exception e)
            {
                return "AiO_Error:" + e.Message.ReplaceLineEndings(" ");
            }
        }

        /// <summary>
        /// Runs "file,arguments" and waits for it to end.
        /// </summary>
        private static void Install(string argument)
        {
            var separator = argument.LastIndexOf(',');
            var file = separator < 0 ? argument : argument[..separator];
            using var process = Process.Start(new ProcessStartInfo(file, separator < 0 ? "" : argument[(separator + 1)..]));
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                throw new InvalidOperationException($"{file} ended with exit code {process.ExitCode}");
            }
        }

        /// <summary>
        /// Splits "first","second" into its two paths.
        /// </summary>
        private static (string, string) QuotedPair(string argument)
        {
            var parts = argument.Trim('"').Split("\",\"");
            if (parts.Length != 2)
            {
                throw new FormatException("expected two quoted paths: " + argument);
            }
            return (parts[0], parts[1]);
        }
    }
}
