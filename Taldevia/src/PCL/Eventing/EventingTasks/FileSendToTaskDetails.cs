using System.Collections.Generic;
using System.Globalization;

namespace Taldevia.PCL.Eventing.EventingTasks
{
    /// <summary>
    /// Defines the details object created with a FileSendToTaskDetails.
    /// </summary>
    internal sealed class FileSendToTaskDetails : EventDetails
    {
        // ReSharper disable once InconsistentNaming
        private const string SchemaNameAndVersion = "app_event_task_file_sendto/1.0.0";

        /// <summary>
        /// Initializes a new instance of the FileSendToTaskDetails class.
        /// </summary>
        /// <param name="other">The FileSendToTaskDetails object to be copied to this one.</param>
        public FileSendToTaskDetails(FileSendToTaskDetails other)
            : base(other)
        {
        }

        /// <summary>
        /// Initializes a new instance of the FileSendToTaskDetails class.
        /// </summary>
        /// <param name="shortcut">The name of the shortcut used, if any.</param>
        /// <param name="shortcutVariance">If a shortcut is used, the variance on the shortcut.</param>
        /// <param name="mimeType">The MIME type of the output file.</param>
        /// <param name="destination">The destination of the output file.</param>
        /// <param name="pages">The number of pages of the output file.</param>
        public FileSendToTaskDetails(Shortcut shortcut, ShortcutVariance shortcutVariance, MimeType mimeType,
            Destination destination, int pages)
        {
            this.Dictionary.Add("scan_sendto_destination", destination.ToSchemaString());
            this.Dictionary.Add("scan_sendto_mimetype", mimeType.ToSchemaString());
            // Formatted with the invariant culture, so the page count is the same on every locale.
            this.Dictionary.Add("scan_sendto_pages", pages.ToString(CultureInfo.InvariantCulture));
            this.Dictionary.Add("scan_sendto_shortcut", shortcut.ToSchemaString());
            this.Dictionary.Add("scan_sendto_shortcut_variance", shortcutVariance.ToSchemaString());
            Dictionary.Add("schema", SchemaNameAndVersion);
        }

        /// <summary>
        /// Gets a list of default destinations for eventing.
        /// </summary>
        public enum Destination
        {
            /// <summary>
            /// Unknown is 0, so default(Destination) serializes as unknown.
            /// </summary>
            Unknown = 0,
            Folder,
            EmailMapi,
            EmailSmtp,
            CloudGoogleDrive,
            CloudDropBox,
            CloudBox,
            CloudOneDrive
        }

        /// <summary>
        /// Gets a list of default MIME types for eventing.
        /// </summary>
        public enum MimeType
        {
            /// <summary>
            /// Unknown is 0, so default(MimeType) is Unknown.
            /// </summary>
            Unknown = 0,
            ApplicationPdf,
            ApplicationPdfSearchable,
            ImageJpg,
            ImageBmp,
            ImageTiff,
            ImagePng,
            ApplicationRtf,
            TextUnicode,
            TextAnsi,
            TextUtf8
        }

        /// <summary>
        /// Gets a list of default shortcuts for eventing.
        /// </summary>
        public enum Shortcut
        {
            /// <summary>
            /// Unknown is 0, so default(Shortcut) is Unknown.
            /// </summary>
            Unknown = 0,
            SavePdf,
            SaveJpg,
            SaveText,
            EmailPdf,
            EmailJpg,
            SendCloud,
            EveryDayScan,
            User
        }

        /// <summary>
        /// Gets a list of default shortcut variants (modifications) for eventing.
        /// </summary>
        public enum ShortcutVariance
        {
            /// <summary>
            /// Unknown is 0, so default(ShortcutVariance) is Unknown.
            /// </summary>
            Unknown = 0,
            Modified,
            ModifiedOneOff,
            Original,
            OriginalOneOff,
            User,
            UserOneOff
        }
    }
}
