/*
 * Value converters for XAML bindings. They map a dialog's keypad type to an entry keyboard,
 * strings and objects to flags, a boolean to its negation, an amount to two-decimal text, and a
 * time stamp to a local short date. Each works one way and throws NotImplementedException from
 * ConvertBack, except NegateBoolConverter, whose ConvertBack negates again so it can serve two-way
 * bindings. Formatting uses the culture the binding passes in.
 */
using System;
using System.Globalization;
using Alvono.Forms.ViewModels.Modal;
using Xamarin.Forms;

namespace Alvono.Forms.Converters
{
    /// <summary>Keyboard of an entry from the dialog's <see cref="KeyPadEnum"/></summary>
    public class KeyboardToKeyPadConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The switch matches the boxed enum value. Null, another type, or any other KeyPadEnum
            // member falls through to the default keyboard.
            switch (value)
            {
                case KeyPadEnum.Numeric: return Keyboard.Numeric;
                case KeyPadEnum.Text: return Keyboard.Text;
                default: return Keyboard.Default;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    /// <summary>True when the string has content (shows a label only when its text is set)</summary>
    public class StringNullOrEmptyBoolConverter : IValueConverter
    {
        /// <summary>
        /// The value is read with as string, so a non-string such as a boxed number counts as
        /// empty. For example, 5 gives false, "5" gives true, and null or "" give false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrEmpty(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    /// <summary>True when the string is empty (shows a fallback when a text is missing)</summary>
    public class StringNotNullOrEmptyBoolConverter : IValueConverter
    {
        /// <summary>
        /// This is the exact inverse of the converter above: null, "" and any non-string give true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => string.IsNullOrEmpty(value as string);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    public class NegateBoolConverter : IValueConverter
    {
        /// <summary>
        /// Anything that is not a boxed true, including null, converts to true; only true gives
        /// false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    /// <summary>Visible when the value is set</summary>
    public class NullToVisibleConverter : IValueConverter
    {
        /// <summary>
        /// Any non-null value, even an empty string or false, gives true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    public class ObjectToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Same test as NullToVisibleConverter.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    /// <summary>Amount with two decimals</summary>
    public class PriceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null gives empty text. Other values go through Convert.ToDecimal, so numbers and
            // numeric strings work and anything else throws. N2 groups thousands and rounds to two
            // places in the binding's culture: 1234.5 becomes "1,234.50" in en-US and "1.234,50"
            // in de-DE.
            return value == null ? string.Empty : System.Convert.ToDecimal(value).ToString("N2", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}

namespace GallaVel.Converters
{
    /// <summary>Local date of a (UTC) time stamp</summary>
    public class DateTimeToLocalDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ToLocalTime treats Utc and Unspecified values as UTC and leaves Local values
            // unchanged. Because "d" is the culture's short date pattern, a time stamp near
            // midnight UTC can show a different day than its UTC date. Null, DateTimeOffset and
            // other types give empty text.
            return value is DateTime dateTime ? dateTime.ToLocalTime().ToString("d", culture) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
