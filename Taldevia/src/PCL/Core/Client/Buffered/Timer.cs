/*
 * Runs the given action on a task once timeout milliseconds have passed since the timer was
 * constructed, unless it is cancelled first. Cancel cancels the token source of that wait and then
 * waits until the task has ended, cancelled or run. Dispose releases the source once and sets it
 * to null, so repeated calls do nothing.
 */
namespace Taldevia.PCL.Core.Client.Buffered
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Custom timer that works on phones.
    /// <see href="http://stackoverflow.com/questions/26251148/alternative-to-net-system-timers-timer-in-pcl">Reference: Alternative to .NET System.Timers.Timer in PCL</see>
    /// </summary>
    internal class Timer : IDisposable
    {
        private CancellationTokenSource _cts;
        private readonly Task _task;

        /// <summary>
        /// Construct and start a timer.
        /// </summary>
        /// <param name="elapsed">Action to run upon elapsed timeout.</param>
        /// <param name="timeout">Timeout, in milliseconds.</param>
        public Timer(Action elapsed, double timeout)
        {
            // The timeout is converted with TimeSpan.FromMilliseconds, so 1500 means one and a
            // half seconds.
            _cts = new CancellationTokenSource();
            _task = Task.Delay(TimeSpan.FromMilliseconds(timeout), _cts.Token)
                .ContinueWith(t => elapsed(), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// Stop the timer.
        /// </summary>
        public void Cancel()
        {
            _cts.Cancel();
            Task.WhenAny(_task).Wait();
        }

        /// <summary>
        /// Dispose management resources (otherwise they would leak in multi-threaded code!).
        /// </summary>
        public void Dispose()
        {
            if (_cts != null)
            {
                _cts.Dispose();
                _cts = null;
            }
        }
    }
}
