/*
 * Packs a date into six digits and reads it back. The first digit is the year's last digit, and
 * the next five count whole ten-minute steps since midnight on 1 January of that year.
 */
using System;

namespace Lantetec.Domain.Ticketing.BarcodeGenerating
{
    public class BarcodeDateFormatter
    {
        public static string EncodeDateTime(DateTime dateTime)
        {
            int encodedYear = dateTime.Year % 10;
            TimeSpan ts = dateTime - new DateTime(dateTime.Year, 1, 1);
            // Leftover minutes and seconds are dropped. A leap year's last step is 52703, so five
            // digits always suffice.
            int minutes = (int)Math.Floor(ts.TotalMinutes / 10);
            return $"{encodedYear}{minutes.ToString().PadLeft(5, '0')}";
        }

        public static DateTime DecodeDateTime(string barcode)
        {
            int year = int.Parse(barcode.Substring(0, 1));
            int currentYear = DateTime.Now.Year;
            // Places the year digit in the current decade, then shifts by ten years so the result
            // falls no more than five years back or four years ahead.
            year = currentYear - currentYear % 10 + year;
            if (year > currentYear + 4)
            {
                year -= 10;
            }
            else if (year < currentYear - 5)
            {
                year += 10;
            }

            int minutes = int.Parse(barcode.Substring(1, 5)) * 10;
            return new DateTime(year, 1, 1).AddMinutes(minutes);
        }
    }
}
