/*
 * Rewrites a bound file name for the sydavik product channel by inserting "_sydavik" before its
 * last dot, and passes every other value through unchanged. It only converts in one direction.
 */
using System;
using System.Windows.Data;

namespace PetDesktopApp.Converters.AccordChannelSource
{
    public class FileAccordChannelConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string FileSourcePre = "";
            // Any other product leaves FileSourcePre empty, which skips the rewrite.
            if (PetDesktopApp.Helper.Config.ProductType == Helper.Config.ProductChannel.sydavik)
            {
                FileSourcePre = "_sydavik";
            }
            if (value is string && !string.IsNullOrEmpty(FileSourcePre))
            {
                string s = value as string;
                int pos = -1;
                if (!string.IsNullOrEmpty(s))
                {
                    // LastIndexOf picks the extension dot: "img/icon.png" becomes
                    // "img/icon_sydavik.png" and "a.b.png" becomes "a.b_sydavik.png". A name with
                    // no dot is returned as it is.
                    pos = s.LastIndexOf('.');
                }
                if (pos != -1)
                {
                    return s.Insert(pos, FileSourcePre);
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
