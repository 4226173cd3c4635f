/*
 * Turns a progress value into the point where a progress arc should end. It takes a multi-binding
 * of diameter, value, minimum, maximum and an optional ratio. The fraction of the range becomes an
 * angle, measured clockwise from the top of the circle inscribed in a square of that diameter. The
 * MidPoint parameter gives the point halfway along the arc instead.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace PetDesktopApp.Converters.CircularProgressBar
{
    public class ArcEndPointConverter : IMultiValueConverter
    {
        public const string ParameterMidPoint = "MidPoint";
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Expects at least four values. Any that is not a boxed double, or is infinite,
            // becomes NaN, and the binding target is then left unchanged.
            var diameter = values[0].ExtractDouble();
            var value = values[1].ExtractDouble();
            var min = values[2].ExtractDouble();
            var max = values[3].ExtractDouble();

            if (new[] { diameter, value, min, max }.AnyNan())
            {
                return Binding.DoNothing;
            }
            if (values.Length == 5)
            {
                // A positive fifth value replaces value with (max - min) * ratio; with min 0, the
                // fraction below equals ratio.
                var ratio = values[4].ExtractDouble();
                if (!double.IsNaN(ratio) && ratio > 0)
                {
                    value = (max - min) * ratio;
                }
            }
            // An empty or inverted range counts as a full circle, angle 1.
            var angle = max <= min ? 1 : (value - min) / (max - min);

            if (Equals(parameter, ParameterMidPoint))
            {
                angle /= 2;
            }
            // Turns the fraction of a turn into degrees, then into radians by multiplying by
            // π/180.
            var radians = 360 * angle * 0.017453292519943295;
            var center = new Point(diameter / 2, diameter / 2);
            var radius = diameter / 2;

            // Cos goes to y and sin to x, so 0 is the top and angles grow clockwise. Example:
            // diameter 100, value 25 in the range 0 to 100 gives 90° and the point (100, 50); a
            // full range returns to (50, 0).
            var endY = Math.Cos(radians) * radius;
            var endX = Math.Sin(radians) * (radius);
            // Return the point that contains the end of the arc
            return new Point(center.X + endX, center.Y - endY);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
