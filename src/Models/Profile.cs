/*
 * Gathers a profile's connection and behaviour values as plain string properties: transmit address
 * and ports, config path, remote and OSC control options, subscription, gallery tracking, rate and
 * license. Nothing here parses, validates or raises change notifications. Every value is stored
 * exactly as assigned, and bound views don't refresh on their own.
 */
using ReactiveUI;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Avalonia.Media;

using System.Dynamic;

namespace ZoomOSCSidecar.Models
{
    public class Profile
    {

        /// <summary>
        /// Stored as given; the address is not parsed or checked here.
        /// </summary>
        private string transmitIP;
        public string TransmitIP
        {
            get => transmitIP;
            set => transmitIP = value;
        }

        /// <summary>
        /// Kept as text, so a value such as "abc" or "70000" is accepted without any range check.
        /// </summary>
        private string transmitPort;
        public string TransmitPort
        {
            get => transmitPort;
            set => transmitPort = value;
        }


        private string receivePort;
        public string ReceivePort
        {
            get => receivePort;
            set => receivePort = value;
        }

        private string configPath;
        public string ConfigPath
        {
            get => configPath;
            set => configPath = value;
        }

        private string controlRemote;
        public string ControlRemote
        {
            get => controlRemote;
            set => controlRemote = value;
        }

        private string allowRemote;
        public string AllowRemote
        {
            get => allowRemote;
            set => allowRemote = value;
        }


        private string remoteUser;
        public string RemoteUser
        {
            get => remoteUser;
            set => remoteUser = value;
        }



        private string controlOSC;
        public string ControlOSC
        {
            get => controlOSC;
            set => controlOSC = value;
        }

        private string oscUser;
        public string OSCUser
        {
            get => oscUser;
            set => oscUser = value;
        }

        private string subscribeTo;
        public string SubscribeTo
        {
            get => subscribeTo;
            set => subscribeTo=value;
        }

        private string galleryTracking;
        public string GalleryTracking
        {
            get => galleryTracking;
            set => galleryTracking = value;
        }

        private string rate;
        public string Rate
        {
            get => rate;
            set => rate = value;
        }

        /// <summary>
        /// The license text is held in the clear alongside the other settings, with no format
        /// check.
        /// </summary>
        private string license;
        public string License
        {
            get => license;
            set => license = value;
        }

    }
}
