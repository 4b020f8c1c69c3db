/*
 * Root view model. It resolves an asset folder and a user-data folder, fetches the public IPv4
 * address and version text over HTTP, builds every child view model into static properties that
 * the others read, and swaps the displayed Content between them. A repeating half-hour timer moves
 * Content to the end screen for unauthenticated or trial sessions. Static helpers give logging
 * into status text (Shout) and a confirmed application exit (MainExit), both used by the child
 * view models.
 */
using ReactiveUI;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reactive;
using System.Runtime.InteropServices;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

using LicenseSpring;
using ZoomOSCSidecar.Views;
using ZoomOSCSidecar.Models;
using System.Timers;

namespace ZoomOSCSidecar.ViewModels
{
    class MainWindowViewModel : ViewModelBase
    {
        private ViewModelBase content;

        private readonly string ipv4;
        private readonly string update;
        private readonly string message;
        private readonly Timer trialTimer;

        public MainWindowViewModel()
        {
            CwdAssets = Path.Combine(Environment.CurrentDirectory, "sw") + Path.DirectorySeparatorChar;
            // The user folder under roaming application data is created on first run so later
            // writes into UserPath find it.
            UserPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZoomOSCSidecar") + Path.DirectorySeparatorChar;
            if (!Directory.Exists(UserPath))
            {
                Directory.CreateDirectory(UserPath);
            }
            try
            {
                // Network failures do not stop startup: each download falls back to a fixed text
                // and the error is logged through Shout.
                ipv4 = new System.Net.WebClient().DownloadString("https://api.ipify.org").TrimEnd('\n');
            }
            catch (System.Exception e)
            {
                ipv4 = "0.0.0.0";
                Shout(e.Message);
            }
            try
            {
                update = new System.Net.WebClient().DownloadString("https://www.vendor.example/_functions-dev/latestZoomOSCVersion").TrimEnd('\n');
            }
            catch (System.Exception e)
            {
                update = "Quavevo Host down";
                Shout(e.Message);
            }
            try
            {
                message = new System.Net.WebClient().DownloadString("https://www.vendor.example/_functions-dev/latestZoomOSCVersion").TrimEnd('\n');
            }
            catch (System.Exception e)
            {
                message = "Quavevo Host down";
                Shout(e.Message);
            }

            // Order matters: ReceiveViewModel's constructor starts the pipe listener, whose
            // handlers reach SVM, UVM and LVM through these statics, so those are assigned first.
            // Because the statics are set per instance, constructing another MainWindowViewModel
            // replaces them.
            SVM = new SettingsViewModel(ipv4, update, message);
            UVM = new UpgradeViewModel(update);
            EVM = new EndViewModel();
            LVM = new LicenseViewModel();

            DebugInit = ReactiveCommand.Create(DebugInitFunction);
            DebugCommand = ReactiveCommand.Create(DebugFunction);
            RVM = new ReceiveViewModel();

            Content = RVM;

            // 30 * 60 * 1000 = 1,800,000 ms, so the check runs every thirty minutes;
            // System.Timers.Timer repeats by default and raises Elapsed on a thread-pool thread.
            trialTimer = new Timer(30 * 60 * 1000);
            trialTimer.Elapsed += Timer_Elapsed;
            trialTimer.Start();
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // True whenever Authenticated is false, whatever FreeTrialMode holds; an authenticated
            // session with FreeTrialMode still true also ends.
            if(LVM.FreeTrialMode == true || LVM.Authenticated == false)
            {
                Content = EVM;
            }
        }

        public static string srt = "srt-ext";
        public static string OS { get; private set; }
        public static string CwdAssets { get; private set; }
        public static string UserPath { get; private set; }

        public static ReceiveViewModel RVM { get; private set; }
        public static SettingsViewModel SVM { get; private set; }
        public static UpgradeViewModel UVM { get; private set; }
        public static LicenseViewModel LVM { get; private set; }
        public static EndViewModel EVM { get; private set; }

        public ViewModelBase Content
        {
            get => content;
            private set => this.RaiseAndSetIfChanged(ref content, value);
        }

        private string mHeight = "500";
        public string MHeight
        {
            get => mHeight;
            set => this.RaiseAndSetIfChanged(ref mHeight, value);
        }

        private string mWidth = "1000";
        public string MWidth
        {
            get => mWidth;
            set => this.RaiseAndSetIfChanged(ref mWidth, value);
        }

        private bool debugInitBool;
        public bool DebugInitBool
        {
            get => debugInitBool;
            set => this.RaiseAndSetIfChanged(ref debugInitBool, value);
        }

        private bool debuggingView;
        public bool DebuggingView
        {
            get => debuggingView;
            set => this.RaiseAndSetIfChanged(ref debuggingView, value);
        }
        public ReactiveCommand<Unit, Unit> DebugInit { get; }

        private void DebugInitFunction()
        {
            DebugInitBool = true;
        }

        public ReactiveCommand<Unit, Unit> DebugCommand { get; }
        private void DebugFunction()
        {
            // Toggling works only after DebugInit has run once; until then the command does
            // nothing.
            if (!DebugInitBool)
                return;

            // Alternates the height: "500" becomes "700" with the debug view shown, and "700" goes
            // back to "500"; any other value is treated like "500".
            if(MHeight == "700")
            {
                MHeight = "500";
                DebuggingView = false;
            }
            else
            {
                MHeight = "700";
                DebuggingView = true;
            }
        }

        public void Receive()
        {
            Content = RVM;
        }

        public void Settings()
        {
            Content = SVM;
        }

        public void Upgrade()
        {
            Content = UVM;
        }

        public void Deactivate()
        {
            try
            {
                // Deactivation goes through the same license manager singleton that
                // LicenseViewModel initialized.
                ILicense license = LicenseManager.GetInstance().CurrentLicense();
                license.Deactivate(false);
                EVM.StatusText = "License deactivated. Please restart the application.";
                Content = EVM;
            }
            catch (Exception e)
            {
                // Each Shout call puts its text on top of the settings status, so the HResult ends
                // up first and the message last.
                SVM.StatusValue = Shout(e.Message, SVM.StatusValue);
                SVM.StatusValue = Shout(e.Source, SVM.StatusValue);
                SVM.StatusValue = Shout(e.StackTrace, SVM.StatusValue);
                SVM.StatusValue = Shout(e.TargetSite.Name, SVM.StatusValue);
                SVM.StatusValue = Shout(e.HResult.ToString(), SVM.StatusValue);
            }
        }
        /// <summary>
        /// Writes the statement to the console and returns "HH:mm:ss: statement" followed by the
        /// previous status on the next line, cut to 40 lines. Example: a 40-line status plus a new
        /// entry gives 41 lines, and the oldest, bottom line is dropped.
        /// </summary>
        public static string Shout(string statement, string status = "")
        {
            Console.WriteLine(statement);
            return (String.Format("{0:HH:mm:ss}: {1}\n{2}", DateTime.Now, statement, status)).LimitLines();
        }

        public void Minimize()
        {
            Program.GetMainWindow().WindowState = WindowState.Minimized;
        }

        public static async void MainExit()
        {
            // Awaits the user's answer before doing anything; No leaves the application running.
            var result = await MessageBox.Show("Exit", "Are you sure you want to exit? \n (This will close the ZoomOSC Meeting)", MessageBox.MessageBoxButtons.YesNo);
            if(result == MessageBox.MessageBoxResult.No)
            {
                return;
            }
            Shout("Exitting MWVM");
            // On Windows and Linux the desktop lifetime is shut down; on macOS the process is also
            // ended with exit code -1; on any other platform nothing further happens.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) || RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                (Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).Shutdown();
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                (Avalonia.Application.Current.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime).Shutdown();
                Environment.Exit(-1);
            }
        }
    }
}
