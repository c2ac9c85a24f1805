/*
 * Generic User repository with a lookup by PIN code string through Login and a lookup by int id.
 */
using Alvono.Forms.Interfaces;

using Lantetec.Domain.Data;

namespace Lantetec.Domain.Repositories
{
    public interface IUserRepository : IRepository<User>
    {
        User Login(string pinCode);

        User Get(int id);
    }
}
