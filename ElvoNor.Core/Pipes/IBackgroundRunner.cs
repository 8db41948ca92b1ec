/*
 * Contract for the pipe runner. Each of its three methods has a default body that only awaits a 1
 * ms delay, so an implementer may leave any of them out.
 */
using System.IO.Pipes;
using System.Threading.Tasks;

namespace ElvoNor.Core.Pipes
{
    public interface IBackgroundRunner
    {
        NamedPipeServerStream Instance { get; init; }

        public async Task WaitForMessages()
        {
            await Task.Delay(1);
        }

        public async Task WaitForClient()
        {
            await Task.Delay(1);
        }

        public async Task SendRequest(string message, bool raw = false)
        {
            await Task.Delay(1);
        }
    }
}
