/*
 * Chooses the foreground text colour for an item from its processing state.
 */
using System;
using System.Globalization;
using KitchenScreen.Enums;
using Xamarin.Forms;

namespace KitchenScreen.Converters
{
    public class StateToTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Preparing and the four end states get white text; New and any unlisted state get
            // black, the same two cases to which StateColorConverter gives light grey.
            switch ((ItemProcessingState)value)
            {
                case ItemProcessingState.New:
                    return Color.Black;
                case ItemProcessingState.Stopped:
                case ItemProcessingState.Removed:
                case ItemProcessingState.Refunded:
                case ItemProcessingState.Closed:
                case ItemProcessingState.Preparing:
                    return Color.White;
                default:
                    return Color.Black;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
