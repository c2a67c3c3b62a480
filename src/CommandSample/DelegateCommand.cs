/*
 * Adapts a parameterless action and an optional predicate to ICommand, so a bound control can run
 * the action and ask whether it is enabled.
 */
using System;
using System.Windows.Input;

namespace CommandSample
{
    public class DelegateCommand : ICommand
    {
        private Action _executeMethod;
        private Predicate<object> _canExecuteMethod;

        public DelegateCommand(Action executeMethod, Predicate<object> canExecuteMethod)
        {
            _executeMethod = executeMethod;
            _canExecuteMethod = canExecuteMethod;
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command reports itself as always enabled.
            if (_canExecuteMethod == null)
                return true;
            else
                return _canExecuteMethod(parameter);
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // The parameter is ignored, and without an action Execute does nothing.
            if (_executeMethod != null)
                _executeMethod();
        }
    }
}
