/*
 * Gives the label text for an item's processing state by using the enum member's name.
 */
using System;
using System.Globalization;
using KitchenScreen.Enums;
using Xamarin.Forms;

namespace KitchenScreen.Converters
{
    public class StateTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing state is shown as "New".
            if (value == null)
                return "New";

            var state = (ItemProcessingState)value;

            // Removed items are shown as Closed, so the two states read the same on screen.
            if (state == ItemProcessingState.Removed)
                return ItemProcessingState.Closed.ToString();

            return state.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
