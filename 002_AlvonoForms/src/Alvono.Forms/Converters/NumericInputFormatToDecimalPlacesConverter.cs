/*
 * Maps a numeric input format to a decimal-place count for one-way bindings: NoDecimal gives 0,
 * and every other format gives 2.
 */
using System;
using Alvono.Base.Base.Enums;
using Xamarin.Forms;

namespace Alvono.Forms.Converters
{
    public class NumericInputFormatToDecimalPlacesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs a boxed NumericInputFormatEnum; a null value or any other
            // type throws instead of returning a count.
            return (NumericInputFormatEnum)value == NumericInputFormatEnum.NoDecimal ? 0 : 2;
        }
        
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
