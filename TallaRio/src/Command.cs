/*
 * An ICommand that runs a given action and asks an optional predicate whether it may run; with no
 * predicate it can always execute. Bound controls re-query CanExecute only when RaiseCanExecute
 * fires CanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace TallaRio
{
    public class Command : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }
        public void Execute(object parameter)
        {
            _execute(parameter);
        }
        public void RaiseCanExecute()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
