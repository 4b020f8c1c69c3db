/*
 * Puts the exit test after every other collection, then checks that the exit command asks first.
 * Answering No keeps the window shown, and answering Yes raises the lifetime's Exit event.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Xunit;
using Xunit.Abstractions;
using ZoomOSCSidecar.ViewModels;

[assembly: TestCollectionOrderer("ZoomOSCSidecar.Tests.ExitLast", "ZoomOSCSidecar.Tests")]

namespace ZoomOSCSidecar.Tests
{
    /// <summary>Runs the exit test last: a confirmed exit shuts the app's dispatcher down.</summary>
    public class ExitLast : ITestCollectionOrderer
    {
        /// <summary>
        /// OrderBy on a bool puts false before true, so collections whose name contains ExitTests
        /// come last. The sort is stable, so the others keep their order.
        /// </summary>
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
            => collections.OrderBy(c => c.DisplayName.Contains(nameof(ExitTests)));
    }

    public class ExitTests
    {
        [AvaloniaFact]
        public void CloseAndMinimize_CloseAsksFirst_NoKeepsTheAppRunning_YesEndsIt()
        {
            TestApp.Model.Minimize();
            Assert.Equal(WindowState.Minimized, TestApp.Window.WindowState);
            TestApp.Window.WindowState = WindowState.Normal;

            TestApp.Run(MainWindowViewModel.RVM.ExitCommand);
            var box = TestApp.OpenBox();
            Assert.Equal("Are you sure you want to exit? \n (This will close the ZoomOSC Meeting)", box.FindControl<TextBlock>("Text").Text);
            TestApp.Press(box, "No");
            Assert.True(TestApp.Window.IsVisible);

            var ended = false;
            // The handler is attached before the second exit so the Exit event from a confirmed
            // Yes is caught. Until then runs UI jobs until it fires, for five seconds at most.
            TestApp.Lifetime.Exit += (_, _) => ended = true;
            TestApp.Run(MainWindowViewModel.RVM.ExitCommand);
            TestApp.Press(TestApp.OpenBox(), "Yes");
            Assert.True(TestApp.Until(() => ended));
        }
    }
}
