/*
 * Avalonia user control whose content is built by loading its matching XAML markup when
 * constructed.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace ZoomOSCSidecar.Views
{
    public class EndView : UserControl
    {
        public EndView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
    }
}
