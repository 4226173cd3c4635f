/*
 * Maps a bool to Visibility and back: only a true bool gives Visible, and false, null or any
 * non-bool gives Collapsed. Converting back gives true only for Visibility.Visible.
 */
using System;
using System.Windows;

namespace PetDesktopApp.Converters
{
    /// <summary>
    /// 布尔值转换为可见状态
    /// </summary>
    public class BooleanToVisibilityConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool boolValue = false;
            if (value is bool)
            {
                boolValue = (bool)value;
            }

            // Collapsed rather than Hidden, so a false value also frees the element's layout
            // space.
            return boolValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Visibility)
            {
                return (Visibility)value == Visibility.Visible;
            }
            return false;
        }
    }
}
