// Stand-in for Windows.UI.Core and Windows.Graphics.Display, which this machine lacks. There is no
// window, so nothing here is reached but what compiles the callers' display path.
using System;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.UI.Core
{
    public delegate void DispatchedHandler();

    public enum CoreDispatcherPriority
    {
        Idle = -2,
        Low = -1,
        Normal = 0,
        High = 1
    }

    public sealed class CoreWindow
    {
        public CoreDispatcher Dispatcher { get; }
    }

    public sealed class CoreDispatcher
    {
        public IAsyncAction RunAsync(CoreDispatcherPriority priority, DispatchedHandler agileCallback)
        {
            return new TaskAction(Task.Run(() => agileCallback()));
        }
    }
}

namespace Windows.Graphics.Display
{
    public sealed class DisplayInformation
    {
        public static DisplayInformation GetForCurrentView()
        {
            throw new InvalidOperationException("There is no current view: this process has no window.");
        }

        public uint ScreenWidthInRawPixels { get; }

        public uint ScreenHeightInRawPixels { get; }
    }
}
