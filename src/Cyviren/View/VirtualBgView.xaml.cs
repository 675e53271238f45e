/*
 * Code-behind for a WPF user control; its constructor only loads the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.BravaFen.Runner.Cyviren.View
{
    /// <summary>
    /// Interaction logic for VirtualBgView.xaml
    /// </summary>
    public partial class VirtualBgView : UserControl
    {
        public VirtualBgView()
        {
            InitializeComponent();
        }
    }
}
