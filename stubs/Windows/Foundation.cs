// Stand-in for Windows.Foundation, which this machine lacks: the async handles and Size that
// BrareVel.UWP uses. Each handle is backed by a Task; the extensions that hand it out live in
// namespace System, as the callers expect.
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public interface IAsyncAction
    {
    }

    public interface IAsyncOperation<TResult>
    {
    }

    internal sealed class TaskAction : IAsyncAction
    {
        internal readonly Task Task;

        internal TaskAction(Task task)
        {
            Task = task;
        }
    }

    internal sealed class TaskOperation<TResult> : IAsyncOperation<TResult>
    {
        internal readonly Task<TResult> Task;

        internal TaskOperation(Task<TResult> task)
        {
            Task = task;
        }
    }

    public struct Size
    {
        private readonly double _width;
        private readonly double _height;

        public Size(double width, double height)
        {
            _width = width;
            _height = height;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}x{1}", _width, _height);
        }
    }
}

namespace System
{
    public static class WindowsRuntimeAsyncExtensions
    {
        public static Task AsTask(this global::Windows.Foundation.IAsyncAction source)
        {
            return ((global::Windows.Foundation.TaskAction)source).Task;
        }

        public static TaskAwaiter<TResult> GetAwaiter<TResult>(this global::Windows.Foundation.IAsyncOperation<TResult> source)
        {
            return ((global::Windows.Foundation.TaskOperation<TResult>)source).Task.GetAwaiter();
        }
    }
}
