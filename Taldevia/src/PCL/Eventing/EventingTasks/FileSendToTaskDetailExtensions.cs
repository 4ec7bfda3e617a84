/*
 * Turns each FileSendToTaskDetails enum value into the fixed lowercase text used for the schema,
 * with one switch per enum. Unknown maps to "unknown" in all four methods, so a default enum value
 * still yields text rather than an error. Any value outside the declared members, such as a cast
 * integer, reaches the default branch and throws ArgumentOutOfRangeException. Its message formats
 * the resource string with that value.
 */
using System;

namespace Taldevia.PCL.Eventing.EventingTasks
{
	using Properties;

    internal static class FileSendToTaskDetailExtensions
	{
		/// <summary>
		/// Destination values map by name. The cloud services share the "cloud_" prefix and the two
		/// mail paths share the "email_" prefix, e.g. CloudOneDrive gives "cloud_onedrive".
		/// </summary>
		internal static string ToSchemaString(this FileSendToTaskDetails.Destination value)
		{
			switch (value)
			{
				case FileSendToTaskDetails.Destination.Unknown:
					return "unknown";
				case FileSendToTaskDetails.Destination.Folder:
					return "folder";
				case FileSendToTaskDetails.Destination.EmailMapi:
					return "email_mapi";
				case FileSendToTaskDetails.Destination.EmailSmtp:
					return "email_smtp";
				case FileSendToTaskDetails.Destination.CloudGoogleDrive:
					return "cloud_googledrive";
				case FileSendToTaskDetails.Destination.CloudDropBox:
					return "cloud_dropbox";
				case FileSendToTaskDetails.Destination.CloudBox:
					return "cloud_box";
				case FileSendToTaskDetails.Destination.CloudOneDrive:
					return "cloud_onedrive";
                default:
					// A value cast from an undefined integer, e.g. (Destination)42, lands here.
					// Formatting an undefined enum value yields its number, so the message carries
					// "42".
					throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}

		/// <summary>
		/// MimeType text is written as type/subtype and returned verbatim. So
		/// "application/pdfsearchable" and the three text encodings are exactly the strings this
		/// mapping emits and are not rewritten to other media type names.
		/// </summary>
		internal static string ToSchemaString(this FileSendToTaskDetails.MimeType value)
		{
			switch (value)
			{
				case FileSendToTaskDetails.MimeType.Unknown:
					return "unknown";
				case FileSendToTaskDetails.MimeType.ApplicationPdf:
					return "application/pdf";
				case FileSendToTaskDetails.MimeType.ApplicationPdfSearchable:
					return "application/pdfsearchable";
				case FileSendToTaskDetails.MimeType.ImageJpg:
					return "image/jpg";
				case FileSendToTaskDetails.MimeType.ImageBmp:
					return "image/bmp";
				case FileSendToTaskDetails.MimeType.ImageTiff:
					return "image/tiff";
				case FileSendToTaskDetails.MimeType.ImagePng:
					return "image/png";
				case FileSendToTaskDetails.MimeType.ApplicationRtf:
					return "application/rtf";
				case FileSendToTaskDetails.MimeType.TextUnicode:
					return "text/unicode";
				case FileSendToTaskDetails.MimeType.TextAnsi:
					return "text/ansi";
				case FileSendToTaskDetails.MimeType.TextUtf8:
					return "text/utf8";
                default:
					throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}

		/// <summary>
		/// Shortcut strings match those of the ScanAcquireTaskDetails.Shortcut mapping case for
		/// case, e.g. EveryDayScan gives "every_day_scan" in both, so the two stay in step only if
		/// edited together.
		/// </summary>
		internal static string ToSchemaString(this FileSendToTaskDetails.Shortcut value)
		{
			switch (value)
			{
				case FileSendToTaskDetails.Shortcut.Unknown:
					return "unknown";
				case FileSendToTaskDetails.Shortcut.SavePdf:
					return "save_pdf";
				case FileSendToTaskDetails.Shortcut.SaveJpg:
					return "save_jpg";
				case FileSendToTaskDetails.Shortcut.SaveText:
					return "save_text";
				case FileSendToTaskDetails.Shortcut.EmailPdf:
					return "email_pdf";
				case FileSendToTaskDetails.Shortcut.EmailJpg:
					return "email_jpg";
				case FileSendToTaskDetails.Shortcut.SendCloud:
					return "send_cloud";
				case FileSendToTaskDetails.Shortcut.EveryDayScan:
					return "every_day_scan";
				case FileSendToTaskDetails.Shortcut.User:
					return "user";
                default:
					throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}

		/// <summary>
		/// Each OneOff member adds the "_one_off" suffix to its base string, e.g. ModifiedOneOff
		/// gives "modified_one_off". User and UserOneOff follow the same pattern.
		/// </summary>
		internal static string ToSchemaString(this FileSendToTaskDetails.ShortcutVariance value)
		{
			switch (value)
			{
				case FileSendToTaskDetails.ShortcutVariance.Unknown:
					return "unknown";
				case FileSendToTaskDetails.ShortcutVariance.Modified:
					return "modified";
				case FileSendToTaskDetails.ShortcutVariance.ModifiedOneOff:
					return "modified_one_off";
				case FileSendToTaskDetails.ShortcutVariance.Original:
					return "original";
				case FileSendToTaskDetails.ShortcutVariance.OriginalOneOff:
					return "original_one_off";
				case FileSendToTaskDetails.ShortcutVariance.User:
					return "user";
				case FileSendToTaskDetails.ShortcutVariance.UserOneOff:
					return "user_one_off";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}
	}
}
