using Taldevia.PCL.Common;
using System;
using System.Text.RegularExpressions;

namespace Taldevia.PCL.Eventing.EventingTasks
{
    /// <summary>
    /// Describes a task whose initiation and completion are reported as events.
    /// </summary>
    internal class EventingTask
    {
        /// <summary>
        /// Gets the <see cref="EventContext" /> associated with the task event.
        /// <seealso cref="EventContext" />.
        /// </summary>
        public EventContext EventContext { get; }

        /// <summary>
        /// Gets the <see cref="Guid" /> associated with teh task.
        /// </summary>
        /// <returns>The <see cref="Guid" />.</returns>
        public Guid TaskGuid { get; }

        /// <summary>
        /// Gets the label describing the task associated with the task event.
        /// </summary>
        /// <returns>The task label.</returns>
        public string TaskLabel { get; }

        /// <summary>
        /// Gets the type of task associated with the task event.
        /// </summary>
        /// <returns>The type associated with the task.</returns>
        public string TaskType { get; }

        private const RegexOptions RegexOpts = RegexOptions.ECMAScript;
        private const string ActorNameSelf = "self";
        /// <summary>
        /// Accepts "success", "unknown", "error", or "error_" followed by either a letter and then
        /// at least one letter or digit, or by digits only. "error_a" is rejected because one
        /// alphanumeric must follow the first letter.
        /// </summary>
        private static readonly Regex RegexValidTaskResult = new Regex("^(success|unknown|(error(_([a-zA-Z][a-zA-Z0-9]+|[0-9]+))?))$", RegexOpts);
        /// <summary>
        /// Stays at default(DateTime) until Initiated runs, so Completed called first passes the
        /// default time.
        /// </summary>
        private DateTime _initialTime;

        /// <summary>
        /// Initializes a new instance of the EventingTask class.
        /// </summary>
        /// <param name="taskType">The type of the task to be represented.</param>
        /// <param name="taskLabel">The label for the task to be represented.</param>
        /// <param name="eventContext">Optional additional context for the task event.</param>
        protected EventingTask(string taskType, string taskLabel, EventContext eventContext = null)
        {
            // The caller's context is copied, so adding the task guid never changes the caller's
            // instance.
            this.EventContext = eventContext == null
                ? new EventContext()
                : new EventContext(eventContext);

            // A new guid per task links the initiated and completed events, because both carry it
            // in the local context.
            this.TaskGuid = Guid.NewGuid();
            this.TaskLabel = taskLabel;
            this.TaskType = taskType;
            this.EventContext.AddToLocalContext("_app_event_task_guid", TaskGuid.ToString());
        }

        /// <summary>
        /// Returns the task event upon the task being initiated.
        /// </summary>
        /// <returns>The emitted <see cref="EventingEvent" />.</returns>
        /// <remarks>Eventing infrastructure automatically provides timestamp at logging time.</remarks>
        public virtual EventingEvent Initiated()
        {
            // The context passed here is this task's own copy, so both events share the same guid.
            var e = new EventingEvent(ActorNameSelf, "initiated", TaskType, TaskLabel, this.EventContext, null);
            // Calling Initiated again resets the start time used by Completed.
            _initialTime = e.CreationTime;
            return e;
        }

        /// <summary>
        /// Returns an event upon completion of the task.
        /// </summary>
        /// <param name="taskResult">Optional code indicating the result of the task.</param>
        /// <param name="details">Optional <see cref="EventDetails">details</see> of this run.</param>
        /// <returns>A <see cref="CompletionEvent"/>.</returns>
        protected CompletionEvent Completed(string taskResult = "", EventDetails details = null)
        {
            // The default of "" does not match the pattern, so callers must always pass a valid
            // result.
            ThrowIf.ParamNull(taskResult, nameof(taskResult));

            if (!RegexValidTaskResult.IsMatch(taskResult))
            {
                const string msg = "Task result is not formatted correctly. Must be of form success|unknown|(error(_([a-zA-Z][a-zA-Z0-9]+|[0-9]+))?)";
                throw new ArgumentException(msg, nameof(taskResult));
            }

            // Eventing infrastructure automatically provides timestamp at logging time.
            return new CompletionEvent(ActorNameSelf, "completed", TaskType, TaskLabel, taskResult, _initialTime, EventContext, details);
        }
    }
}
