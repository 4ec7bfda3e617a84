/*
 * Declares the "task_scan_acquire" task, whose Completed takes only ScanAcquireTaskDetails and
 * passes them to the base EventingTask.Completed.
 */
namespace Taldevia.PCL.Eventing.EventingTasks
{
    internal sealed class ScanAcquireTask : EventingTask
	{
		public ScanAcquireTask(EventContext eventContext = null)
			: base("task", "task_scan_acquire", eventContext)
		{
		}

        public CompletionEvent Completed(string taskResult, ScanAcquireTaskDetails details)
        {
            return base.Completed(taskResult, details);
        }
    }
}
