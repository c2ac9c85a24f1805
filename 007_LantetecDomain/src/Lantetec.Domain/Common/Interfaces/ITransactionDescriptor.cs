/*
 * Describes a transaction by location number, device number, ticket number and identifier, and
 * converts it to and from ticket barcodes. FromTicketBarcode turns a barcode into a descriptor.
 * CreateBarcode builds a barcode either from a POS ticket or from explicit company, location,
 * device, date, ticket number and prefix values. IsTicketBarcode checks a string.
 */
using System;

namespace Lantetec.Domain.Interfaces
{
    using Alvono.Base.PosTicket.Base;

    public interface ITransactionDescriptor
    {
        long LocationNumber { get; }

        long DeviceNumber { get; }

        int TicketNumber { get; }

        string TransactionIdentifier { get; }

        ITransactionDescriptor FromTicketBarcode(string barcode);

        string CreateBarcode(PosTicket posTicket);

        string CreateBarcode(
            int companyId,
            long locationNumber,
            long deviceNumber,
            DateTime transactionDate,
            int ticketNumber,
            int prefix);

        /// <summary>
        /// Check if it is valid ticket barcode (including GS1 syntax).
        /// </summary>
        bool IsTicketBarcode(string barcode);
    }
}
