/*
 * Builds an eventing event that records how a task ended. Under an "app_event_details"
 * sub-dictionary it adds the caller's result text and the milliseconds elapsed from initialTime to
 * the event's creation time. It then logs that duration.
 */
namespace Taldevia.PCL.Eventing
{
    using System;
    using System.Globalization;
    using Core.Logging;

    class CompletionEvent : EventingEvent
    {
        private readonly static LogHelper Log = new LogHelper(typeof(CompletionEvent).FullName);

        private const string KeyAppEventDetails = "app_event_details";
        private const string KeyTaskDuration = "task_duration";
        private const string KeyTaskResult = "task_result";

        public CompletionEvent(string actorName, string actionName, string objectName, string objectLabel, string taskResult, DateTime initialTime, EventContext eventContext = null, EventDetails details = null)
            : base(actorName, actionName, objectName, objectLabel, eventContext, details)
        {
            // A key present with a null value is dropped, so the next line treats it as missing
            // and installs an empty sub-dictionary.
            if (Dictionary.IsNull(KeyAppEventDetails)) Dictionary.Remove(KeyAppEventDetails);

            if (!Dictionary.ContainsKey(KeyAppEventDetails)) Dictionary.Add(KeyAppEventDetails, new Core.Serialization.TaldeviaDictionary());

            // Truncates toward zero and formats with the invariant culture. Example: 1234.9 ms
            // gives "1234". An initialTime later than CreationTime gives text starting with "-".
            var taskDuration = Math.Truncate((CreationTime - initialTime).TotalMilliseconds).ToString(CultureInfo.InvariantCulture);

            Dictionary.GetDictionary(KeyAppEventDetails)
                .Add(KeyTaskResult, taskResult);

            Dictionary.GetDictionary(KeyAppEventDetails)
                .Add(KeyTaskDuration, taskDuration);

            // A negative duration is logged as an error and breaks into an attached debugger, but
            // the value is still stored.
            if (taskDuration.StartsWith(@"-"))
            {
                Log.Error($"Negative task duration {CreationTime}-{initialTime}={taskDuration} mSec");
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
            }

            else Log.Debug($"Task duration {CreationTime}-{initialTime}={taskDuration} mSec");
        }

        public CompletionEvent(CompletionEvent other)
            : base(other)
        {
        }
    }
}
