/*
 * Declares a container that is first set up asynchronously and then returns one or all registered
 * implementations of a reference type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace KitchenScreen.Interfaces
{
    public interface IDependencyResolver
    {
        Task Init();
        T Resolve<T>() where T : class;
        IEnumerable<T> ResolveAll<T>() where T : class;
    }
}
