/*
 * Backs the settings view. It exposes the network, remote-control, subscription, gallery and
 * output-rate choices as ReactiveUI properties, keeps them in a JSON auto-save file under
 * UserPath, and handles commands that load, save, reset, copy the IP or open web pages. Each
 * option label list seeds a collection of RemoteSettings or AdditionalSettings items in the same
 * order, so a saved label becomes a selection again by looking up its index in the list. The
 * setters of the Selected properties call AutoSavePreferences unless EditingPreferences is true,
 * and the bulk loaders set that flag first. AutoSavePreferences writes nothing while
 * profileSelected is null; CheckForPreferencesFile, started by the constructor, assigns it.
 * CollectCurrentProfile builds the Profile that every save and the AlertChanges message serialize.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia;
using Avalonia.Markup.Xaml;
using ReactiveUI;
using Timer = System.Timers.Timer;
using ZoomOSCSidecar.Models;
using ZoomOSCSidecar.Views;
using MessageBox = ZoomOSCSidecar.Views.MessageBox;
namespace ZoomOSCSidecar.ViewModels
{
    /// <summary>
    /// Properties use ReactiveUI's RaiseAndSetIfChanged, so bound controls are notified only when a
    /// value actually changes.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        /// <summary>
        /// Copied from MainWindowViewModel.UserPath in the constructor. It locates the auto-save
        /// file and is the source of the default target list path.
        /// </summary>
        private readonly string UserPath;

        /// <summary>
        /// Last profile read from a file or built from defaults. It stays null until
        /// CheckForPreferencesFile assigns it, and AutoSavePreferences returns without writing
        /// while it is null.
        /// </summary>
        private Profile? profileSelected;
        /// <summary>
        /// The constructor adds one item per label in this order, so index i of a label list is
        /// index i of its collection. Loaders rely on this: they call IndexOf on the list and then
        /// index the collection. Reset and error paths treat index 0 as the default, which is
        /// Disabled here.
        /// </summary>
        private List<string> listModes = new List<string>() { "Disabled", "Hosts and Co-Hosts", "Specific User", "All Users" };
        private List<string> listControllingClientOptions = new List<string>() { "Disabled", "Only Targets", "Only Panelists", "All Users" };
        private List<string> listOscControlOptions = new List<string>() { "Disabled", "Hosts and Co-Hosts", "Specific User", "All Users" };
        /// <summary>
        /// Index 0, Fast as Possible, matches the fallback in CollectCurrentProfile and
        /// outputRateOptionWaterMark.
        /// </summary>
        private List<string> listOutputRateOptions = new List<string>() { "Fast as Possible", "1ms", "2ms", "5ms", "10ms", "100ms" };
        /// <summary>
        /// Index 0, None, is the subscription restored by the reset, error and no-file paths.
        /// </summary>
        private List<string> listSubscribeOptions = new List<string>() { "None", "Targets", "All", "Panelists", "Gallery" };
        /// <summary>
        /// Index 0, Target ID, is also the fallback CollectCurrentProfile uses when the gallery
        /// selection has no value.
        /// </summary>
        private List<string> listGalleryTrackingModes = new List<string>() { "Target ID", "Zoom ID"};

        // Complete Field For Text Boxes
        private string? CompleteTransmissionIP = null;
        /// <summary>
        /// Each Complete field stays null until updateCompleteField or a loader stores a value.
        /// While a field is null, CollectCurrentProfile falls back to the matching watermark, so an
        /// untouched transmission IP is saved as 127.0.0.1.
        /// </summary>
        private string? CompleteTransmissionPort = null;
        private string? CompleteReceivingPort = null;
        private string? CompleteRemoteUser = null;
        private string? CompleteOSCUser = null;

        // General Settings
        private string licenseKey = null!;
        private string zoomOSCVersion = null!;
        private string licenseInput = null!;
        private string userIP = null!;
        private string update = null!;
        private string message = null!;
        private bool listener;
        private RemoteSettings mode = null!;
        private RemoteSettings modeSelected = new RemoteSettings();
        /// <summary>
        /// Modes, ControlClientOptions and OSCControlOptions all hold RemoteSettings items, and
        /// each item fills only one field. The three AdditionalSettings collections follow the same
        /// pattern.
        /// </summary>
        private ObservableCollection<RemoteSettings> modes = new ObservableCollection<RemoteSettings>();
        private RemoteSettings controlClientOption = null!;
        private RemoteSettings controlClientOptionSelected = new RemoteSettings();
        private ObservableCollection<RemoteSettings> controlClientOptions = new ObservableCollection<RemoteSettings>();
        private ObservableCollection<RemoteSettings> oscControlOptions = new ObservableCollection<RemoteSettings>();
        private RemoteSettings oscControlOptionSelected = new RemoteSettings();
        private RemoteSettings oscControlOption = null!;
        private ObservableCollection<AdditionalSettings> subscribeOptions = new ObservableCollection<AdditionalSettings>();
        /// <summary>
        /// These two selections start null, unlike the others. They receive items from their
        /// collections when CheckForPreferencesFile or a reset assigns the selections.
        /// </summary>
        private AdditionalSettings subscribeOptionSelected = null!;
        private AdditionalSettings subscribeOption = null!;
        private ObservableCollection<AdditionalSettings> galleryTrackingModes = new ObservableCollection<AdditionalSettings>();
        private AdditionalSettings galleryTrackingModeSelected = null!;
        private ObservableCollection<AdditionalSettings> outputRateOptions = new ObservableCollection<AdditionalSettings>();
        private AdditionalSettings outputRateOptionSelected = new AdditionalSettings();
        private AdditionalSettings outputRateOption = null!;
        private ObservableCollection<Profile> preferenceProfiles = null!;
        private string editPreferencesButton = "Save Preferences";
        /// <summary>
        /// True while a bulk load or reset assigns many selections. The Selected setters skip
        /// auto-save while it is set.
        /// </summary>
        private bool editingPreferences;
        /// <summary>
        /// Each text value starts equal to its watermark. The watermarks are also the defaults in
        /// CollectCurrentProfile and in the error and no-file profiles.
        /// </summary>
        private string txIP = "127.0.0.1";
        private string txIPWaterMark = "127.0.0.1";
        private string txPort = "1234";
        private string txPortWaterMark = "1234";
        private string rxPort = "9090";
        private string rxPortWaterMark = "9090";
        private string performanceConfigPath = null!;
        private string configWaterMark = null!;
        private string debuggingView = "false";
        private string controlClientOptionWaterMark = "Disabled";
        private string modeSelectedWaterMark = "Disabled";
        /// <summary>
        /// Reset paths copy the watermark back into the value, restoring User.
        /// </summary>
        private string allowControlFromUser = "User";
        private string allowControlFromUserWaterMark = "User";
        private string oscControlUser = "User";
        private string oscControlUserWaterMark = "User";
        private string oscControlOptionWaterMark = "Disabled";
        private string subscribeOptionWaterMark = "None";
        private string outputRateOptionWaterMark = "Fast as Possible";
        /// <summary>
        /// Derived by the ModeSelected and OSCControlOptionSelected setters. Each is true only when
        /// its selection is Specific User.
        /// </summary>
        private bool enableControlFromUser;
        private bool enableOSCControl;
        /// <summary>
        /// Initial status line, stamped with the time the view model is created in
        /// hours:minutes:seconds.
        /// </summary>
        private string statusValue = $"{DateTime.Now.ToString("HH:mm:ss")}: Idle...";

        /// <summary>
        /// Wires the commands, stores the three strings passed in, derives the default target list
        /// path, fills the option collections and then starts CheckForPreferencesFile. The
        /// collections must be filled before that call because it indexes them. If no auto-save
        /// file exists, the call finishes before the constructor returns; otherwise it resumes
        /// after its delay.
        /// </summary>
        public SettingsViewModel(string _userIP, string _update, string _message)
        {
            UserPath = MainWindowViewModel.UserPath;
            // ReactiveCommand.Create runs each wrapped method synchronously when the command
            // executes. The async void methods hand control back at their first await.
            CopyIP = ReactiveCommand.Create(CopyIPAddress);




            ApplyMode = ReactiveCommand.Create(ApplyModeFunction);
            // The target list path written a few lines below replaces this status text.
            StatusValue = $"The UserPath is {UserPath}";

            EditPreferencesCommand = ReactiveCommand.Create(EditPreferencesFunction);
            UpgradeCommand = ReactiveCommand.Create(UpgradeFunction);
            UpdateCommand = ReactiveCommand.Create(UpdateFunction);
            MessageCommand = ReactiveCommand.Create(MessageFunction);
            LiminalCommand = ReactiveCommand.Create(LiminalFunction);
            AlertChangesCommand = ReactiveCommand.Create(AlertChangesFunction);
            LoadCommand = ReactiveCommand.Create(LoadFunction);
            ExitCommand = ReactiveCommand.Create(ExitFunction);
            LoadPreferencesCommand = ReactiveCommand.Create(LoadPreferencesFunction);
            ZoomOSCCommand = ReactiveCommand.Create(ZoomOSCFunction);
            ResetCommand = ReactiveCommand.Create(ResetFunction);


            // Assigning through the properties raises change notifications for any bound controls.
            UserIP = _userIP;
            Update = _update;
            Message = _message;

            // Precondition: UserPath starts with C:\Users\ followed by a folder name and another
            // separator.
            string usersFolderPrefix = "C:\\Users\\";
            // Index of the separator that ends the user folder name
            int index = UserPath.IndexOf(Path.DirectorySeparatorChar, usersFolderPrefix.Length + 1);

            // Worked example: for UserPath C:\Users\name\AppData\Roaming\App the search starts at
            // index 10 and finds the separator after name at index 13. The substring C:\Users\name
            // then yields C:\Users\name\Documents\target_list.txt.
            PerformanceConfigPath = Path.Combine(UserPath.Substring(0,index), "Documents", "target_list.txt");
            // The status line shows the derived path until a save writes to it.
            StatusValue = PerformanceConfigPath;

            // Fill UI drop box elements
            foreach (string s in listModes)
            {
                // Only AllowControl is filled here; the other fields are empty strings.
                // CollectCurrentProfile reads just the one field each selection is meant for.
                Modes.Add(new RemoteSettings() { ControlClient = "", AllowControl = s, OSCControl = ""});
            }
            

            foreach (string s in listControllingClientOptions)
            {
                ControlClientOptions.Add(new RemoteSettings() { ControlClient = s, AllowControl = "", OSCControl = ""});
            }

            foreach (string s in listOscControlOptions)
            {
                OSCControlOptions.Add(new RemoteSettings() { ControlClient = "", AllowControl = "", OSCControl = s});
            }

            foreach (string s in listSubscribeOptions)
            {
                SubscribeOptions.Add(new AdditionalSettings() { SubscribeOption = s, GalleryTrackingMode = "", OutputRate = ""});
            }

            foreach (string s in listGalleryTrackingModes)
            {
                GalleryTrackingModes.Add(new AdditionalSettings() { SubscribeOption = "", GalleryTrackingMode = s, OutputRate = ""});
            }

            foreach (string s in listOutputRateOptions)
            {
                OutputRateOptions.Add(new AdditionalSettings() { SubscribeOption = "", GalleryTrackingMode = "", OutputRate = s});
            }

            // Look for preferences
            CheckForPreferencesFile();

            // Fill About section with version
            // ProductVersion can be null if the assembly carries no version resource.
            ZoomOSCVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
            
        }

        /// <summary>
        /// Fixed placeholder text with no setter, so it never raises change notifications.
        /// </summary>
        public string NoAuthWaterMark
        {
            get
            {
                return "ZoomOSC License";
            }
        }

        public string UpgradeButton
        {
            get
            {
                return "Upgrade to Pro";
            }
        }

        /// <summary>
        /// Returns the key stored by UpgradeFunction. Before that command runs, it returns the
        /// field's initial null.
        /// </summary>
        public string getLicenseKey()
        {
            return licenseKey;
        }


        public string ZoomOSCVersion
        {
            get { return zoomOSCVersion; }
            set { this.RaiseAndSetIfChanged(ref zoomOSCVersion, value); }
        }

        public string LicenseInput
        {
            get { return licenseInput; }
            set { this.RaiseAndSetIfChanged(ref licenseInput, value); }
        }

        public string UserIP
        {
            get { return userIP; }
            set { this.RaiseAndSetIfChanged(ref userIP, value); }
        }

        public string Update
        {
            get { return update; }
            set { this.RaiseAndSetIfChanged(ref update, value); }
        }

        public string Message
        {
            get { return message; }
            set { this.RaiseAndSetIfChanged(ref message, value); }
        }

        public bool Listener
        {
            get { return listener; }
            set { this.RaiseAndSetIfChanged(ref listener, value); }
        }
        public RemoteSettings Mode
        {
            get { return mode; }
            set { this.RaiseAndSetIfChanged(ref mode, value); }
        }

        /// <summary>
        /// Order inside the setter: the value is stored and announced first, then
        /// EnableControlFromUser is recomputed from it, and then auto-save runs unless
        /// EditingPreferences is set.
        /// </summary>
        public RemoteSettings ModeSelected
        {
            get { return modeSelected; }
            set { this.RaiseAndSetIfChanged(ref modeSelected, value); 
                // Only Specific User enables the user box; every other mode label disables it.
                if (modeSelected.AllowControl == "Specific User"){
                    EnableControlFromUser = true;
                }
                else{
                    EnableControlFromUser = false;
                }
                // The bulk loaders set EditingPreferences, so assigning five or six selections in
                // a row does not start an auto-save for each one.
                if (!EditingPreferences)
                    AutoSavePreferences();
            }
        }

        public ObservableCollection<RemoteSettings> Modes
        {
            get { return modes; }
            set { this.RaiseAndSetIfChanged(ref modes, value); }
        }

        public RemoteSettings ControlClientOption
        {
            get { return controlClientOption; }
            set { this.RaiseAndSetIfChanged(ref controlClientOption, value); }
        }

        /// <summary>
        /// No other property depends on this choice. The setter only stores the value and
        /// auto-saves.
        /// </summary>
        public RemoteSettings ControlClientOptionSelected
        {
            get { return controlClientOptionSelected; }
            set { this.RaiseAndSetIfChanged(ref controlClientOptionSelected, value); 
                
                if (!EditingPreferences)
                    AutoSavePreferences();
            }
        }

        public ObservableCollection<RemoteSettings> ControlClientOptions
        {
            get { return controlClientOptions; }
            set { this.RaiseAndSetIfChanged(ref controlClientOptions, value); }
        }

        public ObservableCollection<RemoteSettings> OSCControlOptions
        {
            get { return oscControlOptions; }
            set { this.RaiseAndSetIfChanged(ref oscControlOptions, value); }
        }

        public RemoteSettings OSCControlOptionSelected
        {
            get { return oscControlOptionSelected; }
            set { this.RaiseAndSetIfChanged(ref oscControlOptionSelected, value); 
                // Works like ModeSelected for the OSC control choice: EnableOSCControl is true
                // only for Specific User.
                if (oscControlOptionSelected.OSCControl == "Specific User") {
                    EnableOSCControl = true;
                }
                else{
                    EnableOSCControl = false;
                }
                if (!EditingPreferences)
                    AutoSavePreferences();
            }
        }

        public RemoteSettings OSCControlOption
        {
            get { return oscControlOption; }
            set { this.RaiseAndSetIfChanged(ref oscControlOption, value); }
        }

        public ObservableCollection<AdditionalSettings> SubscribeOptions
        {
            get { return subscribeOptions; }
            set { this.RaiseAndSetIfChanged(ref subscribeOptions, value); }
        }

        /// <summary>
        /// updateSubscribeTo also lands here, so a subscription set from code auto-saves too.
        /// </summary>
        public AdditionalSettings SubscribeOptionSelected
        {
            get { return subscribeOptionSelected; }
            set { this.RaiseAndSetIfChanged(ref subscribeOptionSelected, value);
                if (!EditingPreferences)
                    AutoSavePreferences();
            }
        }


        public AdditionalSettings SubscribeOption
        {
            get { return subscribeOption; }
            set { this.RaiseAndSetIfChanged(ref subscribeOption, value); }
        }

        public ObservableCollection<AdditionalSettings> GalleryTrackingModes
        {
            get { return galleryTrackingModes; }
            set { this.RaiseAndSetIfChanged(ref galleryTrackingModes, value); }
        }

        /// <summary>
        /// updateGalleryTracking assigns through this setter as well.
        /// </summary>
        public AdditionalSettings GalleryTrackingModeSelected
        {
            get { return galleryTrackingModeSelected; }
            set { this.RaiseAndSetIfChanged(ref galleryTrackingModeSelected, value); 
                if (!EditingPreferences)
                    AutoSavePreferences();
            }
        }

        public ObservableCollection<AdditionalSettings> OutputRateOptions
        {
            get { return outputRateOptions; }
            set { this.RaiseAndSetIfChanged(ref outputRateOptions, value); }
        }

        /// <summary>
        /// Auto-saves like the other selections unless a bulk load has EditingPreferences set.
        /// </summary>
        public AdditionalSettings OutputRateOptionSelected
        {
            get { return outputRateOptionSelected; }
            set { this.RaiseAndSetIfChanged(ref outputRateOptionSelected, value);
                if (!EditingPreferences)
                    AutoSavePreferences();
            }
        }

        public AdditionalSettings OutputRateOption
        {
            get { return outputRateOption; }
            set { this.RaiseAndSetIfChanged(ref outputRateOption, value); }
        }

        // Preference profiles
        public ObservableCollection<Profile> PreferenceProfiles
        {
            get { return preferenceProfiles; }
            set { this.RaiseAndSetIfChanged(ref preferenceProfiles, value); }
        }

        // Button saving preferences label
        public string EditPreferencesButton
        {
            get { return editPreferencesButton; }
            set { this.RaiseAndSetIfChanged(ref editPreferencesButton, value); }
        }

        // User editing preferences
        public bool EditingPreferences
        {
            get { return editingPreferences; }
            set { this.RaiseAndSetIfChanged(ref editingPreferences, value); }
        }

        /// <summary>
        /// The text box value. CollectCurrentProfile reads CompleteTransmissionIP or the watermark
        /// instead, which is why the loaders copy TxIP into CompleteTransmissionIP as well.
        /// </summary>
        public string TxIP
        {
            get { return txIP; }
            set { this.RaiseAndSetIfChanged(ref txIP, value);
            }
        }

        public string TxIPWaterMark
        {
            get { return txIPWaterMark; }
            set { this.RaiseAndSetIfChanged(ref txIPWaterMark, value); }
        }

        public string TxPort
        {
            get { return txPort; }
            set { this.RaiseAndSetIfChanged(ref txPort, value); }
        }
        public string TxPortWaterMark
        {
            get { return txPortWaterMark; }
            set { this.RaiseAndSetIfChanged(ref txPortWaterMark, value); }
        }

        public string RxPort
        {
            get { return rxPort; }
            set { this.RaiseAndSetIfChanged(ref rxPort, value); }
        }
        public string RxPortWaterMark
        {
            get { return rxPortWaterMark; }
            set { this.RaiseAndSetIfChanged(ref rxPortWaterMark, value); }
        }

        /// <summary>
        /// Starts as the derived Documents path. A loaded profile's ConfigPath or LoadFunction
        /// replaces it, and every profile saves it as is.
        /// </summary>
        public string PerformanceConfigPath
        {
            get { return performanceConfigPath; }
            set { this.RaiseAndSetIfChanged(ref performanceConfigPath, value); }
        }

        public string ConfigWaterMark
        {
            get { return configWaterMark; }
            set { this.RaiseAndSetIfChanged(ref configWaterMark, value); }
        }

        public string DebuggingView
        {
            get { return debuggingView; }
            set { this.RaiseAndSetIfChanged(ref debuggingView, value); }
        }
 
        public string ControlClientOptionWaterMark
        {
            get { return controlClientOptionWaterMark; }
            set { this.RaiseAndSetIfChanged(ref controlClientOptionWaterMark, value); }
        }
        public string ModeSelectedWaterMark
        {
            get { return modeSelectedWaterMark; }
            set { this.RaiseAndSetIfChanged(ref modeSelectedWaterMark, value); }
        }
 
        /// <summary>
        /// Unlike the selections, this setter does not auto-save. The value is written the next
        /// time an auto-save collects the profile.
        /// </summary>
        public string AllowControlFromUser
        {
            get { return allowControlFromUser; }
            set { this.RaiseAndSetIfChanged(ref allowControlFromUser, value);
            }
        }
        public string AllowControlFromUserWaterMark
        {
            get { return allowControlFromUserWaterMark; }
            set { this.RaiseAndSetIfChanged(ref allowControlFromUserWaterMark, value); }
        }
        /// <summary>
        /// Same as AllowControlFromUser: it is stored without an auto-save.
        /// </summary>
        public string OSCControlUser
        {
            get { return oscControlUser; }
            set { this.RaiseAndSetIfChanged(ref oscControlUser, value);
            }
        }
        public string OSCControlUserWaterMark
        {
            get { return oscControlUserWaterMark; }
            set { this.RaiseAndSetIfChanged(ref oscControlUserWaterMark, value); }
        }
 
        public string OSCControlOptionWaterMark
        {
            get { return oscControlOptionWaterMark; }
            set { this.RaiseAndSetIfChanged(ref oscControlOptionWaterMark, value); }
        }
 
        public string SubscribeOptionWaterMark
        {
            get { return subscribeOptionWaterMark; }
            set { this.RaiseAndSetIfChanged(ref subscribeOptionWaterMark, value); }
        }
 
        public string OutputRateOptionWaterMark
        {
            get { return outputRateOptionWaterMark; }
            set { this.RaiseAndSetIfChanged(ref outputRateOptionWaterMark, value); }
        }

        /// <summary>
        /// Only the ModeSelected setter assigns this. A direct write is overwritten at the next
        /// mode change.
        /// </summary>
        public bool EnableControlFromUser
        {
            get { return enableControlFromUser; }
            set { this.RaiseAndSetIfChanged(ref enableControlFromUser, value); }
        }

        public bool EnableOSCControl
        {
            get { return enableOSCControl; }
            set { this.RaiseAndSetIfChanged(ref enableOSCControl, value); }
        }

        /// <summary>
        /// The save paths prepend a timestamped line to this text.
        /// </summary>
        public string StatusValue
        {
            get { return statusValue; }
            set { this.RaiseAndSetIfChanged(ref statusValue, value); }
        }
 


        /// <summary>
        /// This sets the selection through its property, so a bound view refreshes and the
        /// auto-save runs. An unknown option is ignored.
        /// </summary>
        public void updateSubscribeTo(string option){
            // IndexOf matches the exact label, case included. For example, Gallery gives index 4
            // and selects SubscribeOptions[4].
            var index = listSubscribeOptions.IndexOf(option);
            if (index != -1) {
                SubscribeOptionSelected = subscribeOptions[index];
            }
        }

        /// <summary>
        /// This sets the selection through its property, so a bound view refreshes and the
        /// auto-save runs. An unknown option is ignored.
        /// </summary>
        public void updateGalleryTracking(string option){
            // The first label gives index 0 and the second gives index 1. Any other string leaves
            // the selection unchanged.
            var index = listGalleryTrackingModes.IndexOf(option);
            if (index != -1) {
                GalleryTrackingModeSelected = galleryTrackingModes[index];
            }
        }

        /// <summary>
        /// Records the final text of a named text box in its Complete field and then always
        /// auto-saves, even while EditingPreferences is true. An unknown name changes no field but
        /// still starts the save, which returns early while profileSelected is null.
        /// </summary>
        public void updateCompleteField(string name, string value){
            if (name == "Transmission IP")
                CompleteTransmissionIP = value;
            else if (name == "Transmission Port")
                CompleteTransmissionPort = value;
            else if (name == "Receiving Port")
                CompleteReceivingPort = value;
            else if (name == "Remote User")
                CompleteRemoteUser = value;
            else if (name == "OSC User")
                CompleteOSCUser = value;
            // This save is not gated by EditingPreferences, unlike the ones in the selection
            // setters.
            AutoSavePreferences();
        }

        // Copy IP Address
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> CopyIP{
            get;
        }


        /// <summary>
        /// Puts the userIP field, set from the constructor argument, on the main window's
        /// clipboard. The returned task is not awaited, so the command completes before the copy
        /// does.
        /// </summary>
        private void CopyIPAddress()
        {
            // Copy IP Address gathered to system clipboard
            Program.GetMainWindow().Clipboard.SetTextAsync(userIP);
        }

        // Upgrade
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> UpgradeCommand
        {
            get;
        }


        /// <summary>
        /// Stores the typed license text as the key that getLicenseKey returns. Nothing here checks
        /// the text or writes it to disk.
        /// </summary>
        private void UpgradeFunction()
        {
            licenseKey = LicenseInput;
        }


        // Update
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> UpdateCommand
        {
            get;
        }


        /// <summary>
        /// UseShellExecute with the open verb hands the web address to the operating system, which
        /// opens it in the default browser.
        /// </summary>
        private void UpdateFunction()
        {

            var psi = new ProcessStartInfo
            {
                FileName = "https://www.products.example/streamweaver-lite",
                UseShellExecute = true,
                Verb = "open"
            };
            Process.Start(psi);
        }


        // Message
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> MessageCommand
        {
            get;
        }


        /// <summary>
        /// Opens the same page with the same shell launch as UpdateFunction.
        /// </summary>
        private void MessageFunction()
        {
            var psi = new ProcessStartInfo
            {
                FileName = "https://www.products.example/streamweaver-lite",
                UseShellExecute = true,
                Verb = "open"
            };
            Process.Start(psi);
        }
        // Website
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> LiminalCommand
        {
            get;
        }


        /// <summary>
        /// Opens the same page again, through the same shell launch.
        /// </summary>
        private void LiminalFunction()
        {
            var psi = new ProcessStartInfo
            {
                FileName = "https://www.products.example/streamweaver-lite",
                UseShellExecute = true,
                Verb = "open"
            };
            Process.Start(psi);
        }
        // ZoomOSC
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ZoomOSCCommand
        {
            get;
        }


        /// <summary>
        /// Uses the same shell launch, but to a different product page.
        /// </summary>
        private void ZoomOSCFunction()
        {
            var psi = new ProcessStartInfo
            {
                FileName = "https://www.products.example/zoomosc",
                UseShellExecute = true,
                Verb = "open"
            };
            Process.Start(psi);
        }

        // Apply
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ApplyMode
        {
            get;
        }

        private void ApplyModeFunction()
        {

        }

        // Collect current profile
        public Profile CollectCurrentProfile(){

            // Builds a Profile snapshot of the current state. The three network values come from
            // the Complete fields or, when those are null, from the watermarks, not from TxIP,
            // TxPort or RxPort. Each selection contributes its one meaningful field, with a fixed
            // fallback such as Disabled when that field is null.
            return new Profile() {
                TransmitIP = CompleteTransmissionIP == null ? TxIPWaterMark : CompleteTransmissionIP,
                TransmitPort = CompleteTransmissionPort == null ? TxPortWaterMark : CompleteTransmissionPort,
                ReceivePort = CompleteReceivingPort == null ? RxPortWaterMark : CompleteReceivingPort,
                ConfigPath = PerformanceConfigPath,
                ControlRemote = ControlClientOptionSelected.ControlClient == null ? "Disabled" : ControlClientOptionSelected.ControlClient,
                AllowRemote = ModeSelected.AllowControl == null ? "Disabled" : ModeSelected.AllowControl,
                RemoteUser = AllowControlFromUser == null ? "User" : AllowControlFromUser,
                ControlOSC = OSCControlOptionSelected.OSCControl == null ? "Disabled" : OSCControlOptionSelected.OSCControl,
                OSCUser = OSCControlUser == null ? "User" : OSCControlUser,
                SubscribeTo = SubscribeOptionSelected.SubscribeOption == null ? "None" : SubscribeOptionSelected.SubscribeOption,
                GalleryTracking = GalleryTrackingModeSelected.GalleryTrackingMode == null ? "Target ID" : GalleryTrackingModeSelected.GalleryTrackingMode,
                Rate = OutputRateOptionSelected.OutputRate == null ? "Fast as Possible" : OutputRateOptionSelected.OutputRate
            };
        }

        // Alert Changes
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> AlertChangesCommand
        {
            get;
        }


        /// <summary>
        /// Serializes the same snapshot the saves use and passes it to
        /// MainWindowViewModel.RVM.WriteMessage behind a Struct update: prefix.
        /// </summary>
        private void AlertChangesFunction()
        {
            Profile profile = CollectCurrentProfile();

            // Serialize then convert to a string to send back to main view model
            var jsonString = JsonSerializer.Serialize(profile, profile.GetType());
            MainWindowViewModel.RVM.WriteMessage("Struct update: " + jsonString );
        }

        // Load
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> LoadCommand
        {
            get;
        }

        /// <summary>
        /// Lets the user pick one .txt target list. ShowAsync gives null on cancel, and
        /// FirstOrDefault gives null for an empty result, so either case ends the method with no
        /// change.
        /// </summary>
        private async void LoadFunction()
        {
            
            var dialog = new OpenFileDialog();

            dialog.Filters.Add(new FileDialogFilter() { Name = "Target List File", Extensions = {"txt"} });
            dialog.Title = "Open Target List File";
            dialog.AllowMultiple = false;
            
            var result = await dialog.ShowAsync(Program.GetMainWindow());
            var path = result?.FirstOrDefault();
            if (path == null)
            {
                return;
            }

            // The new path is auto-saved like every other setting.
            PerformanceConfigPath = path;
            // PerformanceConfigPath has a plain setter, so the save has to be started explicitly.
            AutoSavePreferences();
        }

        // Reset
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ResetCommand
        {
            get;
        }

        /// <summary>
        /// Any answer other than No continues. The method deletes the auto-save file, restores the
        /// network values and their Complete fields, and moves every selection to index 0. In free
        /// trial mode, the remote-control selections and user names are left as they are.
        /// CheckForPreferencesFile then finds no file, rebuilds profileSelected from defaults and
        /// assigns index 0 again.
        /// </summary>
        private async void ResetFunction()
        {
            if (await MessageBox.Show("Reset","Are you sure you want to clear the auto-save and revert the interface to default?", MessageBox.MessageBoxButtons.YesNo) == MessageBox.MessageBoxResult.No)
                return;

            // Set before any assignment, so none of the selection setters below start an
            // auto-save.
            EditingPreferences = true;
            
            // Check for an existing auto-save file
            if (File.Exists(Path.Combine(UserPath, "ZoomOSCPreferences.zosc"))) {
                File.Delete(Path.Combine(UserPath, "ZoomOSCPreferences.zosc"));
            }
            TxIP = "127.0.0.1";
            // The Complete fields are set too, because CollectCurrentProfile reads them rather
            // than TxIP, TxPort and RxPort.
            CompleteTransmissionIP = "127.0.0.1";
            RxPort = "9090";
            CompleteReceivingPort = "9090";
            TxPort = "1234";
            CompleteTransmissionPort = "1234";

            // ResetProPrefs resets the same five remote-control values.
            if (!MainWindowViewModel.LVM.FreeTrialMode)
            {
                ModeSelected = Modes[0];
                ControlClientOptionSelected = ControlClientOptions[0];
                AllowControlFromUser = AllowControlFromUserWaterMark;
                OSCControlOptionSelected = OSCControlOptions[0];
                OSCControlUser = OSCControlUserWaterMark;
            }
            SubscribeOptionSelected = SubscribeOptions[0];
            GalleryTrackingModeSelected = GalleryTrackingModes[0];
            OutputRateOptionSelected = OutputRateOptions[0];
            EditingPreferences = false;
            // With the file gone, this takes the no-file branch, which assigns the defaults
            // without awaiting.
            CheckForPreferencesFile();
        }

        /// <summary>
        /// Public reset of only the five remote-control values, back to the first options and the
        /// watermark user names. Network, subscription, gallery and rate settings are untouched,
        /// and no file is written here.
        /// </summary>
        public void ResetProPrefs()
        {
            EditingPreferences = true;
            // Every selection goes through its setter while auto-save is suppressed, so the view
            // and the Enable flags follow.
            ModeSelected = Modes[0];
            ControlClientOptionSelected = ControlClientOptions[0];
            AllowControlFromUser = AllowControlFromUserWaterMark;
            OSCControlOptionSelected = OSCControlOptions[0];
            OSCControlUser = OSCControlUserWaterMark;
            EditingPreferences = false;
        }

        // Load Preferences
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> LoadPreferencesCommand
        {
            get;
        }

        /// <summary>
        /// Reads a user-chosen .zosc file as a JSON Profile and applies it. A null field keeps the
        /// current value for the network values, the path and most selections, while a missing user
        /// name becomes User. Selections are found with IndexOf on the label lists, so an unknown
        /// label gives -1 and the indexer throws ArgumentOutOfRangeException. That exception, like
        /// malformed JSON, runs the catch branch.
        /// </summary>
        private async void LoadPreferencesFunction()
        {
            var dialog = new OpenFileDialog();

            dialog.Filters.Add(new FileDialogFilter() { Name = "Load Preferences", Extensions = { "zosc" } });
            dialog.Title = "Open Preferences File";
            dialog.AllowMultiple = false;

            var result = await dialog.ShowAsync(Program.GetMainWindow());
            var path = result?.FirstOrDefault();
            // File.Exists returns false for a null path, so a cancelled dialog goes straight to
            // the auto-save at the end.
            if (File.Exists(path))
            {

                try
                {
                    using (FileStream fs = File.OpenRead(path))
                    {
                        // Set before the first property assignment, so none of the setters below
                        // auto-save partway through the load.
                        EditingPreferences = true;


                        // Deserialize the file into the profileSelected object
                        profileSelected = await JsonSerializer.DeserializeAsync<Profile>(
                            fs);

                        // Fill UI element
                        TxIP = profileSelected.TransmitIP != null ? profileSelected.TransmitIP : TxIP;
                        // Each network value is also copied into its Complete field, because that
                        // field is what CollectCurrentProfile saves.
                        CompleteTransmissionIP = TxIP;
                        TxPort = profileSelected.TransmitPort != null ? profileSelected.TransmitPort : TxPort;
                        CompleteTransmissionPort = TxPort;
                        RxPort = profileSelected.ReceivePort != null ? profileSelected.ReceivePort : RxPort;
                        CompleteReceivingPort = RxPort;
                        // A file that lacks ConfigPath keeps the current path.
                        PerformanceConfigPath = profileSelected.ConfigPath != null ? profileSelected.ConfigPath : PerformanceConfigPath;

                        // In free trial mode, the file's remote-control values are ignored and the
                        // Disabled options and watermark user names are forced instead.
                        if (!MainWindowViewModel.LVM.FreeTrialMode)
                        {
                            // Example: ControlRemote Only Panelists gives index 2 and selects
                            // ControlClientOptions[2].
                            ControlClientOptionSelected = profileSelected.ControlRemote != null ? ControlClientOptions[listControllingClientOptions.IndexOf(profileSelected.ControlRemote)] : ControlClientOptionSelected;
                            ModeSelected = profileSelected.AllowRemote != null ? Modes[listModes.IndexOf(profileSelected.AllowRemote)] : ModeSelected;
                            AllowControlFromUser = profileSelected.RemoteUser != null ? profileSelected.RemoteUser : "User";
                            OSCControlOptionSelected = profileSelected.ControlOSC != null ? OSCControlOptions[listOscControlOptions.IndexOf(profileSelected.ControlOSC)] : OSCControlOptionSelected;
                            OSCControlUser = profileSelected.OSCUser != null ? profileSelected.OSCUser : "User";
                        }
                        else{
                            // Disabled is at index 0 in each of these lists, so this picks the
                            // first item.
                            ControlClientOptionSelected = ControlClientOptions[listControllingClientOptions.IndexOf("Disabled")];
                            ModeSelected = Modes[listModes.IndexOf("Disabled")];
                            AllowControlFromUser = AllowControlFromUserWaterMark;
                            OSCControlOptionSelected = OSCControlOptions[listOscControlOptions.IndexOf("Disabled")];
                            OSCControlUser = OSCControlUserWaterMark;
                        }
                        // A null field keeps the current selection here; CheckForPreferencesFile
                        // falls back to index 0 instead.
                        SubscribeOptionSelected = profileSelected.SubscribeTo != null ? SubscribeOptions[listSubscribeOptions.IndexOf(profileSelected.SubscribeTo)] : SubscribeOptionSelected;
                        GalleryTrackingModeSelected = profileSelected.GalleryTracking != null ? GalleryTrackingModes[listGalleryTrackingModes.IndexOf(profileSelected.GalleryTracking)] : GalleryTrackingModeSelected;
                        OutputRateOptionSelected = profileSelected.Rate != null ? OutputRateOptions[listOutputRateOptions.IndexOf(profileSelected.Rate)] : OutputRateOptionSelected;

                        

                        // Cleared here only on success. An exception leaves it set until the catch
                        // branch clears it.
                        EditingPreferences = false;
                    }
                }
                catch
                {
                    // Deleting the file is optional. Either way, profileSelected becomes a default
                    // profile and the six selections return to index 0.
                    if (await MessageBox.Show("Error", "Error reading from preferences file.\n Resetting to default values.\n\n Would you like to delete the file?", MessageBox.MessageBoxButtons.YesNo) == MessageBox.MessageBoxResult.Yes)
                    {
                        File.Delete(path);
                    }
                    // The default profile matches the first option of each list. This branch does
                    // not change TxIP, TxPort, RxPort, the Complete fields or the user names.
                    profileSelected = new Profile()
                    {
                        TransmitIP = TxIPWaterMark,
                        TransmitPort = TxPortWaterMark,
                        ReceivePort = RxPortWaterMark,
                        ConfigPath = PerformanceConfigPath,
                        ControlRemote = "Disabled",
                        AllowRemote = "Disabled",
                        RemoteUser = "User",
                        ControlOSC = "Disabled",
                        OSCUser = "User",
                        SubscribeTo = "None",
                        GalleryTracking = "Target ID",
                        Rate = "Fast as Possible",
                        License = ""
                    };
                    // Suppresses auto-save while the six selections are reset.
                    EditingPreferences = true;
                    ControlClientOptionSelected = ControlClientOptions[0];
                    ModeSelected = Modes[0];
                    OSCControlOptionSelected = OSCControlOptions[0];
                    SubscribeOptionSelected = SubscribeOptions[0];
                    GalleryTrackingModeSelected = GalleryTrackingModes[0];
                    OutputRateOptionSelected = OutputRateOptions[0];
                    EditingPreferences = false;
                }
                
            }
            // Runs on every path, including a cancelled dialog. It writes only once
            // profileSelected is set.
            AutoSavePreferences();
        }

        // Edit
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> EditPreferencesCommand
        {
            get;
        }

        /// <summary>
        /// Runs behind the Save Preferences button. SavePreferences asks where to write and handles
        /// a cancel.
        /// </summary>
        private void EditPreferencesFunction()
        {
            Profile profile = CollectCurrentProfile();

            // Save preferences file as JSON
            SavePreferences(profile);
        }

        // Fill profiles from preferences file
        private async void CheckForPreferencesFile(){

            // Applies the auto-save file at startup or after a reset has deleted it. With a file,
            // it waits two seconds, deserializes it and applies the fields much as
            // LoadPreferencesFunction does. Without a file, it builds a default profile and
            // selects index 0 everywhere, with no await.
            string path = Path.Combine(UserPath, "ZoomOSCPreferences.zosc");

            // Check for an existing auto-save file
            if (File.Exists(path))
            {
                try
                {
                    // The constructor has already returned by the time this wait ends; the file is
                    // read only afterwards.
                    await Task.Delay(2000);
                    using (FileStream fs = File.OpenRead(path))
                    {
                        EditingPreferences = true;
                        // Assigning profileSelected ends the null state that makes
                        // AutoSavePreferences skip writing.
                        profileSelected = JsonSerializer.Deserialize<Profile>(File.ReadAllText(path));
                        // Fill UI element
                        TxIP = profileSelected.TransmitIP != null ? profileSelected.TransmitIP : TxIP;
                        CompleteTransmissionIP = TxIP;
                        TxPort = profileSelected.TransmitPort != null ? profileSelected.TransmitPort : TxPort;
                        CompleteTransmissionPort = TxPort;
                        RxPort = profileSelected.ReceivePort != null ? profileSelected.ReceivePort : RxPort;
                        CompleteReceivingPort = RxPort;
                        // Unlike the dialog load, this copies ConfigPath even when it is null.
                        PerformanceConfigPath = profileSelected.ConfigPath;

                        // Free trial mode forces the remote-control options to Disabled here too.
                        if (!MainWindowViewModel.LVM.FreeTrialMode)
                        {
                            ControlClientOptionSelected = profileSelected.ControlRemote != null ? ControlClientOptions[listControllingClientOptions.IndexOf(profileSelected.ControlRemote)] : ControlClientOptionSelected;
                            ModeSelected = profileSelected.AllowRemote != null ? Modes[listModes.IndexOf(profileSelected.AllowRemote)] : ModeSelected;
                            AllowControlFromUser = profileSelected.RemoteUser != null ? profileSelected.RemoteUser : "User";
                            OSCControlOptionSelected = profileSelected.ControlOSC != null ? OSCControlOptions[listOscControlOptions.IndexOf(profileSelected.ControlOSC)] : OSCControlOptionSelected;
                            OSCControlUser = profileSelected.OSCUser != null ? profileSelected.OSCUser : "User";
                        }
                        else{
                            ControlClientOptionSelected = ControlClientOptions[listControllingClientOptions.IndexOf("Disabled")];
                            ModeSelected = Modes[listModes.IndexOf("Disabled")];
                            AllowControlFromUser = AllowControlFromUserWaterMark;
                            OSCControlOptionSelected = OSCControlOptions[listOscControlOptions.IndexOf("Disabled")];
                            OSCControlUser = OSCControlUserWaterMark;
                        }
                        // A missing value selects the first option (None, Target ID or Fast as
                        // Possible) rather than keeping the current selection.
                        SubscribeOptionSelected = profileSelected.SubscribeTo != null ? SubscribeOptions[listSubscribeOptions.IndexOf(profileSelected.SubscribeTo)] : SubscribeOptions[0];
                        GalleryTrackingModeSelected = profileSelected.GalleryTracking != null ? GalleryTrackingModes[listGalleryTrackingModes.IndexOf(profileSelected.GalleryTracking)] : GalleryTrackingModes[0];
                        OutputRateOptionSelected = profileSelected.Rate != null ? OutputRateOptions[listOutputRateOptions.IndexOf(profileSelected.Rate)] : OutputRateOptions[0];

                        EditingPreferences = false;
                    }
                }
                catch
                {
                    // If the user deletes the file, the next AutoSavePreferences call recreates it
                    // from the default selections, since profileSelected is set just below.
                    if (await MessageBox.Show("Error", "Error reading from preferences file.\n Resetting to default values.\n\n Would you like to delete the file?", MessageBox.MessageBoxButtons.YesNo) == MessageBox.MessageBoxResult.Yes)
                    {
                        File.Delete(path);
                    }
                    profileSelected = new Profile()
                    {
                        TransmitIP = TxIPWaterMark,
                        TransmitPort = TxPortWaterMark,
                        ReceivePort = RxPortWaterMark,
                        ConfigPath = PerformanceConfigPath,
                        ControlRemote = "Disabled",
                        AllowRemote = "Disabled",
                        RemoteUser = "User",
                        ControlOSC = "Disabled",
                        OSCUser = "User",
                        SubscribeTo = "None",
                        GalleryTracking = "Target ID",
                        Rate = "Fast as Possible",
                        License = ""
                    };
                    EditingPreferences = true;
                    ControlClientOptionSelected = ControlClientOptions[0];
                    ModeSelected = Modes[0];
                    OSCControlOptionSelected = OSCControlOptions[0];
                    SubscribeOptionSelected = SubscribeOptions[0];
                    GalleryTrackingModeSelected = GalleryTrackingModes[0];
                    OutputRateOptionSelected = OutputRateOptions[0];
                    EditingPreferences = false;
                }
            }
            else
            {
                // No file: the default profile is assigned at once, so auto-saves can write from
                // here on, and the first one creates the file.
                profileSelected = new Profile()
                {
                    TransmitIP = TxIPWaterMark,
                    TransmitPort = TxPortWaterMark,
                    ReceivePort = RxPortWaterMark,
                    ConfigPath = PerformanceConfigPath,
                    ControlRemote = "Disabled",
                    AllowRemote = "Disabled",
                    RemoteUser = "User",
                    ControlOSC = "Disabled",
                    OSCUser = "User",
                    SubscribeTo = "None",
                    GalleryTracking = "Target ID",
                    Rate = "Fast as Possible",
                    License = ""
                };
                // Suppresses auto-save while the defaults are selected.
                EditingPreferences = true;
                ControlClientOptionSelected = ControlClientOptions[0];
                ModeSelected = Modes[0];
                OSCControlOptionSelected = OSCControlOptions[0];
                SubscribeOptionSelected = SubscribeOptions[0];
                GalleryTrackingModeSelected = GalleryTrackingModes[0];
                OutputRateOptionSelected = OutputRateOptions[0];
                EditingPreferences = false;
            }
        }

        // Save Preferences
        private async void SavePreferences(Profile profile)
        {
            // Save a new Preferences File
            var dialog = new SaveFileDialog();
    
            dialog.Filters.Add(new FileDialogFilter() { Name = "Preferences", Extensions = {"zosc"} });
            dialog.Title = "Save Preferences";
            
            // ShowAsync returns null on cancel, which ends the method without writing.
            var result = await dialog.ShowAsync(Program.GetMainWindow());
            if (result == null)
                return;

            // Collect Current user Profile
            Profile currentProfile = CollectCurrentProfile();

            // Serialize it into a string to write into the file
            var jsonString = JsonSerializer.Serialize(currentProfile, currentProfile.GetType());

            // Write it to the file path specified by the user
            using (FileStream fs = File.Create(result))
            {
                // The created path is prepended to the status text; the older text passes through
                // StringExtensions.LimitLines.
                StatusValue = $"{DateTime.Now.ToString("HH:mm:ss")}: created {result}\n" + StringExtensions.LimitLines(StatusValue);

                // GetBytes emits no byte-order mark, so the file holds only the UTF-8 JSON text.
                // File.Create has already truncated any existing file.
                Byte[] jsonBytes = new UTF8Encoding(true).GetBytes(jsonString);
                fs.Write(jsonBytes, 0, jsonBytes.Length);
            }
        }

        // Auto-save preferences
        private async void AutoSavePreferences()
        {
            // Rewrites the auto-save file in UserPath with CollectCurrentProfile after a 500 ms
            // wait. The snapshot is taken after the wait, so it holds the values current at write
            // time. As an async void method, it is not awaited by its callers, and its exceptions
            // are not returned to them.
            string path = "";
            // This delay is so that we don't hit the file too many times
            await Task.Delay(500);

            // Until the auto-save file read at start has been applied, the current values are not
            // the user's and are not written over it.
            if (profileSelected == null)
                return;

            // CheckForPreferencesFile and ResetFunction use the same file name. Changing it in one
            // place alone would break loading or reset.
            path = Path.Combine(UserPath, "ZoomOSCPreferences.zosc");

            // Check for and create if not existing auto save file
            if (!File.Exists(path))
            {
                // A missing file is first created holding an empty JSON object, and the status
                // line notes this. The write below then replaces that content.
                using (FileStream fs = File.Create(path))
                {
                    StatusValue = $"{DateTime.Now.ToString("HH:mm:ss")}: Profile file was not found, creating empty JSON\n" + StringExtensions.LimitLines(StatusValue);
                    Byte[] info = new UTF8Encoding(true).GetBytes("{}");
                    fs.Write(info, 0, info.Length);
                }
            }

            // Write over pre-existing auto save file
            using (FileStream fs = File.OpenWrite(path))
            {
                // OpenWrite does not truncate, so the length is cut to zero first. Without this, a
                // shorter profile would leave the tail of the old JSON behind it and the file
                // would no longer parse.
                fs.SetLength(0);
                fs.Flush();

                // SerializeAsync writes straight into the stream, and the using block disposes the
                // stream after the await completes.
                await JsonSerializer.SerializeAsync<Profile>(
                    fs, CollectCurrentProfile());
            }
        }

        // Exit
        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ExitCommand
        {
            get;
        }


        /// <summary>
        /// Hands shutdown to MainWindowViewModel.MainExit. This method saves nothing itself.
        /// </summary>
        private void ExitFunction()
        {
            MainWindowViewModel.MainExit();
        }
    }
}
