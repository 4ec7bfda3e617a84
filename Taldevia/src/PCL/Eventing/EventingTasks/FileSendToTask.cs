/*
 * Declares the "task_file_sendto" task, of category "task", whose Completed accepts only
 * FileSendToTaskDetails and hands them to the base EventingTask.Completed.
 */
namespace Taldevia.PCL.Eventing.EventingTasks
{
    internal sealed class FileSendToTask : EventingTask
	{
        public FileSendToTask(EventContext eventContext = null)
			: base("task", "task_file_sendto", eventContext)
		{
		}

        public CompletionEvent Completed(string taskResult, FileSendToTaskDetails details)
        {
            return base.Completed(taskResult, details);
        }
    }
}
