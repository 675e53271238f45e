/*
 * Answers whether the bound value is an empty string. Null and any value that is not a string give
 * false, and converting back throws.
 */
using System;

namespace TELVAREN.BravaFen.Runner.ViewModel
{
    public class KLengthConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
                return (value as string).Length == 0;
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
