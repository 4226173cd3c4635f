/*
 * Halves a double, giving the centre coordinate of a square of that side for a rotation; for
 * example, 120 gives 60.
 */
using System;
using System.Windows.Data;

namespace PetDesktopApp.Converters.CircularProgressBar
{
    public class RotateTransformCentreConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs a boxed double; null or another numeric type throws.
            return (double)value/2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.Data.Binding.DoNothing;
        }
    }
}
