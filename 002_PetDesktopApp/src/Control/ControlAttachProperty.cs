/*
 * Supplies two attached properties for any element: a Watermark string, empty by default, for
 * templates to read, and an IsFocused flag that moves keyboard focus to the element when it
 * becomes true.
 */
using System.Windows;
using System.Windows.Controls;

namespace PetDesktopApp.Control
{
    public static class ControlAttachProperty
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.RegisterAttached(
            "Watermark", typeof(string), typeof(ControlAttachProperty), new FrameworkPropertyMetadata(""));

        public static string GetWatermark(DependencyObject d) => (string)d.GetValue(WatermarkProperty);

        public static void SetWatermark(DependencyObject obj, string value)
        {
            obj.SetValue(WatermarkProperty, value);
        }


        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(ControlAttachProperty), new PropertyMetadata(false, OnIsFocusedPropertyChanged));

        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
            // Focusing here as well as in the change callback means a call with true refocuses
            // even when the value is already true, when no change notification fires.
            if (obj is UIElement uie && value) uie.Focus();
        }

        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Bindings and styles set the value without calling the setter, so this callback does
            // the focusing for them. Setting false never removes focus, and the value is not reset
            // when focus leaves.
            if (d is UIElement uie && (bool)e.NewValue)
            {
                uie.Focus();
            }
        }
    }
}
