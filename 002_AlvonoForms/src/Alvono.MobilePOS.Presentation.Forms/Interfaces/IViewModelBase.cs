/*
 * Base view model contract with asynchronous initialization, an asynchronous navigation check, and
 * settable location and user name.
 */
using System.Threading.Tasks;

namespace Alvono.Forms.Interfaces
{
    public interface IViewModelBase
    {
        Task InitializeAsync();

        Task<bool> CanNavigateAsync();

        string Location { get; set; }

        string UserName { get; set; }
    }
}
