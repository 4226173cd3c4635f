/*
 * Turns a diameter into the equal-radii Size that an elliptical arc segment needs, for example 80
 * into 40×40.
 */
using System;
using System.Windows.Data;


namespace PetDesktopApp.Converters.CircularProgressBar
{
    public class ArcSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Input that is not a double, or is not positive, yields a default Point (0, 0).
            // ConvertBack leaves the source untouched.
            if (value is double && (double)value > 0)
            {
                var dia = (double)value;
                return new System.Windows.Size(dia / 2, dia / 2);
            }
            return new System.Windows.Point();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.Data.Binding.DoNothing;
        }
    }
}
