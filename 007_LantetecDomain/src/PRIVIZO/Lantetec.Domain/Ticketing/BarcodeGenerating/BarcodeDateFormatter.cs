using System;

namespace Lantetec.Domain.Ticketing.BarcodeGenerating
{
    public class BarcodeDateFormatter
    {
        public static string EncodeDateTime(DateTime dateTime)
        {
            int encodedYear = dateTime.Year % 10;
            TimeSpan ts = dateTime - new DateTime(dateTime.Year, 1, 1);
            int minutes = (int)Math.Floor(ts.TotalMinutes / 10);
            return $"{encodedYear}{minutes.ToString().PadLeft(5, '0')}";
        }

        public static DateTime DecodeDateTime(string barcode)
        {
            int year = int.Parse(barcode.Substring(0, 1));
            if (year >= 5)
            {
                year = 2010 + year;
            }
            else
            {
                year = 2020 + year;
            }

            int minutes = int.Parse(barcode.Substring(1, 5)) * 10;
            return new DateTime(year, 1, 1).AddMinutes(minutes);
        }
    }
}
