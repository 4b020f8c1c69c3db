/*
 * Keeps three remote-control options as plain strings with no change notification. Values are
 * stored as assigned, so a flag written as "true" and one written as "True" are not normalised
 * here.
 */
using ReactiveUI;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Avalonia.Media;

using System.Dynamic;

namespace ZoomOSCSidecar.Models
{
    public class RemoteSettings
    {
        private string controlClient;
        public string ControlClient
        {
            get => controlClient;
            set => controlClient = value;
        }

        private string allowControl;
        public string AllowControl
        {
            get => allowControl;
            set => allowControl = value;
        }

        private string oscControl;
        public string OSCControl
        {
            get => oscControl;
            set => oscControl = value;
        }

    }
}
