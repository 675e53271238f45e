/*
 * WPF code-behind whose constructor does nothing except load the control's XAML markup.
 */
using TELVAREN.BravaFen.Runner;
using System.Windows.Controls;

namespace TELVAREN.BravaFen.Runner.Cyviren.View
{
    /// <summary>
    /// VibeDeviceManager user control.
    /// </summary>
    public partial class VibeDeviceManager : UserControl
    {
        public VibeDeviceManager()
        {
            // Without this call the control stays empty and its named XAML elements stay unset.
            InitializeComponent();
        }
    }
}
