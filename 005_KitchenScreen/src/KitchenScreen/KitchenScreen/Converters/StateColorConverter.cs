/*
 * Maps an item's processing state to a background colour, both for bindings through Convert and
 * for direct code calls through the static ConvertToColor, which Convert forwards to.
 */
using System;
using System.Globalization;
using KitchenScreen.Enums;
using Xamarin.Forms;

namespace KitchenScreen.Converters
{
    public class StateColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertToColor((ItemProcessingState)value);
        }

        public static Color ConvertToColor(ItemProcessingState state)
        {
            // New and any state without its own case fall back to light grey; Preparing and the
            // four end states read their colours from application resources, so those keys must be
            // defined there.
            switch (state)
            {
                case ItemProcessingState.New:
                    return Color.LightGray;
                case ItemProcessingState.Preparing:
                    return  (Color)Application.Current.Resources["PreparingState"];
                case ItemProcessingState.Stopped:
                case ItemProcessingState.Removed:
                case ItemProcessingState.Refunded:
                case ItemProcessingState.Closed:
                    return (Color)Application.Current.Resources["ClosedState"];
                default:
                    return Color.LightGray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
