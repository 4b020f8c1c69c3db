/*
 * Headless Avalonia tests drive the upgrade screen, the link commands, the trial timer and
 * deactivation through real controls and commands. They check the results in three places: the
 * host's answers, a log file of opened links, and view-model state. Every test shares the static
 * view models on MainWindowViewModel and the single TestApp.Model, so a test that changes shared
 * settings, such as the timer interval, puts them back.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Timers;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Xunit;
using ZoomOSCSidecar.Models;
using ZoomOSCSidecar.ViewModels;
using ZoomOSCSidecar.Views;

namespace ZoomOSCSidecar.Tests
{
    /// <summary>The Upgrade & Info screen, the trial end screen, the links and the exit.</summary>
    public class UpgradeTests
    {
        private static UpgradeViewModel Upgrade => MainWindowViewModel.UVM;

        /// <summary>
        /// Asks the host for "struct info", reads the JSON as a Profile and returns its License,
        /// which is the key the host received rather than the one the view model holds.
        /// </summary>
        private static string LicenseReported() => JsonSerializer.Deserialize<Profile>(Host.Main.Ask("struct info")).License;

        [AvaloniaFact]
        public void UpgradeScreen_ShowsTheVersions_AndTheKeyEnteredIsWhatTheHostIsTold()
        {
            // The upgrade view must be shown first, or its version text and update button cannot
            // be found.
            TestApp.Model.Upgrade();
            Assert.False(string.IsNullOrEmpty(Upgrade.ZoomOSCVersion));
            Assert.NotNull(TestApp.Find<TextBlock>(t => t.Text == Upgrade.ZoomOSCVersion));
            Assert.NotNull(TestApp.Find<Button>(b => (b.Content as string) == Upgrade.Update));

            Upgrade.LicenseInput = "ABCD-1234";
            TestApp.Press(TestApp.Window, "Upgrade to Pro");
            Assert.Equal("ABCD-1234", LicenseReported());

            // Running the command directly with an empty key checks that "" reaches the host as it
            // is, instead of leaving "ABCD-1234" in place.
            Upgrade.LicenseInput = "";
            TestApp.Run(Upgrade.UpgradeCommand);
            Assert.Equal("", LicenseReported());
        }

        [AvaloniaFact]
        public void Links_AreHandedToTheSystemsOpener()
        {
            // The old log is removed so the five lines counted below come only from this test.
            File.Delete(TestApp.LinkLog);
            TestApp.Run(Upgrade.UpdateCommand);
            TestApp.Run(Upgrade.ZoomOSCCommand);
            TestApp.Run(Upgrade.LiminalCommand);
            // A separate window hosts EndView with EVM as its data context; its buttons are found
            // by EVM's Mail and Quavevo texts.
            var end = new Window { DataContext = MainWindowViewModel.EVM, Content = new EndView() };
            end.Show();
            TestApp.Press(end, MainWindowViewModel.EVM.Mail);
            TestApp.Press(end, MainWindowViewModel.EVM.Quavevo);
            end.Close();

            Assert.True(TestApp.Until(() => File.Exists(TestApp.LinkLog) && File.ReadAllLines(TestApp.LinkLog).Length == 5));
            // Sorting makes the comparison independent of the order in which the links were
            // logged.
            var opened = File.ReadAllLines(TestApp.LinkLog).OrderBy(l => l);
            Assert.Equal(new[]
            {
                "https://www.vendor.example",
                "https://www.vendor.example/streamweaver-lite",
                "https://www.vendor.example/zoomosc-downloads",
                "https://www.vendor.example/zoomosc-pricing",
                "mailto:info@vendor.example",
            }, opened);
        }

        [AvaloniaFact]
        public void TrialTimer_ShowsTheEndScreenInEssentials_EveryThirtyMinutes()
        {
            // The private trialTimer field is read by reflection, so renaming it breaks this test.
            var timer = (Timer)typeof(MainWindowViewModel).GetField("trialTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(TestApp.Model);
            Assert.True(timer.Enabled);
            // 30 * 60 * 1000 = 1,800,000 ms, which is thirty minutes.
            Assert.Equal(30 * 60 * 1000, timer.Interval);
            Host.Main.Send("ZoomOSC Essentials: TRIAL-KEY");
            Assert.True(MainWindowViewModel.LVM.FreeTrialMode);

            // A 10 ms interval lets the tick happen within the wait that follows.
            timer.Interval = 10;
            try
            {
                Assert.True(TestApp.Until(() => TestApp.Model.Content is EndViewModel));
                Assert.NotNull(TestApp.Find<TextBlock>(t => t.Text == "This trial session has expired"));
                TestApp.Press(TestApp.Window, "Close Application");
                var box = TestApp.OpenBox();
                Assert.Equal("Exit", box.FindControl<TextBlock>("Title").Text);
                // Answering "No" keeps the application running for the tests that come later.
                TestApp.Press(box, "No");
            }
            finally
            {
                // Runs even when an assertion fails, so later tests see the normal thirty-minute
                // interval.
                timer.Interval = 30 * 60 * 1000;
                TestApp.Model.Receive();
            }
        }

        [AvaloniaFact]
        public void Deactivate_FromPro_ReportsDeactivated_AndResetsTheRemoteControlChoices()
        {
            TestApp.Model.Upgrade();
            Host.Main.Send("ZoomOSC Pro: PRO-KEY");
            Button deactivate = null;
            // Polls until the button is visible, which happens once the Pro key has been handled,
            // and keeps the button so its parent can be checked afterwards.
            Assert.True(TestApp.Until(() => (deactivate = TestApp.Find<Button>(b => (b.Content as string) == "Deactivate Application" && b.IsEffectivelyVisible)) != null));
            Assert.False(MainWindowViewModel.LVM.FreeTrialMode);
            var settings = MainWindowViewModel.SVM;
            // Choices other than the defaults are set so that the reset to "Disabled" can be seen.
            settings.ModeSelected = settings.Modes.First(m => m.AllowControl == "Specific User");
            settings.ControlClientOptionSelected = settings.ControlClientOptions.Last();

            TestApp.Press(TestApp.Window, "Deactivate Application");

            Assert.Equal("true", Host.Main.Ask("deactivated?"));
            Assert.True(MainWindowViewModel.LVM.FreeTrialMode);
            Assert.Equal("Disabled", settings.ModeSelected.AllowControl);
            Assert.Equal("Disabled", settings.ControlClientOptionSelected.ControlClient);
            Assert.False(settings.EnableControlFromUser);
            // The button's container is hidden, while the "Essentials" label becomes visible.
            Assert.False(((Control)deactivate.Parent).IsVisible);
            Assert.True(TestApp.Find<TextBlock>(t => t.Text == "Essentials").IsEffectivelyVisible);
        }
    }
}
