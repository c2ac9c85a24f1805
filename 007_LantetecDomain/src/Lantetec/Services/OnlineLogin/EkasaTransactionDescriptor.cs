/*
 * Transaction descriptor that treats ticket barcodes of length 44 or 34 as its own identifiers and
 * passes all other barcodes to the base TransactionDescriptor.
 */
using Lantetec.Domain.Interfaces;

namespace Lantetec.Domain.Services
{
    public class EKasaTransactionDescriptor : TransactionDescriptor
    {
        public EKasaTransactionDescriptor()
        {
        }

        public EKasaTransactionDescriptor(string transactionIdentifier)
        {
            TransactionIdentifier = transactionIdentifier;
        }

        public override ITransactionDescriptor FromTicketBarcode(string barcode)
        {
            if (IsEKasaIdentifier(barcode))
            {
                return new EKasaTransactionDescriptor(barcode);
            }

            return base.FromTicketBarcode(barcode);
        }

        public bool IsEKasaIdentifier(string barcode)
        {
            // A null barcode is never treated as an identifier.
            return barcode != null && (barcode.Length == 44 || barcode.Length == 34);
        }
    }
}
