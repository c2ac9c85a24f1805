/*
 * Turns a boolean selection flag into a colour for binding: true takes the application's
 * "PrimaryColor" resource, false gives light grey; the value must be a boxed bool.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace KitchenScreen.Converters
{
    public class SelectedPageToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? (Color)Application.Current.Resources["PrimaryColor"] : Color.LightGray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
