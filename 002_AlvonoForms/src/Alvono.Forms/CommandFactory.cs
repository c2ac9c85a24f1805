/*
 * Builds Xamarin.Forms commands that log each run and keep failures from escaping. The first three
 * overloads adapt synchronous or parameterless delegates into a Func<object, Task> and pass it to
 * the last overload, which creates the Command. A run writes a debug entry tagged with the owner
 * type and command name, then awaits the delegate. Any exception is logged through the injected
 * log service and passed to the optional onError callback instead of being rethrown.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Forms.Interfaces;
using Xamarin.Forms;

namespace Alvono.Forms
{
    public class CommandFactory : ICommandFactory
    {
        private readonly ILogService _logService;

        public CommandFactory(ILogService logService)
        {
            _logService = logService;
        }

        public ICommand CreateCommand<TOwner>(string name, Action execute, Func<bool> canExecute = null, Action<Exception> onError = null)
        {
            return CreateCommand<TOwner>(name, _ => { execute(); return Task.CompletedTask; }, canExecute, onError);
        }

        public ICommand CreateCommand<TOwner>(string name, Action<object> execute, Func<bool> canExecute = null, Action<Exception> onError = null)
        {
            return CreateCommand<TOwner>(name, p => { execute(p); return Task.CompletedTask; }, canExecute, onError);
        }

        public ICommand CreateCommand<TOwner>(string name, Func<Task> execute, Func<bool> canExecute = null, Action<Exception> onError = null)
        {
            return CreateCommand<TOwner>(name, _ => execute(), canExecute, onError);
        }

        public ICommand CreateCommand<TOwner>(string name, Func<object, Task> execute, Func<bool> canExecute = null, Action<Exception> onError = null)
        {
            // Command runs this async lambda without awaiting it, so the catch block is the only
            // place its failures are handled. With no canExecute the command is always executable,
            // and the command parameter plays no part in that check.
            return new Command(async parameter =>
            {
                try
                {
                    // For an owner type OrderViewModel and the name Save, the message reads
                    // "OrderViewModel.Save".
                    _logService.Debug<TOwner>($"{typeof(TOwner).Name}.{name}", name);
                    await execute(parameter);
                }
                catch (Exception exception)
                {
                    _logService.Exception<TOwner>(exception, false, name);
                    onError?.Invoke(exception);
                }
            }, _ => canExecute?.Invoke() ?? true);
        }
    }
}
