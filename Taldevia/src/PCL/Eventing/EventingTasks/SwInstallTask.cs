/*
 * Declares the "task_sw_install" task, whose Completed accepts only SwInstallTaskDetails and
 * forwards them to the base EventingTask.Completed.
 */
namespace Taldevia.PCL.Eventing.EventingTasks
{
    internal sealed class SwInstallTask : EventingTask
    {
		public SwInstallTask(EventContext eventContext = null)
            : base("task", "task_sw_install", eventContext)
		{
		}

        public CompletionEvent Completed(string taskResult, SwInstallTaskDetails details)
        {
            return base.Completed(taskResult, details);
        }
    }
}
