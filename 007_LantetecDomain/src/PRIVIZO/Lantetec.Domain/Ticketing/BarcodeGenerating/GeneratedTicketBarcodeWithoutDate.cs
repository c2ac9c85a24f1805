/*
 * Undated barcode kind marked by prefix "49". Its 12-digit body holds three attraction-id digits
 * followed by nine sequence digits. Check digits come from the plain body, the body is scrambled
 * with keys 4 and 5, and the text is prefix + scrambled body + check digits. Its own parse helpers
 * read slices 0–3 and 3–12, because no date digits come first.
 */
namespace Lantetec.Domain.Ticketing.BarcodeGenerating
{
    public class GeneratedTicketBarcodeWithoutDate : BaseGeneratedTicketBarcode
    {
        public static string Prefix = "49";

        public GeneratedTicketBarcodeWithoutDate(int ticketBarcodeAttractionId, long sequenceNumber)
        {
            SequenceNumber = sequenceNumber;
            TicketBarcodeAttractionId = ticketBarcodeAttractionId;
        }

        public override string ToString()
        {
            var formattedSequenceNumber = FormatSequenceNumber(SequenceNumber);
            var combinedAttractionAndSequence = FormatTicketBarcodeAttractionId(TicketBarcodeAttractionId) + formattedSequenceNumber;
            // Computed before scrambling, which matches what ChecksumProvider.IsValid recomputes
            // after unscrambling.
            string checkDigits = ChecksumProvider.Get(combinedAttractionAndSequence);
            var scrambledNumber = NumberScrambler.Encode(combinedAttractionAndSequence, 4, 5);
            return Prefix + scrambledNumber + checkDigits;
        }

        private string FormatSequenceNumber(long sequenceNumber)
        {
            return string.Format("{0:D9}", sequenceNumber);
        }

        private string FormatTicketBarcodeAttractionId(int terminalId)
        {
            // An id above 999 would take more than three digits and shift the sequence slice when
            // the barcode is read back.
            return string.Format("{0:D3}", terminalId);
        }

        public static BaseGeneratedTicketBarcode Parse(string barcode)
        {
            int ticketBarcodeAttractionId = ParseTicketBarcodeAttractionId(barcode);
            long sequence = ParseSequenceNumber(barcode);
            return new GeneratedTicketBarcodeWithoutDate(ticketBarcodeAttractionId, sequence);
        }

        private static int ParseTicketBarcodeAttractionId(string barcode)
        {
            // Drops the prefix and the check digits and unscrambles what is left before taking the
            // first three digits.
            return int.Parse(NumberScrambler.Decode(barcode.Substring(2, barcode.Length - 4), 4, 5).Substring(0, 3));
        }

        private static long ParseSequenceNumber(string barcode)
        {
            return long.Parse(NumberScrambler.Decode(barcode.Substring(2, barcode.Length - 4), 4, 5).Substring(3, 9));
        }
    }
}
