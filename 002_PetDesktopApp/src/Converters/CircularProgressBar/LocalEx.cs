/*
 * Helpers that let the arc converters treat unusable binding inputs uniformly as NaN.
 */
namespace PetDesktopApp.Converters.CircularProgressBar
{
    using System.Collections.Generic;
    using System.Linq;

    internal static class LocalEx
    {
        public static double ExtractDouble(this object value)
        {
            // Only a boxed double passes. A boxed int, a string or null gives NaN, and infinities
            // also become NaN, so AnyNan rejects them.
            var val = (value as double?) ?? double.NaN;

            return double.IsInfinity(val) ? double.NaN : val;
        }

        public static bool AnyNan(this IEnumerable<double> values)
        {
            return values.Any(double.IsNaN);
        }
    }
}
