/*
 * ICommand that runs a parameterless action; it always reports it can execute and ignores the
 * parameter passed to Execute.
 */
using System;
using System.Windows.Input;

namespace Alvono.Forms.Models
{
    public class SimpleCommand : ICommand
    {
        private readonly Action _action;

        public SimpleCommand(Action action)
        {
            _action = action;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A null action given to the constructor throws here.
            _action.Invoke();
        }
    }
}
