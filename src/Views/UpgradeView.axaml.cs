using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Input;
using ReactiveUI;

/* 
 * This is the view for all UI situations what the AVALONIA upgrade screen appears
 */
namespace ZoomOSCSidecar.Views
{
    public class UpgradeView : UserControl
    {
        public UpgradeView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Focusing the root grid on any press pulls focus out of the licence text box, so a click
        /// on empty space ends editing.
        /// </summary>
        public void UpgradeGridDown(object sender, PointerPressedEventArgs e)
        {
            this.Get<Grid>("UpgradeGrid").Focus();
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
