/*
 * Declares an asynchronous connect and disconnect pair for the export hub connection.
 */
using System.Threading.Tasks;

namespace Lantetec.Domain.Interfaces
{
    public interface IFenritixExportHubService
    {
        Task Connect();
        Task Disconnect();
    }
}
