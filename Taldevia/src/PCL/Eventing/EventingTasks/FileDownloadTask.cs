using System.Text.RegularExpressions;
using Taldevia.PCL.Common;
using Taldevia.PCL.Properties;

namespace Taldevia.PCL.Eventing.EventingTasks
{
    /// <summary>
    /// Defines the details object created with a FileDownloadTask.
    /// </summary>
    /// <remarks>
    /// EventContext should include the following data:
    /// local.download_url: URL from which file is being downloaded.
    /// local.download_app: application requesting the download
    /// local.download_size: size of file (in MB) being downloaded
    /// local.timeout_seconds: length of attempt 
    /// local.retry_number: what attempt 
    /// local.prev_unsuccessful_outcome: what went wrong with our previous attempt 
    /// </remarks>
    internal sealed class FileDownloadTaskDetails : EventDetails
    {
        // schema references the spec name and version
        private const string SchemaNameAndVersion = "app_event_task_file_download/1.0.0";
        /// <summary>
        /// Declared but not used in this class.
        /// </summary>
        private static readonly Regex InstallVersionRegex = new Regex(@"^[0-9]+\.[0-9]+\.[0-9]+(\.[0-9]+)?$");

        /// <summary>
        /// A size of 0 is written as "0" when the caller supplies none.
        /// </summary>
        public FileDownloadTaskDetails(string downloadName, string downloadUrl, double downloadSize = 0)
        {
            this.Dictionary.Add("download_name", downloadName);
            this.Dictionary.Add("download_url", downloadUrl);
            // Formatted with the current culture, so the decimal separator depends on the machine.
            this.Dictionary.Add("download_size", downloadSize.ToString());
            Dictionary.Add("schema", SchemaNameAndVersion);
        }
    }

    /// <summary>
    /// Describes a task that downloads a file.
    /// </summary>
    internal sealed class FileDownloadTask : EventingTask
    {
        public FileDownloadTask(EventContext eventContext = null)
            : base("task", "task_file_download", eventContext)
        {
        }

        /// <summary>
        /// Behaves the same as the base method.
        /// </summary>
        public override EventingEvent Initiated()
        {
            return base.Initiated();
        }

        /// <summary>
        /// Narrows the details to the download type.
        /// </summary>
        public CompletionEvent Completed(string taskResult, FileDownloadTaskDetails details)
        {
            return base.Completed(taskResult, details);
        }
    }
}
