using System.Windows.Controls;

namespace TELVAREN.BravaFen.Runner.Cyviren.View
{
    /// <summary>
    /// Interaction logic for DeviceMailRedirect.xaml
    /// </summary>
    public partial class DeviceMailRedirect : UserControl
    {
        /// <summary>
        /// Static view with no logic of its own.
        /// </summary>
        public DeviceMailRedirect()
        {
            InitializeComponent();
        }
    }
}
