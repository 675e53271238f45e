/*
 * Wraps a delegate as a WPF ICommand with an optional can-execute test; with no test the command
 * can always run. CanExecuteChanged is forwarded to CommandManager.RequerySuggested, so WPF asks
 * again on its own requery points rather than when this object changes.
 */
using System;
using System.Windows.Input;

namespace TELVAREN.BravaFen.Runner.ViewModel
{
    public class RelayCommand : ICommand
    {
        private Predicate<object> _canExecuteMethod;
        private Action<object> _executeMethod;
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public RelayCommand(Action<object> executeMethod)
            : this(executeMethod, null)
        {
        }


        public RelayCommand(Action<object> executeMethod, Predicate<object> canExecuteMethod)
        {
            if (executeMethod == null)
            {
                // A null execute delegate is rejected at construction, so Execute never has to
                // test for it.
                throw new ArgumentNullException();
            }
            else
            {
                _executeMethod = executeMethod;
                _canExecuteMethod = canExecuteMethod;
            }
        }
        public bool CanExecute(object parameter)
        {
            return _canExecuteMethod == null ? true : _canExecuteMethod(parameter);
        }

        public void Execute(object parameter)
        {
            _executeMethod(parameter);
        }
    }
}
