/*
 * Holds one visibility-level string in a plain class, so assigning it sends no change notification
 * to bound views.
 */
using ReactiveUI;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Avalonia.Media;

using System.Dynamic;

namespace ZoomOSCSidecar.Models
{
    public class LoggingLevel
    {
        private string visibilityLevel;
        public string VisibilityLevel
        {
            get => visibilityLevel;
            set => visibilityLevel=value;
        }

    }
}
