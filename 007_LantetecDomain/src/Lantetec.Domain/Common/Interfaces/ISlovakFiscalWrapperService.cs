/*
 * Wraps Slovak fiscal receipt handling: Init with a device guid and id, where force asks to redo
 * it, then register the location by address or by coordinates, set authorization data, and send
 * receipts. Failed receipts are handled through ReceiptToUpdate and UpdateFailedReceipt. Offline
 * documents can be counted, read and sent.
 */
using System.Threading.Tasks;
using Alvono.Base.Models;
using Alvono.Base.PosTicket.Base;

namespace Lantetec.Domain.Interfaces
{
    public interface ISlovakFiscalWrapperService
    {
        bool IsInitialized { get; }
        string Url { get; set; }
        bool Init(string deviceGuid, string deviceId, bool force);
        SlovakFiscalUpdateReceipt ReceiptToUpdate { get; }
        SlovakFiscalResponse SendReceipt(PosTicket posTicket);

        /// <summary>
        /// Address overload; the coordinate overload below registers the location by axisX and
        /// axisY instead.
        /// </summary>
        void RegisterLocation(
            string buildingNumber,
            string country,
            string city,
            string postalCode,
            string propertyRegistrationNumber,
            string street);

        void RegisterLocation(decimal axisX, decimal axisY);

        Task<SlovakFiscalResponse> SetAuthorizationDataAsync(string identityContent, string authContent, string password);
        Task<SlovakFiscalResponse> UpdateFailedReceipt(SlovakFiscalUpdateReceipt receipt);
        Task<int> GetOfflineDocumentsCount();
        Task<string> GetOfflineDocuments();
        Task<string> SendOfflineDocuments();

        Task<bool> ReprintLastTicket();
    }
}
