/*
 * Collects an image acquire result into the event dictionary as strings under "image_acquire_"
 * keys, plus a "schema" entry. Enum arguments become text through ImageAcquireDetailsExtensions,
 * and numbers are formatted with the invariant culture.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Taldevia.PCL.Eventing.EventingTasks
{
	using Core.Serialization;
	using Properties;

    internal sealed class ImageAcquireTaskDetails : EventDetails
    {
		private const string SchemaNameAndVersion = "app_event_task_image_acquire/1.0.0";

        public enum ItemType
        {
            Unknown,
            Document,
            Photo,
        }

        public enum Source
        {
            Unknown,
            Camera,
            File,
        }

        public enum MimeType
        {
            Unknown,
            ApplicationPdf,
            ImageJpg,
            ImageBmp,
            ImageTiff,
            ImagePng,
        }

        /// <summary>
        /// An enum value outside its declared members throws from ToSchemaString, so construction
        /// does not finish.
        /// </summary>
        public ImageAcquireTaskDetails(ItemType itemType, float megapixels, Source source, MimeType mimeType, int numPages) : base()
        {
            Dictionary.Add("image_acquire_itemtype", itemType.ToSchemaString());
            // Invariant culture keeps the decimal separator a dot in every locale; 2.45 becomes
            // "2.5".
            Dictionary.Add("image_acquire_megapixels", megapixels.ToString("0.0", CultureInfo.InvariantCulture));
            Dictionary.Add("image_acquire_mimetype", mimeType.ToSchemaString());
            // Invariant formatting keeps the sign and digits independent of the current locale,
            // e.g. 12 becomes "12".
            Dictionary.Add("image_acquire_pages", numPages.ToString(CultureInfo.InvariantCulture));
            Dictionary.Add("image_acquire_source", source.ToSchemaString());
            Dictionary.Add("schema", SchemaNameAndVersion);
        }

		/// <summary>
		/// Copies through the base; no enum conversion runs again.
		/// </summary>
		public ImageAcquireTaskDetails(ImageAcquireTaskDetails other) : base(other) {}
    }
}
