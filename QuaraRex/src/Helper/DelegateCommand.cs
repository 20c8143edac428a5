/*
 * Adapts delegates to WPF's ICommand, so a view model can expose an action and an optional enable
 * check without writing its own command class.
 */
using System;
using System.Windows.Input;

namespace QuaraRex.Helper
{
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public DelegateCommand(Action<object> executeAction)
        {
            execute = executeAction;
            canExecute = null;
        }

        public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecuteFunc)
            : this(executeAction)
        {
            canExecute = canExecuteFunc;
        }

        #region ICommand

        /// <summary>
        /// Forwarding to CommandManager.RequerySuggested means WPF re-queries CanExecute on its own
        /// input and focus changes; nothing in this class raises the event itself.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        bool ICommand.CanExecute(object parameter)
        {
            // With no predicate supplied, the command is always enabled.
            return canExecute == null || canExecute(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            // A null action turns Execute into a silent no-op.
            if (execute != null)
                execute.Invoke(parameter);
        }

        #endregion
    }
}
