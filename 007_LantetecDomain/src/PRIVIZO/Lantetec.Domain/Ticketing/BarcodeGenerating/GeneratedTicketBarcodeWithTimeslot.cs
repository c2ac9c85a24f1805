/*
 * Dated barcode kind marked by prefix "70", whose six date digits hold a start time. Parse reuses
 * the base class's date slice through ParseExpireDate.
 */
using System;

namespace Lantetec.Domain.Ticketing.BarcodeGenerating
{
    public class GeneratedTicketBarcodeWithTimeslot : BaseGeneratedTicketBarcodeWithDate
    {
        /// <summary>
        /// The parser checks this prefix last, so if it ever overlapped another kind's prefix, this
        /// kind would win.
        /// </summary>
        public static string Prefix = "70";

        public GeneratedTicketBarcodeWithTimeslot(int ticketBarcodeAttractionId, long sequenceNumber, DateTime startTime) : base(ticketBarcodeAttractionId, sequenceNumber, startTime)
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
            // The start time is read back floored to ten minutes, so it can be earlier than the
            // value originally encoded.
            var date = ParseExpireDate(barcode);
            return new GeneratedTicketBarcodeWithTimeslot(ticketBarcodeAttractionId, sequence, date);
        }
    }
}
