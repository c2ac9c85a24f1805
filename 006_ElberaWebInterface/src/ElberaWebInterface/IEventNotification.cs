/*
 * Callback contract through which the message handlers report display lines, printer lines and
 * transaction outcomes to the hosting code.
 */
namespace CaltaVo {
    using System.Collections.Generic;
    using Domain;

    public interface IEventNotification
    {
        void DisplayNotification(List<string> displayLines);
        void PrinterNotification(List<string> printerLines);
        void TransactionCompletedNotification(bool success, string errorText, TransactionInfo transactionInfo, uint? trxSyncNumber);
    }
}
