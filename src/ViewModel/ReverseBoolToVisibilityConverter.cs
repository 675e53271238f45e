using System;
using System.Windows;
using System.Windows.Data;

namespace TELVAREN.BravaFen.Runner.ViewModel
{
    public class ReverseBoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            bool param = (bool)value;
            // True gives Hidden and false gives Visible, so a hidden element still takes up layout
            // space.
            return param == true ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, System.Type targetType,
                      object parameter, System.Globalization.CultureInfo culture)
        {
            return true;
        }
    }
}
