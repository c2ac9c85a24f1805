/*
 * Defines updater priorities and a generic updater keyed by an action enum: each updater reports
 * which actions it handles and its view model type, initializes asynchronously, and updates from
 * an action, parameter and state to an object result.
 */
using System;
using System.Threading.Tasks;

namespace Alvono.Forms.Interfaces
{
    public enum UpdaterPriority
    {
        Lowest = 1,
        Low = 5,
        Normal = 10,
        High = 15,
        Higher = 20,
        Top = 30
    }

    public interface IUpdater<TActionEnum>
        where TActionEnum : Enum
    {
        Task<object> Update(TActionEnum action, object parameter, object state);

        Type GetViewModelType();

        UpdaterPriority UpdaterPriority { get; }

        bool CanHandle(TActionEnum action);

        Task Init();
    }
}
