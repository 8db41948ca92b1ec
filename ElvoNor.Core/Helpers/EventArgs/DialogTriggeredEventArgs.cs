/*
 * Event data that carries a dialog title and message, set once by the constructor and read-only to
 * other code afterwards.
 */
using System;

namespace ElvoNor.Core.Helpers.EventArgs
{
    public class DialogTriggeredEventArgs : System.EventArgs
    {
        public DialogTriggeredEventArgs(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public string Title { get; private set; }
        public string Message { get; private set; }
    }
}
