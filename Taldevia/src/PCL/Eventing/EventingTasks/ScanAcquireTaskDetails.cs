/*
 * Flattens a scan acquire result into the event dictionary. Each enum argument becomes schema text
 * through ScanAcquireDetailExtensions, the page count is written with the invariant culture, and
 * the feature flags go in as a nested dictionary. All keys share the "scan_acquire_" prefix except
 * "schema", which carries the fixed name and version.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Taldevia.PCL.Eventing.EventingTasks
{
	using Core.Serialization;
	using Properties;

    internal sealed class ScanAcquireTaskDetails : EventDetails
    {
		private const string SchemaNameAndVersion = "app_event_task_scan_acquire/1.0.0";

        public enum Shortcut
        {
            Unknown,
            SavePdf,
            SaveJpg,
            SaveText,
            EmailPdf,
            EmailJpg,
            SendCloud,
            EveryDayScan,
            User,
        }

        public enum ShortcutVariance
        {
            Unknown,
            Modified,
            ModifiedOneOff,
            Original,
            OriginalOneOff,
            User,
            UserOneOff,
        }

        public enum ItemType
        {
            Unknown,
            Document,
            Photo,
        }

        /// <summary>
        /// Member order sets the integer values, with Unknown as 0 and Dpi4800 as 12, but the
        /// schema text comes from the names through the extension switch.
        /// </summary>
        public enum Resolution
        {
            Unknown,
            Dpi75,
            Dpi100,
            Dpi150,
            Dpi200,
            Dpi240,
            Dpi300,
            Dpi400,
            Dpi500,
            Dpi600,
            Dpi1200,
            Dpi2400,
            Dpi4800,
        }

        public enum ColorMode
        {
            Unknown,
            Color,
            Grayscale,
            Halftone,
            BlackAndWhite,
            Auto,
        }

        public enum PageSize
        {
            Unknown,
            Auto,
            Snap,
            EntireArea,
            Letter,
            Legal,
            Long,
            ExtraLong,
            Custom,
            A4,
            Size4X6,
            Size5X7,
            Size8X10,
        }

        public enum Source
        {
            Unknown,
            Flatbed,
            AdfSimplex,
            AdfDuplexBook,
            AdfDuplexTablet,
        }

        public enum MimeType
        {
            Unknown,
            ApplicationPdf,
            ApplicationPdfSearchable,
            ImageJpg,
            ImageBmp,
            ImageTiff,
            ImagePng,
            ApplicationRtf,
            TextUnicode,
            TextAnsi,
            TextUtf8,
        }

        /// <summary>
        /// Conversions run in the order keys are added. An undefined enum value therefore throws
        /// partway through, after earlier entries are already in the dictionary of the object being
        /// built.
        /// </summary>
        public ScanAcquireTaskDetails(Shortcut shortcut, ShortcutVariance shortcutVariance, ItemType itemType, Resolution resolution, ColorMode colorMode, PageSize pageSize, Source source, MimeType mimeType, IDictionary<string, bool> features, int pages) : base()
        {
            Dictionary.Add("scan_acquire_colormode", colorMode.ToSchemaString());
            // Each flag becomes bool's text, "True" or "False" with a capital letter, e.g. {"x":
            // true} becomes {"x": "True"}. A null features argument makes ToDictionary throw
            // ArgumentNullException.
            Dictionary.Add("scan_acquire_features", new TaldeviaDictionary(features.ToDictionary(p => p.Key, p => p.Value.ToString())));
            Dictionary.Add("scan_acquire_itemtype", itemType.ToSchemaString());
            Dictionary.Add("scan_acquire_mimetype", mimeType.ToSchemaString());
            // Invariant culture keeps the page count's digits and sign independent of the current
            // locale.
            Dictionary.Add("scan_acquire_pages", pages.ToString(CultureInfo.InvariantCulture));
            Dictionary.Add("scan_acquire_pagesize", pageSize.ToSchemaString());
            Dictionary.Add("scan_acquire_resolution", resolution.ToSchemaString());
		    Dictionary.Add("scan_acquire_shortcut", shortcut.ToSchemaString());
            Dictionary.Add("scan_acquire_shortcut_variance", shortcutVariance.ToSchemaString());
		    Dictionary.Add("scan_acquire_source", source.ToSchemaString());
            Dictionary.Add("schema", SchemaNameAndVersion);
        }

		/// <summary>
		/// Copies through the base; the enum mappings and the feature conversion do not run again.
		/// </summary>
		public ScanAcquireTaskDetails(ScanAcquireTaskDetails other) : base(other) {}
    }
}
