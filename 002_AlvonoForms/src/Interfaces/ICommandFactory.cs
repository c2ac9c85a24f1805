/*
 * Four overloads cover synchronous and Task-returning execute delegates, each with or without the
 * command parameter. The canExecute and onError arguments are optional and default to null. TOwner
 * and name are given per call.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Alvono.Forms.Interfaces
{
    /// <summary>
    /// Creates commands that log their run and their failures under the owner's name
    /// </summary>
    public interface ICommandFactory
    {
        ICommand CreateCommand<TOwner>(string name, Action execute, Func<bool> canExecute = null, Action<Exception> onError = null);
        ICommand CreateCommand<TOwner>(string name, Action<object> execute, Func<bool> canExecute = null, Action<Exception> onError = null);
        ICommand CreateCommand<TOwner>(string name, Func<Task> execute, Func<bool> canExecute = null, Action<Exception> onError = null);
        ICommand CreateCommand<TOwner>(string name, Func<object, Task> execute, Func<bool> canExecute = null, Action<Exception> onError = null);
    }
}
