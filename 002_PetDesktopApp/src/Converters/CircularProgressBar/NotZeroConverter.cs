/*
 * Reports whether a bound value, read as text, is a non-zero number.
 */
using System;
using System.Windows.Data;

namespace PetDesktopApp.Converters.CircularProgressBar
{
    public class NotZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double convertedValue;
            // Parses the ToString() text with TryParse's default current-culture rules, not with
            // the culture argument. Null becomes "", which fails, and any unparsable value yields
            // null rather than a bool.
            return double.TryParse((value ?? "").ToString(), out convertedValue)
                ? Math.Abs(convertedValue) > 0
                : (object)null;
        }
    
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.Data.Binding.DoNothing;
        }
    }
}
