/*
 * Avalonia user control whose visual content comes entirely from its paired XAML markup, loaded
 * during construction.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace ZoomOSCSidecar.Views
{
    public class LicenseView : UserControl
    {
        public LicenseView()
        {
            // Loading here ensures the markup-defined children exist before the control is
            // displayed.
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
