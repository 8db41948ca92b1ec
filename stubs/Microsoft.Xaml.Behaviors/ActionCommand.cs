// Stand-in for Microsoft.Xaml.Behaviors.Wpf's ActionCommand, which no registry here serves: a
// command that runs an action, written from ElvoNor's callers.
using System;
using System.Windows.Input;

namespace Microsoft.Xaml.Behaviors.Core
{
    /// <summary>
    /// Runs the action it was built from, with or without the command parameter; always
    /// executable.
    /// </summary>
    public sealed class ActionCommand : ICommand
    {
        private readonly Action<object> _action;

        public ActionCommand(Action action)
        {
            _action = _ => action();
        }

        public ActionCommand(Action<object> action)
        {
            _action = action;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _action(parameter);
    }
}
