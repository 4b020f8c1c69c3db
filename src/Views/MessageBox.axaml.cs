/*
 * Builds a modal message box from XAML, fills its title and text blocks, adds one button per
 * choice in the requested set, and hands back the chosen result through a task completed when the
 * window closes. Each button click records its choice and closes the window, and the Closed
 * handler then publishes whatever choice is recorded.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.Media.Imaging;
using System.Threading.Tasks;


namespace ZoomOSCSidecar.Views
{
	internal class MessageBox : Window
	{


		public MessageBox()
        {
			InitializeComponent();
        }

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

		/// <summary>
		/// Shows the box as a dialog over the main window and returns the button pressed; closing
		/// it otherwise gives the last choice (No, Cancel or Ok).
		/// </summary>
		public static Task<MessageBoxResult> Show(string title, string text, MessageBoxButtons buttons)
		{
			var msgbox = new MessageBox();
			msgbox.FindControl<TextBlock>("Title").Text = title;
			msgbox.FindControl<TextBlock>("Text").Text = text;
			var buttonPanel = msgbox.FindControl<StackPanel>("Buttons");
			var result = MessageBoxResult.Ok;

			void AddButton(string caption, MessageBoxResult choice)
			{
				var button = new Button { Content = caption };
				button.Click += (_, _) =>
				{
					result = choice;
					msgbox.Close();
				};
				buttonPanel.Children.Add(button);
				// Each added button overwrites the default, so the last one added wins:
				// YesNoCancel adds Yes, No and Cancel and leaves Cancel.
				result = choice;
			}

			if (buttons == MessageBoxButtons.Ok || buttons == MessageBoxButtons.OkCancel)
				AddButton("Ok", MessageBoxResult.Ok);
			if (buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel)
			{
				AddButton("Yes", MessageBoxResult.Yes);
				AddButton("No", MessageBoxResult.No);
			}
			if (buttons == MessageBoxButtons.OkCancel || buttons == MessageBoxButtons.YesNoCancel)
				AddButton("Cancel", MessageBoxResult.Cancel);

			var closed = new TaskCompletionSource<MessageBoxResult>();
			// The result is read at close time, so a click that set it before calling Close is
			// what the task returns.
			msgbox.Closed += (_, _) => closed.TrySetResult(result);
			msgbox.ShowDialog(Program.GetMainWindow());
			return closed.Task;
		}
	}
}
