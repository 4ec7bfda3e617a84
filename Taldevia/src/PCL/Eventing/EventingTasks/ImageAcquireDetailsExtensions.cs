/*
 * Maps each ImageAcquireTaskDetails enum to its lowercase schema text. Any value outside the
 * declared members throws ArgumentOutOfRangeException, with the value in a formatted resource
 * message.
 */
using System;

namespace Taldevia.PCL.Eventing.EventingTasks
{
	using Properties;

    internal static class ImageAcquireDetailsExtensions
	{
		/// <summary>
		/// ItemType has three members. Unknown, the enum's default, gives "unknown" rather than
		/// throwing.
		/// </summary>
		internal static string ToSchemaString(this ImageAcquireTaskDetails.ItemType value)
		{
			switch (value)
			{
				case ImageAcquireTaskDetails.ItemType.Unknown:
					return "unknown";
				case ImageAcquireTaskDetails.ItemType.Document:
					return "document";
				case ImageAcquireTaskDetails.ItemType.Photo:
					return "photo";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}
        /// <summary>
        /// Covers only the five formats this enum declares, a subset of the scan acquire MIME
        /// cases. Shared members give the same text, e.g. ImageJpg gives "image/jpg".
        /// </summary>
        internal static string ToSchemaString(this ImageAcquireTaskDetails.MimeType value)
        {
            switch (value)
            {
                case ImageAcquireTaskDetails.MimeType.Unknown:
                    return "unknown";
                case ImageAcquireTaskDetails.MimeType.ApplicationPdf:
                    return "application/pdf";
                case ImageAcquireTaskDetails.MimeType.ImageJpg:
                    return "image/jpg";
                case ImageAcquireTaskDetails.MimeType.ImageBmp:
                    return "image/bmp";
                case ImageAcquireTaskDetails.MimeType.ImageTiff:
                    return "image/tiff";
                case ImageAcquireTaskDetails.MimeType.ImagePng:
                    return "image/png";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }

        /// <summary>
        /// Unlike ScanAcquireTaskDetails.Source, this enum has no scanner values, so only three
        /// strings can come out.
        /// </summary>
        internal static string ToSchemaString(this ImageAcquireTaskDetails.Source value)
        {
            switch (value)
            {
                case ImageAcquireTaskDetails.Source.Unknown:
                    return "unknown";
                case ImageAcquireTaskDetails.Source.Camera:
                    return "camera";
                case ImageAcquireTaskDetails.Source.File:
                    return "file";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }
    }
}
