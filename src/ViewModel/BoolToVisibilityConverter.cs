/*
 * Maps a bound bool to a WPF Visibility: true gives Collapsed and false gives Visible, so the
 * bound element shows only while the value is false.
 */
using System.Windows;
using System.Windows.Data;

namespace TELVAREN.BravaFen.Runner.ViewModel
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws InvalidCastException if the bound value is not a bool, and
            // a null value throws as well.
            return ((bool)value) ? Visibility.Collapsed : Visibility.Visible;

        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // not going to use, so, no need to implement this method.
            return false;
        }
    }
}
