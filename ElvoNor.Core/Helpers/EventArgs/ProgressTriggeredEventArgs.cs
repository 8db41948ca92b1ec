/*
 * Carries one progress text message to handlers of a progress event.
 */
namespace ElvoNor.Core.Helpers.EventArgs;

using System;

public class ProgressTriggeredEventArgs : EventArgs
{
    public ProgressTriggeredEventArgs(string message)
    {
        Message = message;
    }

    /// <summary>
    /// Set once by the constructor and stored without any null check.
    /// </summary>
    public string Message { get; private set; }
}
