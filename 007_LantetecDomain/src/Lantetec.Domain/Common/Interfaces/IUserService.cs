/*
 * Asynchronous user selection, authorization under a dialog title, login and logout; login and
 * logout each report success as a bool.
 */
using Lantetec.Domain.Data;
using System.Threading.Tasks;

namespace Lantetec.Domain.Interfaces
{
    public interface IUserService
    {
        Task<User> SelectLoggedUser(string dialogTitle = null);
        Task<User> AuthorizeUser(string dialogTitle);
        Task<bool> LogoutUser(User user);
        Task<bool> LoginUser(User user);
    }
}
