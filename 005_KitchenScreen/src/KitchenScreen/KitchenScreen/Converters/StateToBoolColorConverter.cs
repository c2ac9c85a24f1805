/*
 * Turns a processing state into a boolean for binding: true for every state except Preparing,
 * false only while an item is being prepared; the value must be a boxed ItemProcessingState.
 */
using System;
using System.Globalization;
using KitchenScreen.Enums;
using Xamarin.Forms;

namespace KitchenScreen.Converters
{
    public class StateToBoolColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (ItemProcessingState)value != ItemProcessingState.Preparing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
