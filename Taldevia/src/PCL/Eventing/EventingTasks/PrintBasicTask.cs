/*
 * Declares the "task_print_basic" task, whose Completed takes only PrintBasicTaskDetails and
 * passes them on to the base EventingTask.Completed.
 */
namespace Taldevia.PCL.Eventing.EventingTasks
{
    internal sealed class PrintBasicTask : EventingTask
    {
        public PrintBasicTask(EventContext eventContext = null)
            : base("task", "task_print_basic", eventContext)
        {
        }

        public CompletionEvent Completed(string taskResult, PrintBasicTaskDetails details)
        {
            return base.Completed(taskResult, details);
        }
    }
}
