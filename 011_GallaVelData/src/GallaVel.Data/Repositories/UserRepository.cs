/*
 * Keeps users in a cache keyed by Id and finds a user by PIN.
 */
using System.Linq;
using System.Linq.Expressions;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Data;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Repositories;
using GallaVel.Data.Sqlite;

namespace GallaVel.Data
{
    public class UserRepository : CachedSqliteRepository<User, int>, IUserRepository
    {
        public UserRepository(IDatabaseService databaseService)
            : base(databaseService, u => u.Id)
        {
        }

        /// <summary>
        /// User login
        /// </summary>
        /// <param name="pinCode"> Pincode of the user</param>
        /// <returns>User</returns>
        public User Login(string pinCode)
        {
            // Returns null if no cached user has this PIN; if several users share it, the first
            // one the cache enumerates is returned.
            var user = _cache.Values.FirstOrDefault(u => u.PinCode == pinCode);
            return user;
        }
    }
}
