/*
 * Runs a named-pipe server on a background task and turns each incoming text message into either a
 * command for the other view models or a log entry. CheckPipe reads UTF-16 messages, answers some
 * of them through WriteMessage on the same pipe, and routes log text to StatusLines (at most 100
 * entries, filtered by logging level) or to the StatusValue text. The pipe field and the
 * notWriting flag are shared between the read loop and WriteMessage. When the loop ends, because
 * the peer disconnected or sent an exit message, the application's exit prompt is shown.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Reactive;
using System.Text;
using System.Runtime.InteropServices;

using Avalonia.Controls.ApplicationLifetimes;

using ReactiveUI;

using ZoomOSCSidecar.Models;
using System.Collections.ObjectModel;
using Avalonia.Media;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Text.Json;
using Avalonia.Threading;

namespace ZoomOSCSidecar.ViewModels
{
    public class ReceiveViewModel : ViewModelBase
    {
        public ReceiveViewModel()
        {
            ExitCommand = ReactiveCommand.Create(ExitFunction);
            List<string> loggingOptions = new List<string> { "Errors", "Errors and Warnings", "All" };
            foreach (var option in loggingOptions)
            {
                // These option strings must match the literal comparisons in CheckPipe and
                // UpdateStatusPageFunction; any other value shows every line.
                LoggingLevelOptions.Add(new LoggingLevel() { VisibilityLevel = option});
            }
            // Set through the field, so the setter's re-filtering is skipped; the list is still
            // empty here.
            loggingLevelSelected = new LoggingLevel() { VisibilityLevel = "All" };
            // Starts the listener without waiting, so the constructor returns while the pipe waits
            // for a client.
            Activate();
        }

        /// <summary>
        /// Used both as the chunk size in ReadMessage and as the pipe's input and output buffer
        /// sizes.
        /// </summary>
        private const int PIPE_BUFFER_SIZE = 2000;

        private string statusValue = String.Format("{0:HH:mm:ss}: Idle...", DateTime.Now);
        public string StatusValue
        {
            get => statusValue;
            set => this.RaiseAndSetIfChanged(ref statusValue, value);
        }

        private StatusLine srtProcessSelected;
        public StatusLine SRTProcessSelected
        {
            get => srtProcessSelected;
            set => this.RaiseAndSetIfChanged(ref srtProcessSelected, value);
        }

        private string loggingLevelOptionWaterMark = "All";

        private LoggingLevel loggingLevelSelected;
        public string LoggingLevelOptionWaterMark
        {
            get => loggingLevelOptionWaterMark;
            set => this.RaiseAndSetIfChanged(ref loggingLevelOptionWaterMark, value);
        }
        public LoggingLevel LoggingLevelSelected
        {
            get => loggingLevelSelected;
            set{
                this.RaiseAndSetIfChanged(ref loggingLevelSelected, value);
                // Changing the level re-applies visibility to lines already in StatusLines; new
                // lines are filtered as they arrive.
                UpdateStatusPageFunction(loggingLevelSelected.VisibilityLevel);
            }
        }

        private ObservableCollection<LoggingLevel> loggingLevelOptions = new ObservableCollection<LoggingLevel>();
        public ObservableCollection<LoggingLevel> LoggingLevelOptions
        {
            get => loggingLevelOptions;
            set => this.RaiseAndSetIfChanged(ref loggingLevelOptions, value);
        }
        private ObservableCollection<StatusLine> statusLines = new ObservableCollection<StatusLine>();

        public ObservableCollection<StatusLine> StatusLines
        {
            get => statusLines;
            set => this.RaiseAndSetIfChanged(ref statusLines, value);
        }

        private NamedPipeServerStream pipe;
        /// <summary>
        /// Cleared by WriteMessage while it writes; the read loop in CheckPipe skips reading until
        /// it is set again.
        /// </summary>
        private bool notWriting = true;

        private async void Activate()
        {
            // CheckPipe blocks on WaitForConnection and on reads, so it runs on a thread-pool
            // thread; once it returns, the exit confirmation is shown.
            await Task.Run(() => CheckPipe());
            MainWindowViewModel.MainExit();
        }
        public void WriteMessage(string input)
        {
            notWriting = false;
            // A trailing null character ends each outgoing message, mirroring the last character
            // the read loop strips from incoming ones; the text is sent as UTF-16.
            input += '\0';
            byte[] outBytes = System.Text.Encoding.Unicode.GetBytes(input);
            MainWindowViewModel.SVM.StatusValue = MainWindowViewModel.Shout("" + pipe.CanWrite, MainWindowViewModel.SVM.StatusValue);
            var streamWriter = new StreamWriter(pipe);
            streamWriter.AutoFlush = true;
            try
            {
                // Needs CheckPipe to have created the pipe first; write errors are swallowed, and
                // notWriting is restored on both paths.
                pipe.Write(outBytes, 0, outBytes.Length);
                notWriting = true;
            }
            catch (Exception)
            {
                notWriting = true;
            }
        }
        private static byte[] ReadMessage(PipeStream pipeVar)
        {
            var buffer = new byte[PIPE_BUFFER_SIZE];
            using (var ms = new MemoryStream())
            {
                do
                {
                    // In message mode the loop keeps reading 2000-byte chunks until the whole
                    // message is in; in byte mode one Read is taken. A Read of 0 bytes at end of
                    // stream yields an empty array.
                    var readBytes = pipeVar.Read(buffer, 0, buffer.Length);
                    ms.Write(buffer, 0, readBytes);
                }
                while (pipeVar.ReadMode == PipeTransmissionMode.Message && !pipeVar.IsMessageComplete);
                return ms.ToArray();
            }
        }
        private async Task<int> CheckPipe()
        {
            int returnCode = 0;
            // The pipe is stored in the field so WriteMessage can answer on it. Message mode is
            // used only on Windows; elsewhere, in byte mode, one read may hold part of a message
            // or several messages.
            using (var pipe = this.pipe = new NamedPipeServerStream(
               "psexecsvc",
               PipeDirection.InOut,
               NamedPipeServerStream.MaxAllowedServerInstances,
               RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? PipeTransmissionMode.Message : PipeTransmissionMode.Byte,
               PipeOptions.Asynchronous, PIPE_BUFFER_SIZE, PIPE_BUFFER_SIZE))
            {
                // This runs off the UI thread, so changes to the bound collection are posted to
                // the dispatcher.
                Dispatcher.UIThread.Post(() => StatusLines.Add(new StatusLine() { Text = "[*] Waiting for client connection...", Color = Brushes.White, Level = "High", Visibility = true}));
                pipe.WaitForConnection();
                bool success = true;
                string message = "";
                byte[] messageBytes = new byte[0];
                int statusLinger = 0;
                while (true)
                {
                    try
                    {
                        if (notWriting)
                        {
                            // After a caught exception success is false, so the next pass
                            // processes the same message again instead of reading a new one.
                            if (success)
                            {
                                messageBytes = ReadMessage(pipe);
                                // No bytes: the host program has disconnected.
                                if (messageBytes.Length == 0)
                                    break;
                                message = System.Text.Encoding.Unicode.GetString(messageBytes);
                                // Drops the final character, the terminator that matches the null
                                // WriteMessage appends.
                                message = message.Substring(0, message.Length - 1);
                            }
                            success = true;

                            string subscribeString = "update subscribe: ";
                            // Markers are found anywhere in the message, and the first match wins
                            // because each branch continues the loop. The text after the marker up
                            // to the end is the argument; for "update subscribe: 2" the option is
                            // "2".
                            if (message.IndexOf(subscribeString) != -1)
                            {
                                string option = message.Substring(message.IndexOf(subscribeString) + subscribeString.Length, message.Length - (message.IndexOf(subscribeString) + subscribeString.Length));
                                MainWindowViewModel.SVM.updateSubscribeTo(option);
                                continue;
                            }
                            string tracking = "update gallery tracking: ";
                            if (message.IndexOf(tracking) != -1)
                            {
                                string mode = message.Substring(message.IndexOf(tracking) + tracking.Length, message.Length - (message.IndexOf(tracking) + tracking.Length));
                                MainWindowViewModel.SVM.updateGalleryTracking(mode);
                                continue;
                            }
                            // This marker sets authenticated, ends trial mode and clears the
                            // deactivated flag; the next marker sets the opposite three values.
                            // Both copy the trailing key into the upgrade view.
                            if(message.IndexOf("ZoomOSC Pro: ") != -1)
                            {
                                MainWindowViewModel.LVM.Authenticated = true;
                                MainWindowViewModel.LVM.FreeTrialMode = false;
                                MainWindowViewModel.UVM.HasBeenDeactivated = false;
                                string substr = "ZoomOSC Pro: ";
                                string key = message.Substring(message.IndexOf(substr) + substr.Length, message.Length - (message.IndexOf(substr) + substr.Length));
                                MainWindowViewModel.UVM.LicenseInput = key;
                                continue;
                            }
                            if (message.IndexOf("ZoomOSC Essentials: ") != -1)
                            {
                                MainWindowViewModel.LVM.Authenticated = false;
                                MainWindowViewModel.LVM.FreeTrialMode = true;
                                MainWindowViewModel.UVM.HasBeenDeactivated = true;
                                string substr = "ZoomOSC Essentials: ";
                                string key = message.Substring(message.IndexOf(substr) + substr.Length, message.Length - (message.IndexOf(substr) + substr.Length));
                                MainWindowViewModel.UVM.LicenseInput = key;
                                continue;
                            }
                            if (message.IndexOf("Key Rejection: ") != -1)
                            {
                                string substr = "Key Rejection: ";
                                string key = message.Substring(message.IndexOf(substr) + substr.Length, message.Length - (message.IndexOf(substr) + substr.Length));
                                MainWindowViewModel.UVM.StatusValue = MainWindowViewModel.UVM.StatusValue + "\nError with key " + key;
                                continue;
                            }
                            if (message.IndexOf("struct info") != -1)
                            {
                                // Answers with the current settings profile serialized as JSON,
                                // carrying the license key, or the literal text "null" when none
                                // is held.
                                Profile initProfile = MainWindowViewModel.SVM.CollectCurrentProfile();
                                //add license info
                                initProfile.License = MainWindowViewModel.UVM.getLicenseKey() == null ? "null" : MainWindowViewModel.UVM.getLicenseKey();

                                //convert the object from profile to a JSON Struct
                                string initStruct = JsonSerializer.Serialize(initProfile, initProfile.GetType());
                                WriteMessage(initStruct);
                                continue;
                            }
                            if (message.IndexOf("deactivated?") != -1)
                            {
                                string deactivatedStruct = "false";
                                if (MainWindowViewModel.UVM.HasBeenDeactivated)
                                {
                                    deactivatedStruct = "true";
                                }
                                // Replies with the text "true" or "false" taken from the upgrade
                                // view's deactivated flag.
                                WriteMessage(deactivatedStruct);
                                continue;
                            }
                            // Compared case-insensitively after lowering; returning leaves the
                            // loop and disposes the pipe, and Activate then shows the exit prompt.
                            if (message.ToLower() == "error: exit")
                            {
                                return 0;
                            }

                            StatusLine newLine = new StatusLine();
                            // Level comes from a prefix at position 0: "Error:" gives red Error,
                            // "Warning:" yellow Warning, anything else white All.
                            newLine.Color = message.IndexOf("Error:") == 0 ? Brushes.Red : (message.IndexOf("Warning:") == 0 ? Brushes.Yellow : Brushes.White);
                            newLine.Level = message.IndexOf("Error:") == 0 ? "Error" : (message.IndexOf("Warning:") == 0 ? "Warning" : "All");
                            // Unprefixed All messages go to StatusValue instead of the list; lines
                            // starting with "All:" still go to the list. From the one-line idle
                            // text, the first 100 appends grow it to 101 lines; after that each
                            // append drops the top line, so these appends no longer grow it.
                            if (message.IndexOf("All:") != 0 && newLine.Level == "All")
                            {
                                if(statusLinger >= 100)
                                {
                                    StatusValue = StatusValue.Substring(StatusValue.IndexOf('\n') + 1) + "\n" + message;
                                }
                                else
                                {
                                    StatusValue = StatusValue + "\n" + message;
                                }
                                statusLinger++;
                                continue;
                            }
                            message = string.Format("{0:HH:mm:ss} ", DateTime.Now) + message;
                            newLine.Text = message;
                            // Same visibility rules as UpdateStatusPageFunction, applied to the
                            // new line under the current level.
                            if (LoggingLevelSelected.VisibilityLevel == "Errors")
                            {
                                newLine.Visibility = newLine.Level.Equals("Error") ? true : false;
                            }
                            else if (LoggingLevelSelected.VisibilityLevel == "Errors and Warnings")
                            {
                                newLine.Visibility = newLine.Level.Equals("Error") || newLine.Level.Equals("Warning") ? true : false;
                            }
                            else
                            {
                                newLine.Visibility = true;
                            }
                            Dispatcher.UIThread.Post(() =>
                            {
                                // Keeps at most 100 lines by removing the oldest before adding.
                                if (StatusLines.Count >= 100)
                                {
                                    StatusLines.Remove(StatusLines[0]);
                                }
                                StatusLines.Add(newLine);
                            });
                        }
                    }
                    catch
                    {
                        success = false;
                    }
                }
            }
            return returnCode;
        }
        private List<string> SplitArguments(string PArguments)
        {
            List<string> returnList = new List<string>();
            returnList.AddRange(PArguments.Split(':'));
            return returnList;
        }

        public ReactiveCommand<Unit, Unit> UpdateStatusPageCommand { get; }
        public void UpdateStatusPageFunction(string visibilityLevel)
        {
            StatusValue = StatusValue + "\n" + LoggingLevelSelected.VisibilityLevel + " to " + visibilityLevel;
            // Walks the list from the end and sets each line's visibility: "Errors" shows only
            // Error lines, "Errors and Warnings" shows Error and Warning lines, any other level
            // shows all of them.
            for (int i = StatusLines.Count()-1; i >= 0; i--)
            {
                MainWindowViewModel.Shout("this function should be ending after 2: " + i);
                StatusLine line = StatusLines[i];
                if (visibilityLevel == "Errors")
                {
                    StatusLines[i].Visibility = line.Level.Equals("Error") ? true : false;
                }
                else if (visibilityLevel == "Errors and Warnings")
                {
                    StatusLines[i].Visibility = line.Level.Equals("Error") || line.Level.Equals("Warning") ? true : false;
                }
                else
                {
                    StatusLines[i].Visibility = true;
                }
            }
        }

        public ReactiveCommand<Unit, Unit> ExitCommand { get; }
        private void ExitFunction()
        {
            // The Shout result is not stored, so this line only reaches the console.
            MainWindowViewModel.Shout("Exitting", StatusValue);
            MainWindowViewModel.MainExit();
        }
    }
}
