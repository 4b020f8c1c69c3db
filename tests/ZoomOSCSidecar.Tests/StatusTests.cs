/*
 * Sends host messages over the shared pipe connection and checks how the Status screen and the
 * other view models react. Log lines get a time, a colour and a visibility set by the logging
 * level, while plain output goes to StatusValue. The other messages change licence state, the
 * settings selections, the upgrade screen's status or open an exit box. Send pauses after each
 * write, and Ask waits for the app's answer.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Text.Json;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using Avalonia.Threading;
using Xunit;
using ZoomOSCSidecar.Models;
using ZoomOSCSidecar.ViewModels;
using ZoomOSCSidecar.Views;

namespace ZoomOSCSidecar.Tests
{
    /// <summary>The host program's messages over the pipe, as the Status screen handles them.</summary>
    public class StatusTests
    {
        private static ReceiveViewModel Status => MainWindowViewModel.RVM;

        /// <summary>
        /// Each stored line begins with an hh:mm:ss time, so lines are found by how they end. Last
        /// picks the newest, so a line with the same ending from an earlier test is passed over.
        /// </summary>
        private static StatusLine LastLine(string text) => Status.StatusLines.Last(l => l.Text.EndsWith(text));

        [AvaloniaFact]
        public void LogLines_ShowInTheirColourWithTheirTime_OtherTextGoesToTheDebugPanel()
        {
            TestApp.Model.Receive();
            Status.LoggingLevelSelected = Status.LoggingLevelOptions[2];
            Host.Main.Send("Error: disk full");
            Host.Main.Send("Warning: slow network");
            Host.Main.Send("All: joined");
            Host.Main.Send("just some output");
            // Until waits for both the plain output, which arrives after a newline in StatusValue,
            // and the last log line, because the app reads the pipe apart from the test. Text
            // without a known prefix never becomes a StatusLine.
            Assert.True(TestApp.Until(() => Status.StatusValue.Contains("\njust some output") && Status.StatusLines.Any(l => l.Text.EndsWith("All: joined"))));

            Assert.Equal(Brushes.Red, LastLine("Error: disk full").Color);
            Assert.Equal(Brushes.Yellow, LastLine("Warning: slow network").Color);
            Assert.Equal(Brushes.White, LastLine("All: joined").Color);
            Assert.Matches(@"^\d\d:\d\d:\d\d Error: disk full$", LastLine("Error: disk full").Text);
            Assert.DoesNotContain(Status.StatusLines, l => l.Text.Contains("just some output"));

            // The line must also be rendered: a TextBlock with the same text uses the line's brush
            // as its Foreground.
            var shown = TestApp.Find<TextBlock>(t => t.Text == LastLine("Warning: slow network").Text);
            Assert.NotNull(shown);
            Assert.Equal(Brushes.Yellow, shown.Foreground);
        }

        [AvaloniaFact]
        public void LoggingLevel_ShowsOnlyTheChosenKinds_OfOldAndNewLines()
        {
            TestApp.Model.Receive();
            Status.LoggingLevelSelected = Status.LoggingLevelOptions[2];
            var offTheUIThread = false;
            // Records whether any change to StatusLines was raised off the UI thread. The test
            // requires none, so pipe messages must reach the collection through the dispatcher.
            NotifyCollectionChangedEventHandler changed = (s, e) => offTheUIThread |= !Dispatcher.UIThread.CheckAccess();
            Status.StatusLines.CollectionChanged += changed;
            Host.Main.Send("old output");
            Host.Main.Send("Error: old error");
            Host.Main.Send("Warning: old warning");
            Host.Main.Send("All: old line");
            Assert.True(TestApp.Until(() => Status.StatusLines.Any(l => l.Text.EndsWith("All: old line"))));

            // Changing the level re-evaluates the Visibility of lines already stored. Errors keeps
            // only error lines visible, while plain output stays in StatusValue.
            Status.LoggingLevelSelected = Status.LoggingLevelOptions.First(o => o.VisibilityLevel == "Errors");
            Assert.True(LastLine("Error: old error").Visibility);
            Assert.False(LastLine("Warning: old warning").Visibility);
            Assert.False(LastLine("All: old line").Visibility);
            Assert.Contains("\nold output", Status.StatusValue);
            Assert.DoesNotContain("this function should be ending", Status.StatusValue);
            Host.Main.Send("Warning: new warning");
            Assert.True(TestApp.Until(() => Status.StatusLines.Any(l => l.Text.EndsWith("Warning: new warning"))));
            // A line that arrives after the change gets the current level's Visibility too, and a
            // hidden line has no effectively visible TextBlock.
            Assert.False(LastLine("Warning: new warning").Visibility);
            Assert.Null(TestApp.Find<TextBlock>(t => t.Text == LastLine("Warning: old warning").Text && t.IsEffectivelyVisible));

            Status.LoggingLevelSelected = Status.LoggingLevelOptions.First(o => o.VisibilityLevel == "Errors and Warnings");
            Assert.True(LastLine("Warning: new warning").Visibility);
            Assert.False(LastLine("All: old line").Visibility);
            Assert.NotNull(TestApp.Find<TextBlock>(t => t.Text == "Errors and Warnings"));

            Status.LoggingLevelSelected = Status.LoggingLevelOptions.First(o => o.VisibilityLevel == "All");
            Assert.True(LastLine("All: old line").Visibility);
            Status.StatusLines.CollectionChanged -= changed;
            Assert.False(offTheUIThread);
        }

        [AvaloniaFact]
        public void StructInfo_IsAnsweredWithTheProfile_LicenseNullWhileNoKeyIsEntered()
        {
            // Ask sends the request and reads the reply, a Profile as JSON. When UVM holds no key,
            // License must be the text "null", not an empty field.
            var json = Host.Main.Ask("struct info");

            var profile = JsonSerializer.Deserialize<Profile>(json);
            Assert.Equal(MainWindowViewModel.SVM.CollectCurrentProfile().TransmitPort, profile.TransmitPort);
            Assert.Equal(MainWindowViewModel.UVM.getLicenseKey() ?? "null", profile.License);
        }

        [AvaloniaFact]
        public void Deactivated_AnswersFalse_TrueAfterEssentials_FalseAfterPro()
        {
            // A Pro message turns trial mode off, so deactivated? answers false. An Essentials
            // message turns it back on and copies its key into UVM's LicenseInput.
            Host.Main.Send("ZoomOSC Pro: PRO-KEY");
            Assert.Equal("false", Host.Main.Ask("deactivated?"));
            Assert.False(MainWindowViewModel.LVM.FreeTrialMode);

            Host.Main.Send("ZoomOSC Essentials: TRIAL-KEY");
            Assert.Equal("true", Host.Main.Ask("deactivated?"));
            Assert.True(MainWindowViewModel.LVM.FreeTrialMode);
            Assert.Equal("TRIAL-KEY", MainWindowViewModel.UVM.LicenseInput);
            TestApp.Model.Receive();
            Assert.True(TestApp.Find<TextBlock>(t => t.Text == "Essentials").IsEffectivelyVisible);
        }

        [AvaloniaFact]
        public void KeyRejection_AddsAnErrorToTheUpgradeScreensStatus()
        {
            // The rejection reaches UVM's StatusValue asynchronously, hence Until.
            Host.Main.Send("Key Rejection: BAD-KEY");

            Assert.True(TestApp.Until(() => MainWindowViewModel.UVM.StatusValue.Contains("Error with key BAD-KEY")));
        }

        [AvaloniaFact]
        public void UpdateSubscribeAndGalleryTracking_ChangeTheSelections_AndAutoSave()
        {
            var settings = MainWindowViewModel.SVM;
            TestApp.Model.Settings();
            // Both names are valid options: the app selects them, the Settings combo boxes show
            // the same objects, and the change is auto-saved.
            Host.Main.Send("update subscribe: All");
            Host.Main.Send("update gallery tracking: Zoom ID");
            Assert.True(TestApp.Until(() => settings.GalleryTrackingModeSelected.GalleryTrackingMode == "Zoom ID"));
            Assert.Equal("All", settings.SubscribeOptionSelected.SubscribeOption);
            Assert.NotNull(TestApp.Find<ComboBox>(c => c.SelectedItem == settings.SubscribeOptionSelected));
            Assert.NotNull(TestApp.Find<ComboBox>(c => c.SelectedItem == settings.GalleryTrackingModeSelected));
            Assert.True(TestApp.Until(() => TestApp.AutoSaved().Contains("\"GalleryTracking\":\"Zoom ID\"")));
            Assert.Contains("\"SubscribeTo\":\"All\"", TestApp.AutoSaved());

            // Names outside the option lists must leave both selections unchanged.
            Host.Main.Send("update subscribe: Nobody");
            Host.Main.Send("update gallery tracking: Nowhere");
            Host.Main.Ask("deactivated?"); // answered once the two before it are handled
            Assert.Equal("All", settings.SubscribeOptionSelected.SubscribeOption);
            Assert.Equal("Zoom ID", settings.GalleryTrackingModeSelected.GalleryTrackingMode);
        }

        [AvaloniaFact]
        public void ErrorExitOrDisconnect_EndsTheLoop_AndAsksToExit()
        {
            // Each extra Host connects while a fresh ReceiveViewModel exists. Sending "error:
            // exit" on that connection, and later simply closing one, must each bring a message
            // box.
            _ = Host.Main;
            var status = new ReceiveViewModel();
            var host = new Host();

            host.Send("error: exit");

            var box = TestApp.OpenBox();
            Assert.NotNull(box);
            Assert.Equal("Exit", box.FindControl<TextBlock>("Title").Text);
            TestApp.Press(box, "No");
            Assert.True(TestApp.Until(() => !box.IsVisible));

            var left = new ReceiveViewModel();
            var gone = new Host();
            // Closing the client without sending anything is the disconnect case. It too must open
            // a box, which is answered No.
            gone.Close();

            box = TestApp.OpenBox();
            Assert.NotNull(box);
            TestApp.Press(box, "No");
            Assert.True(TestApp.Until(() => !box.IsVisible));
        }
    }
}
