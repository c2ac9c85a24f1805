/*
 * Asynchronous get and set of string values by key in secure storage.
 */
using System.Threading.Tasks;

namespace Alvono.Forms.Interfaces
{
    public interface ISecureStorage
    {
        Task<string> GetAsync(string key);
        Task SetAsync(string key, string value);
    }
}
