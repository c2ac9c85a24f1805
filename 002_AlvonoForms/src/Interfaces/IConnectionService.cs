/*
 * Checks being online asynchronously and Wi-Fi synchronously, each returning a flag.
 */
using System.Threading.Tasks;

namespace Alvono.Forms.Interfaces
{
    public interface IConnectionService
    {
        Task<bool> CheckIsOnline();
        bool CheckWifiConnection();
    }
}
