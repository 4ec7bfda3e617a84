/*
 * Declares the "task_generic" task. Its constructor carries an Obsolete attribute, so each use
 * raises a compiler warning, and Completed's details default to null.
 */
using System;

namespace Taldevia.PCL.Eventing.EventingTasks
{
    internal sealed class GenericTask : EventingTask
	{
		[Obsolete("The use of the GenericTask class is HIGHLY DISCOURAGED. Please contact the Big Data team before using this class.")]
		public GenericTask(EventContext eventContext = null)
			: base("task", "task_generic", eventContext)
		{
		}

        public CompletionEvent Completed(string taskResult, GenericTaskDetails details = null)
        {
            return base.Completed(taskResult, details);
        }
    }
}
