/*
 * User control for device registration, with no logic of its own beyond loading its XAML.
 */
using TELVAREN.BravaFen.Runner.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.BravaFen.Runner.View
{
    /// <summary>
    /// Interaction logic for DeviceRegisterControl.xaml
    /// </summary>
    public partial class DeviceRegisterControl : UserControl
    {
        public DeviceRegisterControl()
        {
            InitializeComponent();
        }
    }
}
