/*
 * Holds the fields every generated ticket barcode shares, and builds and reads the text of the
 * dated kinds. ToString joins six date digits, three attraction-id digits and nine sequence digits
 * into an 18-digit body. It takes two check digits from that plain body, scrambles the body with
 * keys 4 and 5, and writes prefix + scrambled body + check digits. The Parse helpers undo this:
 * they drop the two-character prefix and the two trailing check digits, unscramble, and read fixed
 * slices 0–6, 6–9 and 9–18.
 */
using System;

namespace Lantetec.Domain.Ticketing.BarcodeGenerating
{
    public abstract class BaseGeneratedTicketBarcode
    {
        public long SequenceNumber { get; protected set; }
        public int TicketBarcodeAttractionId { get; protected set; }
    }

    public abstract class BaseGeneratedTicketBarcodeWithDate : BaseGeneratedTicketBarcode
    {
        protected BaseGeneratedTicketBarcodeWithDate(int ticketBarcodeAttractionId, long sequenceNumber, DateTime date)
        {
            SequenceNumber = sequenceNumber;
            Date = date;
            TicketBarcodeAttractionId = ticketBarcodeAttractionId;
        }

        public abstract string GetPrefix { get; }
        public DateTime Date { get; set; }

        public override string ToString()
        {
            var formattedNumber = FormatSequenceNumber(SequenceNumber);
            var encodedDate = BarcodeDateFormatter.EncodeDateTime(Date);
            var encodedAttractionId = FormatTicketBarcodeAttractionId(TicketBarcodeAttractionId);
            var combinedEncoded = encodedDate + encodedAttractionId + formattedNumber;
            // Check digits come from the unscrambled digits, so validation has to unscramble the
            // body before recomputing them.
            string checkDigits = ChecksumProvider.Get(combinedEncoded);
            var scrambledNumber = NumberScrambler.Encode(combinedEncoded, 4, 5);
            return GetPrefix + scrambledNumber + checkDigits;
        }

        protected static DateTime ParseExpireDate(string barcode)
        {
            return BarcodeDateFormatter.DecodeDateTime(NumberScrambler.Decode(barcode.Substring(2, barcode.Length - 4), 4, 5).Substring(0, 6));
        }

        protected static int ParseTicketBarcodeAttractionId(string barcode)
        {
            return int.Parse(NumberScrambler.Decode(barcode.Substring(2, barcode.Length - 4), 4, 5).Substring(6, 3));
        }

        protected static long ParseSequenceNumber(string barcode)
        {
            return long.Parse(NumberScrambler.Decode(barcode.Substring(2, barcode.Length - 4), 4, 5).Substring(9, 9));
        }

        private string FormatSequenceNumber(long sequenceNumber)
        {
            // The sequence must fit in nine digits, and the id below in three, or the fixed slices
            // used by the Parse helpers no longer line up.
            return string.Format("{0:D9}", sequenceNumber);
        }

        private string FormatTicketBarcodeAttractionId(int terminalId)
        {
            return string.Format("{0:D3}", terminalId);
        }
    }
}
