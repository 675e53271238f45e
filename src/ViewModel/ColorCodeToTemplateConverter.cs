/*
 * Picks a DataTemplate from the application's resources for a class icon, keyed by a hex colour
 * code string. The bound value is turned into a lower-case string, so "#94D12F" and "#94d12f" both
 * match the first case, and any code not listed falls back to the ClassIconGreen template.
 */
using System;

namespace TELVAREN.BravaFen.Runner.ViewModel
{
    public class ColorCodeToTemplateConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object template = null;

            // A null value throws here, since ToString is called on it.
            switch (value.ToString().ToLower())
            {
                case "#94d12f":
                    // FindResource throws if the key is absent from the application resources; the
                    // cast yields null if the resource is not a DataTemplate.
                    template = System.Windows.Application.Current.FindResource("ClassIconGreen") as System.Windows.DataTemplate;
                    break;
                case "#f9bd39":
                    template = System.Windows.Application.Current.FindResource("ClassIconOrange") as System.Windows.DataTemplate;
                    break;
                case "#f25a29":
                    template = System.Windows.Application.Current.FindResource("ClassIconMarron") as System.Windows.DataTemplate;
                    break;
                case "#d87905":
                    template = System.Windows.Application.Current.FindResource("ClassIconBeige") as System.Windows.DataTemplate;
                    break;
                case "#2a6def":
                    template = System.Windows.Application.Current.FindResource("ClassIconBlue") as System.Windows.DataTemplate;
                    break;
                case "#a967ff":
                    template = System.Windows.Application.Current.FindResource("ClassIconPurple") as System.Windows.DataTemplate;
                    break;
                default:
                    template = System.Windows.Application.Current.FindResource("ClassIconGreen") as System.Windows.DataTemplate;
                    break;
            }

            return template;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: a binding that writes back through this converter throws.
            throw new NotImplementedException();
        }
    }
}
