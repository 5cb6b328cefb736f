/*
 * Wraps a parameterless action and an optional guard as a WPF ICommand. Execute runs the action
 * and ignores its parameter. CanExecute returns true when no guard was given, and otherwise
 * returns the guard's result.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace InventoryPlus.Helpers
{
    public partial class GalneVexFunc
    {
    }

    public class DelegateCommand : ICommand
    {
        private readonly Action _command;
        private readonly Func<bool> _canExecute;

        /// <summary>
        /// Hooks into CommandManager.RequerySuggested instead of raising its own event, so WPF
        /// decides when bound controls query CanExecute again.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add {CommandManager.RequerySuggested += value;}
            remove {CommandManager.RequerySuggested -= value;}
        }


        public DelegateCommand(Action command,Func<bool> canExecute = null)
        {
            // A null action is rejected at construction, so Execute can call it without checking.
            if (command == null)
            {
                throw new ArgumentNullException();
            }
            
            _canExecute = canExecute;
            _command = command;
        }

        public void Execute(object parameter)
        {
            _command();
        }

        public bool CanExecute(object parameter)
        {
            // With no guard given, the command always counts as enabled.
            if (_canExecute == null)
            {
                return true;
            }

            return _canExecute();
        }
    }
}
