/*
 * Loads this settings control's XAML layout and sends text edits to a shared static view model.
 * When a text box's focus changes, its name and text are passed on to update that field.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

namespace ZoomOSCSidecar.Views
{
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            this.InitializeComponent();
        }
        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }
        public void SettingsGridDown(object sender, PointerPressedEventArgs e)
        {
            // Focusing the grid pulls focus away from any text box being edited.
            this.Get<Grid>("SettingsGrid").Focus();
        }

        public void ElementFocusChanged(object sender, RoutedEventArgs e)
        {
            // The sender must be a TextBox, and its Name decides which field gets updated.
            string name = (sender as TextBox).Name;
            string text = (sender as TextBox).Text;
            ZoomOSCSidecar.ViewModels.MainWindowViewModel.SVM.updateCompleteField(name, text);
        }
    }
}
