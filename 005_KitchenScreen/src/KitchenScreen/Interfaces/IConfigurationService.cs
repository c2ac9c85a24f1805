/*
 * Declares a service that holds the kitchen screen settings, loads, saves and clears them, and
 * builds the kitchen API client from a dependency resolver.
 */
using KitchenScreen.Models;
using System.Threading.Tasks;

namespace KitchenScreen.Interfaces
{
    public interface IConfigurationService
    {
        KitchenScreenConfig Config { get; }
        Task Init();
        Task SaveAsync();
        Task ClearAsync();
        IKitchenApiService GetKitchenApiService(IDependencyResolver dependencyResolver);
    }
}
