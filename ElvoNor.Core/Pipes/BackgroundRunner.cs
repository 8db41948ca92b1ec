/*
 * Runs the server end of a local named pipe called "AiOInstallerPipe". It accepts one client at a
 * time in message mode with asynchronous I/O. The constructor only creates the server stream.
 * WaitForClient must finish before WaitForMessages or SendRequest, because the line reader and
 * writer are built on the connected stream there. SendRequest writes one text line per call. I/O
 * failures while sending are reported to telemetry instead of reaching the caller.
 */
using ElvoNor.Analytics;

using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;

namespace ElvoNor.Core.Pipes
{
    public class BackgroundRunner : IBackgroundRunner
    {
        private readonly string _pipeName = "AiOInstallerPipe";
        private readonly PipeDirection _pipeDirection = PipeDirection.InOut;
        private readonly int _maxServerInstances = 1;
        private readonly PipeTransmissionMode _pipeTransmissionMode = PipeTransmissionMode.Message;
        private readonly PipeOptions _pipeOptions = PipeOptions.Asynchronous;
        private readonly IAnalyzer _analytics;
        private StreamWriter _streamWriter;
        private StreamReader _streamReader;

        public BackgroundRunner(IAnalyzer analytics)
        {
            _analytics = analytics;
            Instance = new(_pipeName, _pipeDirection, _maxServerInstances, _pipeTransmissionMode, _pipeOptions);
        }

        /// <summary>
        /// Created by the constructor; init lets an object initializer replace it before
        /// WaitForClient binds the reader and writer to it.
        /// </summary>
        public NamedPipeServerStream Instance { get; init; }
        public int MaxServerInstances { get { return _maxServerInstances; } }

        public async Task WaitForClient()
        {
            await Instance.WaitForConnectionAsync();
            // AutoFlush pushes each written line to the client at once, without an explicit Flush.
            _streamWriter = new StreamWriter(Instance) { AutoFlush = true };
            _streamReader = new StreamReader(Instance);
        }

        public async Task WaitForMessages()
        {
            // Waits for one line from the client and discards it, so the caller only learns that a
            // message arrived.
            await _streamReader.ReadLineAsync();
        }

        public async Task SendRequest(string message, bool raw = false)
        {
            try
            {
                // Raw mode sends the text as-is; otherwise, for example, "start" goes out as
                // "AiO_Install:start".
                if (raw) { await _streamWriter.WriteLineAsync(message); return; }
                await _streamWriter.WriteLineAsync("AiO_Install:" + message);
            }
            catch (IOException ex)
            {
                // Only IOException is caught and tracked, so a broken pipe does not reach the
                // caller; other exceptions still propagate.
                _analytics.TelemetryClient.TrackException(ex);
            }
        }
    }
}
