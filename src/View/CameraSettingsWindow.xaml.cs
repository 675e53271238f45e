/*
 * Camera settings window that binds to its own new view model and starts the VideoCam preview once
 * it has loaded.
 */
using TELVAREN.BravaFen.Runner.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TELVAREN.BravaFen.Runner.View
{
    /// <summary>
    /// Interaction logic for CameraSettingsWindow.xaml
    /// </summary>
    public partial class CameraSettingsWindow : Window
    {
        CameraSettingsViewModel camSettingsViewModel { get; set; }
        public CameraSettingsWindow()
        {
            InitializeComponent();
            camSettingsViewModel = new CameraSettingsViewModel();
            DataContext = camSettingsViewModel;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Window Loaded, play video cam");
            // Play is skipped while the video is already playing, so a repeated Loaded event does
            // not restart it.
            if (!VideoCam.IsPlaying)
                VideoCam.Play();
        }
    }
}
