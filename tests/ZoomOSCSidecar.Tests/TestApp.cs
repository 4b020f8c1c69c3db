using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Platform;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Xunit;
using ZoomOSCSidecar.ViewModels;
using ZoomOSCSidecar.Views;

[assembly: AvaloniaTestApplication(typeof(ZoomOSCSidecar.Tests.TestApp))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerAssembly)]

namespace ZoomOSCSidecar.Tests
{
    /// <summary>
    /// Starts the app once for all tests, as Program and App join it, on Avalonia's headless
    /// platform, with the user's folder in a new temporary folder and stubs/ first on PATH.
    /// </summary>
    public static class TestApp
    {
        public static readonly string ConfigHome = Directory.CreateTempSubdirectory("app-tests-").FullName;
        public static readonly string LinkLog = Path.Combine(ConfigHome, "xdg-open.log");
        public static ClassicDesktopStyleApplicationLifetime Lifetime { get; private set; }

        public static AppBuilder BuildAvaloniaApp()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            Environment.SetEnvironmentVariable("XDG_OPEN_LOG", LinkLog);
            var stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs"));
            Environment.SetEnvironmentVariable("PATH", stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
            // Program's builder, with the desktop lifetime that its start would give the app.
            var builder = Program.BuildAvaloniaApp().UseHeadless(new AvaloniaHeadlessPlatformOptions());
            Lifetime = new ClassicDesktopStyleApplicationLifetime { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            typeof(AppBuilder).GetField("_lifetime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(builder, Lifetime);
            return builder.With<IStorageProviderFactory>(Dialogs.Picker);
        }

        /// <summary>The screen that the main window showed when it opened.</summary>
        public static UserControl StartScreen { get; private set; }
        public static object StartScreenModel { get; private set; }

        public static MainWindow Window
        {
            get
            {
                if (!Lifetime.MainWindow.IsVisible)
                {
                    // After a test has ended the app, its window opens again on the same models.
                    if (StartScreen != null)
                        Lifetime.MainWindow = new MainWindow { DataContext = Lifetime.MainWindow.DataContext };
                    Lifetime.MainWindow.Show();
                    Dispatcher.UIThread.RunJobs();
                    if (StartScreen == null)
                    {
                        StartScreen = Lifetime.MainWindow.GetVisualDescendants().OfType<UserControl>().FirstOrDefault();
                        StartScreenModel = StartScreen?.DataContext;
                    }
                }
                return (MainWindow)Lifetime.MainWindow;
            }
        }

        internal static MainWindowViewModel Model => (MainWindowViewModel)Window.DataContext;

        public static string AutoSaveFile => Path.Combine(ConfigHome, "ZoomOSCSidecar", "ZoomOSCPreferences.zosc");

        /// <summary>The auto-save file's text, or "" while there is none or it is being written.</summary>
        public static string AutoSaved()
        {
            try
            {
                using var file = new FileStream(AutoSaveFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                return new StreamReader(file).ReadToEnd();
            }
            catch (IOException)
            {
                return "";
            }
        }

        /// <summary>Runs the UI thread's jobs until the condition holds, for five seconds at most.</summary>
        public static bool Until(Func<bool> condition, int milliseconds = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Dispatcher.UIThread.RunJobs();
                Thread.Sleep(20);
            }
            return true;
        }

        public static T Find<T>(Func<T, bool> match) where T : Visual
        {
            Dispatcher.UIThread.RunJobs();
            Window.UpdateLayout();
            return Window.GetVisualDescendants().OfType<T>().FirstOrDefault(match);
        }

        /// <summary>The message box that the app shows over the main window, once it is open.</summary>
        internal static MessageBox OpenBox()
        {
            MessageBox box = null;
            Until(() => (box = Window.OwnedWindows.OfType<MessageBox>().FirstOrDefault()) != null);
            return box;
        }

        public static void Run(ICommand command) => command.Execute(null);

        public static void Press(Window window, string caption)
        {
            var button = window.GetVisualDescendants().OfType<Button>().First(b => (b.Content as string) == caption && b.IsEffectivelyVisible);
            if (button.Command != null)
                button.Command.Execute(button.CommandParameter);
            else
                button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Dispatcher.UIThread.RunJobs();
        }
    }

    /// <summary>
    /// The host program's side of the pipe: one connection for all tests, as the app takes one.
    /// </summary>
    public class Host
    {
        private static Host main;
        private readonly NamedPipeClientStream pipe = new NamedPipeClientStream(".", "psexecsvc", PipeDirection.InOut);
        private readonly StreamReader reader;

        public Host()
        {
            pipe.Connect(5000);
            reader = new StreamReader(pipe, Encoding.Unicode);
        }

        public static Host Main
        {
            get
            {
                _ = TestApp.Window;
                return main ??= new Host();
            }
        }

        public void Send(string message)
        {
            var bytes = Encoding.Unicode.GetBytes(message + '\0');
            pipe.Write(bytes, 0, bytes.Length);
            pipe.Flush();
            // The pipe is a byte stream here: the pause keeps each message a read of its own.
            Thread.Sleep(150);
        }

        public string Receive()
        {
            var read = Task.Run(() =>
            {
                var message = new StringBuilder();
                int c;
                while ((c = reader.Read()) > 0)
                    message.Append((char)c);
                return message.ToString();
            });
            Assert.True(TestApp.Until(() => read.IsCompleted), "no answer from the app");
            return read.Result;
        }

        public void Close() => pipe.Dispose();

        public string Ask(string message)
        {
            Send(message);
            return Receive();
        }
    }
}
