using System.Windows.Controls;

namespace TELVAREN.BravaFen.Runner.Cyviren.View
{
    /// <summary>
    /// Interaction logic for AudioView.xaml
    /// </summary>
    public partial class AudioView : UserControl
    {
        public AudioView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dims every bar, then highlights one; val must be in the range 0 to 14 for the fifteen
        /// levels, or the indexer throws.
        /// </summary>
        public void UpdateInputLevel(int val)
        {
            foreach (ContentControl item in this.AudioLevelStack.Children)
            {
                item.Opacity = 0.5;
            }

            this.AudioLevelStack.Children[val].Opacity = 1;
        }
    }
}
