/*
 * Chooses the barcode kind from its two-character prefix and parses the barcode with that kind's
 * Parse. It then throws if the check digits do not match; the generic overload casts the result to
 * the caller's type.
 */
using System;

namespace Lantetec.Domain.Ticketing.BarcodeGenerating
{
    public class GeneratedTicketBarcodeParser
    {
        public static BaseGeneratedTicketBarcode Parse(string barcode)
        {
            BaseGeneratedTicketBarcode result = null;
            if (barcode.StartsWith(GeneratedTicketBarcodeWithExpirationDate.Prefix))
            {
                result = GeneratedTicketBarcodeWithExpirationDate.Parse(barcode);
            }

            if (barcode.StartsWith(GeneratedTicketBarcodeWithoutDate.Prefix))
            {
                result = GeneratedTicketBarcodeWithoutDate.Parse(barcode);
            }

            if (barcode.StartsWith(GeneratedTicketBarcodeWithTimeslot.Prefix))
            {
                result = GeneratedTicketBarcodeWithTimeslot.Parse(barcode);
            }

            if (result == null)
            {
                throw new Exception("Unknown Barcode: " + barcode);
            }

            // The checksum is tested only after parsing, so a malformed body can throw from the
            // kind's parser before this message is reached.
            if (!ChecksumProvider.IsValid(barcode))
            {
                throw new Exception("Barcode has invalid CheckSum: " + barcode);
            }

            return result;
        }

        public static T Parse<T>(string barcode) where T : BaseGeneratedTicketBarcode
        {
            // The cast throws InvalidCastException when the barcode belongs to a kind other than
            // T.
            return (T)Parse(barcode);
        }
    }
}
