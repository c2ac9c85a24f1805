/*
 * Builds a numeric barcode string from a sale's identifying numbers by joining zero-padded
 * fixed-width fields.
 */
using System;

namespace Alvono.Base.SaleEngine.Services
{
    public static class BarcodeGenerator
    {
        public const int BarcodePrefix = 91;

        public static string CreateBarcode(int companyId, long locationNumber, long deviceNumber, DateTime transactionDate, int ticketNumber, int prefix)
        {
            // Prefixes below 10 are rejected, so the prefix never needs a padding zero.
            if (prefix < 10)
                throw new Exception("Invalid barcode prefix in CreateBarcode");

            // Field order is prefix (2 digits), year (2), day of year (3), company (2), location
            // (4), device (8), ticket (8) and a trailing 0. With a two-digit prefix that gives 30
            // characters.
            string result = prefix.ToString("00")
                + GetField(transactionDate.Year, 2)
                + GetField(transactionDate.DayOfYear, 3)
                + GetField(companyId, 2)
                + GetField(locationNumber, 4)
                + GetField(deviceNumber, 8)
                + GetField(ticketNumber, 8) + "0";

            return result;
        }

        private static string GetField(long value, int length)
        {
            // Pads with leading zeros up to length and keeps only the rightmost digits when the
            // value is longer, so company 123 at length 2 becomes "23".
            string result = value.ToString("".PadLeft(length, '0'));
            if (result.Length > length)
            {
                result = result.Substring(result.Length - length, length);
            }
            return result;
        }
    }
}
