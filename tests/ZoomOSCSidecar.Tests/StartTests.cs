/*
 * Checks the state just after start: a shown window on a MainWindowViewModel, a ReceiveView as the
 * first screen bound to the static RVM, trial mode, and a pipe that the host can join.
 */
using Avalonia.Headless.XUnit;
using Xunit;
using ZoomOSCSidecar.ViewModels;
using ZoomOSCSidecar.Views;

namespace ZoomOSCSidecar.Tests
{
    public class StartTests
    {
        [AvaloniaFact]
        public void Start_ShowsTheStatusScreenAndListensOnThePipe()
        {
            var window = TestApp.Window;

            Assert.True(window.IsVisible);
            Assert.IsType<MainWindowViewModel>(window.DataContext);
            Assert.IsType<ReceiveView>(TestApp.StartScreen);
            Assert.Same(MainWindowViewModel.RVM, TestApp.StartScreenModel);
            // The licence check at start runs through the licence stand-in, which refuses.
            Assert.True(MainWindowViewModel.LVM.FreeTrialMode);
            Assert.False(MainWindowViewModel.LVM.Authenticated);
            Assert.NotNull(Host.Main);
        }
    }
}
