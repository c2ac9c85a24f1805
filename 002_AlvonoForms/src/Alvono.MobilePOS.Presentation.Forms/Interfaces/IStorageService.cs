/*
 * Storage contract that builds a My Documents path for a file name, exposes document, ticket
 * database and log paths, reports free space asynchronously and loads image assets per country
 * code.
 */
using System.Threading.Tasks;

namespace Alvono.Forms.Interfaces
{
    public interface IStorageService
    {
        string GetMyDocumentsPath(string fileName);

        string MyDocumentsPath { get; }

        string PosTicketRecordsDatabasePath { get; }

        string LogDirectory { get; }

        Task<ulong> GetFreeSpace();
        byte[] GetImageFromAsset(string imageName, string countryISOCode);
    }
}
