/*
 * Backs the screen shown when a session ends. It exposes a contact mail address and a web page,
 * opens either through the operating system shell, and offers an exit that asks for confirmation
 * first. Its status text starts as the trial-expiry message and is replaced from outside, for
 * example after license deactivation.
 */
using System.Reactive;
using ReactiveUI;

namespace ZoomOSCSidecar.ViewModels
{
	public class EndViewModel : ViewModelBase
	{
		public EndViewModel()
		{
			MailQuavevoCommand = ReactiveCommand.Create(MailQuavevoFunction);
			VisitQuavevoCommand = ReactiveCommand.Create(VisitQuavevoFunction);
			ExitCommand = ReactiveCommand.Create(ExitFunction);
		}

		public string Mail => "info@vendor.example";
		public string Quavevo => "https://www.vendor.example/streamweaver-lite";

		private string statusText = "This trial session has expired";
		public string StatusText
		{
			get => statusText;
			set => this.RaiseAndSetIfChanged(ref statusText, value);
		}

		public ReactiveCommand<Unit, Unit> MailQuavevoCommand { get; }
		private void MailQuavevoFunction()
		{
			// UseShellExecute lets the shell pick the handler for the mailto: URI; without it
			// Process.Start would try to run the string as an executable.
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mailto:" + Mail) { UseShellExecute = true, Verb = "open" });
		}


		public ReactiveCommand<Unit, Unit> VisitQuavevoCommand { get; }
		private void VisitQuavevoFunction()
		{
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Quavevo) { UseShellExecute = true, Verb = "open" });
		}

		public ReactiveCommand<Unit, Unit> ExitCommand { get; }
		private void ExitFunction()
		{
			MainWindowViewModel.MainExit();
		}
	}
}
