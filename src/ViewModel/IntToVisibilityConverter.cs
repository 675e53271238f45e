/*
 * Shows an element when a bound integer is above a threshold. With a parameter the test is value >
 * parameter; without one it is value >= 1. For example, value 3 with parameter "3" gives
 * Collapsed. Both are parsed as Int16 from their string form, so text that is not a number throws
 * FormatException and values outside Int16 throw OverflowException.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace TELVAREN.BravaFen.Runner.ViewModel
{
    public class IntToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter != null)
                return System.Convert.ToInt16(value.ToString()) > System.Convert.ToInt16(parameter.ToString()) ? Visibility.Visible : Visibility.Collapsed;
            else
                return System.Convert.ToInt16(value.ToString()) >= 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
