/*
 * Holds one shared, settable static reference to a Process.
 */
using ElvoNor.Analytics;

using System.Diagnostics;
using System.IO.Pipes;

namespace ElvoNor.Core.Pipes
{
    public static class ClientPipe
    {
        public static Process ClientProcess { get; set; }
    }
}
