/*
 * Implements IBackgroundRunner without any pipe: each method only awaits a 1 ms delay, and
 * Instance stays null unless an initializer sets it.
 */
using System.IO.Pipes;
using System.Threading.Tasks;

namespace ElvoNor.Core.Pipes
{
    public class BackgroundRunnerMock : IBackgroundRunner
    {
        public NamedPipeServerStream Instance { get; init; }

        public async Task WaitForClient()
        {
            await Task.Delay(1);
        }

        public async Task WaitForMessages()
        {
            await Task.Delay(1);
        }

        public async Task SendRequest(string message, bool raw = false)
        {
            await Task.Delay(1);
        }
    }
}
