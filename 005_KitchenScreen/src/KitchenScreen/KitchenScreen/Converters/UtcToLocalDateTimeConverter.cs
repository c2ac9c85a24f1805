/*
 * Shows a stored UTC timestamp in the device's local time zone, accepting either a DateTime or any
 * value whose string form DateTime.Parse can read.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace KitchenScreen.Converters
{
    internal class UtcToLocalDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime date)
                return date.ToLocalTime();
            // DateTime.Parse here uses the current thread culture, not the culture argument passed
            // to the binding.
            return DateTime.Parse(value?.ToString()).ToLocalTime();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
