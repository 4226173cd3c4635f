/*
 * Gives the top-centre point of a square of the given width, which is where ArcEndPointConverter
 * places angle 0.
 */
using System;
using System.Windows.Data;

namespace PetDesktopApp.Converters.CircularProgressBar
{
    public class StartPointConverter : IValueConverter
    {
        [Obsolete]
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Width 100 gives (50, 0). Input that is not a double, or is not positive, gives (0,
            // 0).
            if (value is double && (double)value > 0)
            {
                var width = (double) value;
                return new System.Windows.Point(width/2, 0);
            }
            return new System.Windows.Point();
        }

        [Obsolete]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.Data.Binding.DoNothing;
        }
    }
}
