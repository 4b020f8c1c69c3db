/*
 * Keeps two scrollable logs pinned to their newest content unless the user has scrolled away. Each
 * ScrollChanged handler uses events with no extent change to update its own flag, and events with
 * extent growth to scroll to the end while that flag is set.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace ZoomOSCSidecar.Views
{
    public class ReceiveView : UserControl
    {
        /// <summary>
        /// Starts true, so content added before any user scroll is followed.
        /// </summary>
        bool AutoScroll = true;

        bool AutoScroll_CHIN = true;

        public ReceiveView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            AvaloniaXamlLoader.Load(this);
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.ExtentDelta.Y == 0)
            {
                // Exact equality: offset 590 plus 410 against extent 1000 sets true; offset 589
                // sets false.
                if ((((ScrollViewer)sender).Offset.Y + 410) == ((ScrollViewer)sender).Extent.Height)
                {
                    AutoScroll = true;
                }
                else
                {
                    AutoScroll = false;
                }
            }
            if (AutoScroll)
            {
                // Only an extent change scrolls, so the user's own scrolling is never overridden.
                if (e.ExtentDelta.Y != 0)
                {
                        ((ScrollViewer)sender).ScrollToEnd();
                }
            }
        }

        private void ScrollViewer_ScrollChanged_CHIN(object sender, ScrollChangedEventArgs e)
        {
            if (e.ExtentDelta.Y == 0)
            {
                // Same test, with 170 added to the offset.
                if ((((ScrollViewer)sender).Offset.Y + 170) == ((ScrollViewer)sender).Extent.Height)
                {
                    AutoScroll_CHIN = true;
                }
                else
                {
                    AutoScroll_CHIN = false;
                }
            }
            if (AutoScroll_CHIN)
            {
                if (e.ExtentDelta.Y != 0)
                {
                    ((ScrollViewer)sender).ScrollToEnd();
                }
            }
        }

        public void UpdateToBottom()
        {
            // Scrolls regardless of either flag.
            this.FindControl<ScrollViewer>("ConsoleWindow").ScrollToEnd();
        }
    }
}
