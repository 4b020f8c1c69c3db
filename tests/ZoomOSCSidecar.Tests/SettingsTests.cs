/*
 * Drives the Settings view model that the running app holds through its commands, its text boxes
 * and the Dialogs picker. It checks what reaches the auto-save file, the profile and the pipe to
 * the host. All tests share one app, one auto-save file under ConfigHome and one host connection,
 * so state left by one test can be seen by the next.
 */
using System.IO;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Xunit;
using ZoomOSCSidecar.ViewModels;

namespace ZoomOSCSidecar.Tests
{
    /// <summary>The Settings screen's jobs, through MainWindowViewModel.SVM as the app builds it.</summary>
    public class SettingsTests
    {
        private static SettingsViewModel Settings => MainWindowViewModel.SVM;

        /// <summary>
        /// Builds a path inside the temporary config folder. Text is written only when given, so a
        /// null text leaves the file absent for a save dialog to create.
        /// </summary>
        private static string TempFile(string name, string text = null)
        {
            var path = Path.Combine(TestApp.ConfigHome, name);
            if (text != null)
                File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Setting Text and then raising LostFocus imitates typing into the box and leaving it. The
        /// auto-save checks below depend on that event.
        /// </summary>
        private static void Type(string boxName, string text)
        {
            var box = TestApp.Find<TextBox>(b => b.Name == boxName);
            box.Text = text;
            box.RaiseEvent(new RoutedEventArgs(InputElement.LostFocusEvent));
        }

        [AvaloniaFact]
        public void TextBoxes_AreAutoSavedOnLeaving_AndBackAtTheNextStart_RemoteControlDisabledInEssentials()
        {
            TestApp.Model.Settings();
            Type("Transmission IP", "127.0.0.9");
            Type("Transmission Port", "7001");
            Type("Receiving Port", "7002");
            Settings.ModeSelected = Settings.Modes.First(m => m.AllowControl == "Specific User");
            Assert.True(TestApp.Find<TextBox>(b => b.Name == "Remote User").IsEnabled);
            // The save arrives later, so Until retries. AutoSaved gives an empty string while the
            // file is missing or being written.
            Assert.True(TestApp.Until(() => TestApp.AutoSaved().Contains("\"AllowRemote\":\"Specific User\"")));
            Assert.Contains("\"TransmitIP\":\"127.0.0.9\",\"TransmitPort\":\"7001\",\"ReceivePort\":\"7002\"", TestApp.AutoSaved());

            Assert.True(MainWindowViewModel.LVM.FreeTrialMode);
            // A new model starts with the placeholder values passed here and applies the auto-save
            // later, so Until waits for TxIP. The saved Specific User mode comes back as Disabled
            // because the licence check left the app in free trial mode.
            var next = new SettingsViewModel("0.0.0.0", "", "");
            Assert.True(TestApp.Until(() => next.TxIP == "127.0.0.9"));
            Assert.Equal("7001", next.TxPort);
            Assert.Equal("7002", next.RxPort);
            Assert.Equal("Disabled", next.ModeSelected.AllowControl);
            Assert.False(next.EnableControlFromUser);

            // A change in the two seconds before the saved values are applied writes nothing over them.
            var saved = TestApp.AutoSaved();
            var early = new SettingsViewModel("0.0.0.0", "", "");
            early.updateSubscribeTo("Gallery");
            // Until with a condition that is always false just runs UI jobs for 700 ms, long
            // enough for any save caused by updateSubscribeTo to appear before the file is
            // compared.
            TestApp.Until(() => false, 700);
            Assert.Equal(saved, TestApp.AutoSaved());
            // Puts the shared model back on its first mode so later tests don't start in Specific
            // User.
            Settings.ModeSelected = Settings.Modes[0];
        }

        [AvaloniaFact]
        public void SaveAndLoadPreferences_WriteAndReadTheProfile_AnUnknownOptionBringsTheErrorAndDefaults()
        {
            Dialogs.Picker.Path = TempFile("saved.zosc");
            TestApp.Run(Settings.EditPreferencesCommand);
            // The save is asynchronous, so the test waits until the file exists and its JSON ends
            // in a closing brace.
            Assert.True(TestApp.Until(() => File.Exists(Dialogs.Picker.Path) && File.ReadAllText(Dialogs.Picker.Path).EndsWith("}")));
            Assert.Contains("\"Rate\":\"" + Settings.OutputRateOptionSelected.OutputRate + "\"", File.ReadAllText(Dialogs.Picker.Path));

            // Kept to show that loading a profile without ConfigPath leaves the target-list path
            // unchanged.
            var targets = Settings.PerformanceConfigPath;
            Dialogs.Picker.Path = TempFile("load.zosc", "{\"TransmitIP\":\"127.0.0.5\",\"TransmitPort\":\"5005\",\"Rate\":\"10ms\",\"SubscribeTo\":\"Panelists\"}");
            TestApp.Run(Settings.LoadPreferencesCommand);
            Assert.True(TestApp.Until(() => Settings.TxIP == "127.0.0.5"));
            Assert.Equal("5005", Settings.CollectCurrentProfile().TransmitPort);
            Assert.Equal("10ms", Settings.OutputRateOptionSelected.OutputRate);
            Assert.Equal("Panelists", Settings.SubscribeOptionSelected.SubscribeOption);
            Assert.Equal(targets, Settings.PerformanceConfigPath);

            // "Everyone" is not a subscribe option, so loading brings an Error box. Answering No
            // leaves the defaults None and Fast as Possible, and the bad file stays on disk.
            Dialogs.Picker.Path = TempFile("bad.zosc", "{\"SubscribeTo\":\"Everyone\"}");
            TestApp.Run(Settings.LoadPreferencesCommand);
            var box = TestApp.OpenBox();
            Assert.Equal("Error", box.FindControl<TextBlock>("Title").Text);
            TestApp.Press(box, "No");
            Assert.True(TestApp.Until(() => Settings.SubscribeOptionSelected.SubscribeOption == "None"));
            Assert.Equal("Fast as Possible", Settings.OutputRateOptionSelected.OutputRate);
            Assert.True(File.Exists(Dialogs.Picker.Path));
        }

        [AvaloniaFact]
        public void Reset_AsksFirst_YesBringsTheDefaultsAndRemovesTheAutoSave()
        {
            Type("Transmission Port", "7101");
            Assert.True(TestApp.Until(() => TestApp.AutoSaved().Contains("7101")));
            // Lets the auto-save settle for 700 ms before Reset, so the file checks below see its
            // final state.
            TestApp.Until(() => false, 700);

            TestApp.Run(Settings.ResetCommand);
            TestApp.Press(TestApp.OpenBox(), "No");
            Assert.Equal("7101", Settings.TxPort);
            Assert.True(File.Exists(TestApp.AutoSaveFile));

            TestApp.Run(Settings.ResetCommand);
            TestApp.Press(TestApp.OpenBox(), "Yes");
            // 1234 is the transmit port that Reset restores. The profile must agree, and the
            // auto-save file is deleted rather than rewritten.
            Assert.True(TestApp.Until(() => Settings.TxPort == "1234"));
            Assert.Equal("1234", Settings.CollectCurrentProfile().TransmitPort);
            Assert.False(File.Exists(TestApp.AutoSaveFile));
        }

        [AvaloniaFact]
        public void TargetList_ChosenPathShows_AndIsAutoSaved()
        {
            TestApp.Model.Settings();
            Dialogs.Picker.Path = TempFile("targets.txt", "");
            TestApp.Run(Settings.LoadCommand);

            Assert.True(TestApp.Until(() => Settings.PerformanceConfigPath == Dialogs.Picker.Path));
            Assert.NotNull(TestApp.Find<TextBlock>(t => t.Text == Dialogs.Picker.Path));
            Assert.True(TestApp.Until(() => TestApp.AutoSaved().Contains("\"ConfigPath\":\"" + Dialogs.Picker.Path + "\"")));
        }

        [AvaloniaFact]
        public void Apply_HandsTheSettingsToTheHost()
        {
            // Reading Host.Main opens the window and connects the host first, so the app's answer
            // can be read from the pipe.
            _ = Host.Main;
            TestApp.Run(Settings.AlertChangesCommand);

            var message = Host.Main.Receive();
            Assert.StartsWith("Struct update: {", message);
            Assert.Contains("\"TransmitPort\":\"" + Settings.CollectCurrentProfile().TransmitPort + "\"", message);
        }

        [AvaloniaFact]
        public void CopyIP_PutsTheUsersIPOnTheClipboard()
        {
            TestApp.Run(Settings.CopyIP);

            // Until runs UI jobs until the clipboard task completes, so Result then returns
            // without blocking.
            var clipboard = TestApp.Window.Clipboard.GetTextAsync();
            Assert.True(TestApp.Until(() => clipboard.IsCompleted));
            Assert.Equal(Settings.UserIP, clipboard.Result);
        }
    }
}
