/*
 * Backs the license and upgrade screen. It holds the license text the user types, records it as
 * the active key on upgrade, and clears licensing state on deactivate. The constructor creates the
 * commands the view binds to; four of them open web pages in the default browser and one exits the
 * app. Deactivation also writes to the shared static view models on MainWindowViewModel, so it
 * changes authentication and preference state outside this object.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Reactive.Linq;
using ReactiveUI;
using System.Reactive;

namespace ZoomOSCSidecar.ViewModels
{
    class UpgradeViewModel : ViewModelBase
    {
        /// <summary>
        /// Set to true only by DeactivateFunction and to false only in the constructor. As a public
        /// field, it raises no change notification.
        /// </summary>
        public bool HasBeenDeactivated;

        public UpgradeViewModel(string _update)
        {
            UpgradeCommand = ReactiveCommand.Create(UpgradeFunction);
            UpdateCommand = ReactiveCommand.Create(UpdateFunction);
            MessageCommand = ReactiveCommand.Create(MessageFunction);
            LiminalCommand = ReactiveCommand.Create(LiminalFunction);
            ExitCommand = ReactiveCommand.Create(ExitFunction);
            ZoomOSCCommand = ReactiveCommand.Create(ZoomOSCFunction);
            DeactivateCommand = ReactiveCommand.Create(DeactivateFunction);

            // Read once at construction from the file version resource of the running assembly; it
            // is not refreshed later.
            ZoomOSCVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
            Update = _update;
            HasBeenDeactivated = false;
        }

        public string NoAuthWaterMark => "ZoomOSC License";
        public string UpgradeButton => "Upgrade to Pro";

        /// <summary>
        /// Returns the key stored by UpgradeFunction. It stays null until an upgrade is run and
        /// becomes null again after deactivation.
        /// </summary>
        public string getLicenseKey()
        {
            return licenseKey;
        }

        private string licenseKey;

        private string zoomOSCVersion;
        public string ZoomOSCVersion
        {
            get => zoomOSCVersion;
            set => this.RaiseAndSetIfChanged(ref zoomOSCVersion, value);
        }

        private string licenseInput;
        public string LicenseInput
        {
            get => licenseInput;
            set => this.RaiseAndSetIfChanged(ref licenseInput, value);
        }

        private string update;
        public string Update
        {
            get => update;
            set => this.RaiseAndSetIfChanged(ref update, value);
        }

        private string message;
        public string Message
        {
            get => message;
            set => this.RaiseAndSetIfChanged(ref message, value);
        }

        private bool listener;
        public bool Listener
        {
            get => listener;
            set => this.RaiseAndSetIfChanged(ref listener, value);
        }

        private string configWaterMark;
        public string ConfigWaterMark
        {
            get => configWaterMark;
            set => this.RaiseAndSetIfChanged(ref configWaterMark, value);
        }

        /// <summary>
        /// Held as a string, so views bind against the text "false" rather than a bool.
        /// </summary>
        private string debuggingView="false";

        public string DebuggingView
        {
            get => debuggingView;
            set => this.RaiseAndSetIfChanged(ref debuggingView, value);
        }

        /// <summary>
        /// Stamped once when the view model is created with 24-hour local time, for example
        /// "14:05:09: Idle...".
        /// </summary>
        private string statusValue = DateTime.Now.ToString("HH:mm:ss") + ": Idle...";
        public string StatusValue
        {
            get => statusValue;
            set => this.RaiseAndSetIfChanged(ref statusValue, value);
        }

        public ReactiveCommand<Unit, Unit> DeactivateCommand { get; }
        /// <summary>
        /// Turns licensing off in the shared login view model by marking it unauthenticated and in
        /// free-trial mode. It then flags this instance as deactivated and resets pro preferences.
        /// Finally it clears the license input on the shared UVM and the key held here.
        /// </summary>
        void DeactivateFunction()
        {
            MainWindowViewModel.LVM.Authenticated = false;
            MainWindowViewModel.LVM.FreeTrialMode = true;
            HasBeenDeactivated = true;
            MainWindowViewModel.SVM.ResetProPrefs();
            MainWindowViewModel.UVM.LicenseInput = null;
            licenseKey = null;
        }

        public ReactiveCommand<Unit, Unit> UpgradeCommand { get; }
        /// <summary>
        /// Copies whatever was typed, including null or empty text, into the stored key without any
        /// check.
        /// </summary>
        void UpgradeFunction()
        {
            licenseKey = LicenseInput;
        }

        public ReactiveCommand<Unit, Unit> UpdateCommand { get; }
        /// <summary>
        /// UseShellExecute is needed for a URL. Without it, .NET Core tries to run the address as
        /// an executable instead of opening the default browser.
        /// </summary>
        void UpdateFunction()
        {
            Process.Start(new ProcessStartInfo("https://www.vendor.example/zoomosc-downloads") { UseShellExecute = true, Verb = "open" });
        }

        public ReactiveCommand<Unit, Unit> MessageCommand { get; }
        void MessageFunction()
        {
            Process.Start(new ProcessStartInfo("https://www.vendor.example/streamweaver-lite") { UseShellExecute = true, Verb = "open" });
        }

        public ReactiveCommand<Unit, Unit> LiminalCommand { get; }
        void LiminalFunction()
        {
            Process.Start(new ProcessStartInfo("https://www.vendor.example") { UseShellExecute = true, Verb = "open"  });
        }

        public ReactiveCommand<Unit, Unit> ZoomOSCCommand { get; }
        void ZoomOSCFunction()
        {
            Process.Start(new ProcessStartInfo("https://www.vendor.example/zoomosc-pricing") { UseShellExecute = true, Verb = "open" });
        }

        public ReactiveCommand<Unit, Unit> ApplyMode { get; }
        void ApplyModeFunction()
        {
        }

        public ReactiveCommand<Unit, Unit> ExitCommand { get; }
        /// <summary>
        /// Exiting is delegated to the static MainWindowViewModel.MainExit.
        /// </summary>
        void ExitFunction()
        {
            MainWindowViewModel.MainExit();
        }

    }
}
