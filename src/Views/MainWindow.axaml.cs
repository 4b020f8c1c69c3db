/*
 * Loads the window's XAML layout and, when the window starts closing, kills every running process
 * named srt-ext or srt-live-transmit.
 */
using System.Diagnostics;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace ZoomOSCSidecar.Views
{
    public class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            this.Closing += (s, e) =>
            {
                var abandonList = new[]
                {
                    "srt-ext",
                    "srt-live-transmit"
                };

                foreach (var aproc in abandonList)
                {
                    // Every matching instance of each name is killed, not only the first one
                    // found.
                    foreach (var proc in Process.GetProcessesByName(aproc))
                    {
                        proc.Kill();
                    }
                }
            };
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
