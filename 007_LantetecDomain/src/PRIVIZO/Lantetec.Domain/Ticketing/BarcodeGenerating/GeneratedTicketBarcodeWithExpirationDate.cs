/*
 * Dated barcode kind marked by prefix "44", whose six date digits carry an expiry date. Parse
 * rebuilds it from the fixed slices the base class reads.
 */
using System;

namespace Lantetec.Domain.Ticketing.BarcodeGenerating
{
    public class GeneratedTicketBarcodeWithExpirationDate : BaseGeneratedTicketBarcodeWithDate
    {
        /// <summary>
        /// The parser matches incoming barcodes against this value, so it has to stay distinct from
        /// the other kinds' prefixes.
        /// </summary>
        public static string Prefix = "44";

        public GeneratedTicketBarcodeWithExpirationDate(int ticketBarcodeAttractionId, long sequenceNumber, DateTime date) : base(ticketBarcodeAttractionId, sequenceNumber, date)
        {
        }

        public override string GetPrefix
        {
            get
            {
                return Prefix;
            }
        }

        public static BaseGeneratedTicketBarcode Parse(string barcode)
        {
            var ticketBarcodeAttractionId = ParseTicketBarcodeAttractionId(barcode);
            var sequence = ParseSequenceNumber(barcode);
            // The date comes back floored to its ten-minute step and placed within the decade
            // window around the current year.
            var date = ParseExpireDate(barcode);
            return new GeneratedTicketBarcodeWithExpirationDate(ticketBarcodeAttractionId, sequence, date);
        }
    }
}
