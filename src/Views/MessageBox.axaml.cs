using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.Media.Imaging;


namespace ZoomOSCSidecar.Views
{
	internal class MessageBox : Window
	{


		public MessageBox()
        {
			InitializeComponent();
        }

		/// <summary>
		/// Only the enums are declared here; title, text and buttons come from the named controls
		/// in the markup.
		/// </summary>
		public enum MessageBoxResult
        {
			Ok,
			Cancel,
			Yes,
			No
        }

		public enum MessageBoxButtons
        {
			Ok,
			OkCancel,
			YesNo,
			YesNoCancel
        }

		private void InitializeComponent()
		{
			AvaloniaXamlLoader.Load(this);
		}
	}
}
