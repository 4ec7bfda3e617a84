using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Taldevia.PCL.Core.RestApi;
using Taldevia.PCL.Eventing;
using Taldevia.PCL.Eventing.SessionTracker;

namespace Taldevia.PCL.Tracking
{
    /// <summary>LARST Tracking API.</summary>
    [ComVisible(false)]
    internal interface IAutoTracker
    {
        /// <summary>
        /// Status changes passed on from the REST layer.
        /// </summary>
        event EventHandler<PCL.Core.RestApi.StatusChangedEventArgs> StatusChanged;

        /// <summary>Has started.</summary>
        bool IsStarted { get; }

        /// <summary>Has stopped.</summary>
        bool IsStopped { get; }

        /// <summary>User has opted in for tracking and the session is still active.</summary>
        bool IsTrackingEnabled { get; }

        /// <summary>
        /// timeoutMsec is in milliseconds, 10000 being ten seconds; the bool reports whether the
        /// flush completed.
        /// </summary>
        Task<bool> FlushAsync(int timeoutMsec = Common.Constants.DefaultApiTimeout, CancellationToken cancellationToken = default(CancellationToken));

        Task<bool> GetUserOptInAsync();

        /// <summary>
        /// userDefined is optional and may be null.
        /// </summary>
        Task<Message> PostDataAsync(IDictionary<string, string> data, string queueName, Dictionary<string,string> userDefined = null, CancellationToken cancellationToken = default(CancellationToken));

        Task<Message> PostEventAsync(EventingEvent @event, Subsession subsession = null, Dictionary<string, string> userDefined = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>Atomic set-and-send.</summary>
        Task SetUserOptInAsync(bool userHasOptedIn);

        /// <summary>The "end" of a session, just prior to closing the app. This performs a final flush and session termination.</summary>
        Task ShutdownAsync(int timeoutMsec = Common.Constants.DefaultApiTimeout, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Two overloads differ only in where nativeVersion sits; keep their behaviour in step when
        /// changing either.
        /// </summary>
        Task StartupAsync(string appName, OnRamp onRamp, StartupDetails details = null, PostStartupEventHandler postStartupTasks=null, Object postStartupEventContext=null, CancellationToken cancellationToken = default(CancellationToken), string nativeVersion = null);
        Task StartupAsync(string appName, string nativeVersion, OnRamp onRamp, StartupDetails details = null, PostStartupEventHandler postStartupTasks=null, Object postStartupEventContext=null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>Use this when the user intentionally navigates somewhere that logging should be stopped.</summary>
        Task PauseAsync();

        /// <summary>Use this when the user navigates back to a page where tracking is expected.</summary>
        Task ResumeAsync();
    }
}
