/*
 * Adapts a delegate to ICommand: Execute runs the supplied action and CanExecute asks the optional
 * predicate, treating a missing predicate as always enabled. CanExecuteChanged forwards to
 * CommandManager.RequerySuggested, so WPF re-queries state after its own input events rather than
 * this class raising the event.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace ExcelAddIn1.Commands
{
    public class BaseCommand : ICommand
    {
        private readonly Action<object> _execute;

        private readonly Predicate<object> _canExecute;

        public BaseCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public BaseCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
