/*
 * Declares the "task_image_acquire" task, whose Completed accepts only ImageAcquireTaskDetails and
 * passes them to the base EventingTask.Completed.
 */
namespace Taldevia.PCL.Eventing.EventingTasks
{
    internal sealed class ImageAcquireTask : EventingTask
	{
		public ImageAcquireTask(EventContext eventContext = null)
			: base("task", "task_image_acquire", eventContext)
		{
		}

        public CompletionEvent Completed(string taskResult, ImageAcquireTaskDetails details)
        {
            return base.Completed(taskResult, details);
        }
    }
}
