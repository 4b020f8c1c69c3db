/*
 * Groups three string options into a ReactiveUI object. Each setter goes through
 * RaiseAndSetIfChanged, so bound views are notified only when a value actually changes.
 */
using ReactiveUI;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Avalonia.Media;

using System.Dynamic;

namespace ZoomOSCSidecar.Models
{
    public class AdditionalSettings : ReactiveObject
    {
        private string outputRate;
        public string OutputRate
        {
            get => outputRate;
            // Assigning the same string again, such as "10" over "10", raises no notification.
            set => this.RaiseAndSetIfChanged(ref outputRate, value);
        }

        private string subscribeOption;
        public string SubscribeOption
        {
            get => subscribeOption;
            set => this.RaiseAndSetIfChanged(ref subscribeOption, value);
        }

        private string galleryTrackingMode;
        public string GalleryTrackingMode
        {
            get => galleryTrackingMode;
            set => this.RaiseAndSetIfChanged(ref galleryTrackingMode, value);
        }
    }
}
