/*
 * Describes one status message line: its text, a level string, the brush used to draw it and
 * whether it is shown. Only Visibility raises a change notification. Toggling it updates bound
 * views, but edits to text, level or color after binding don't.
 */
using ReactiveUI;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Avalonia.Media;
using System.Text.Json;
using System.Dynamic;
using System.Drawing;
using Avalonia.Controls;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using Avalonia.Media.Transformation;
using static System.Net.Mime.MediaTypeNames;
using System.Security.AccessControl;

namespace ZoomOSCSidecar.Models
{
    public class StatusLine : ReactiveObject
    {
 
        private string text;
        public string Text
        {
            get => text;
            set => text = value;
        }

        
        private string level;
        public string Level
        {
            get => level;
            set => level = value;
        }

 
        private Avalonia.Media.IBrush color;
        public Avalonia.Media.IBrush Color
        {
            get => color;
            set => color = value;
        }

        /// <summary>
        /// Setting this raises PropertyChanged only when the bool actually flips.
        /// </summary>
        private bool visibility;
        public bool Visibility
        {
            get => visibility;
            set => this.RaiseAndSetIfChanged(ref visibility, value);
        }

    }
}
