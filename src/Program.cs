/*
 * Starts the app with platform detection, trace logging and ReactiveUI under the classic desktop
 * lifetime. The tests reuse BuildAvaloniaApp, and GetMainWindow gives null when there is no
 * desktop lifetime or no window.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.ReactiveUI;

namespace ZoomOSCSidecar
{
    class Program
    {
        [STAThread]
        public static void Main(string[] args) => BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

        public static AppBuilder BuildAvaloniaApp()
            => AppBuilder.Configure<App>()
                .UsePlatformDetect()
                .LogToTrace()
                .UseReactiveUI();

        /// <summary>
        /// The main window of the desktop lifetime, owner of the dialogs.
        /// </summary>
        public static Window GetMainWindow()
            => (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
    }
}
