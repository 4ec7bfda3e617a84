/*
 * Builds the print event dictionary under "print_basic_" keys plus "schema". Four enums become
 * text via PrintBasicTaskDetailsExtensions, and the page count is written with the invariant
 * culture.
 */
using System.Globalization;

namespace Taldevia.PCL.Eventing.EventingTasks
{
	using Core.Serialization;
	using Properties;

    internal sealed class PrintBasicTaskDetails : EventDetails
    {
		private const string SchemaNameAndVersion = "app_event_task_print_basic/1.0.0";

        public enum SubsystemType
        {
            Unknown,
            Native,
            Ipp,
        }

        public enum SourceItemType
        {
            Unknown,
            Document,
            PhotoSingle,
            PhotoMulti,
        }

        public enum SourceMimeType
        {
            Unknown,
            ApplicationPdf,
            Image,
        }

        /// <summary>
        /// Member names encode the print size and map to schema text, e.g. Size3P5X5 becomes
        /// "size_3p5x5" and Size9X13Cm becomes "size_9x13_cm".
        /// </summary>
        public enum SourceItemPrintSize
        {
            Unknown,
            Full,
            Size3P5X5,
            Size4X6,
            Size5X7,
            Size8X10,
            Size9X13Cm,
            Size10X15Cm,
            Size13X18Cm,
        }

        public PrintBasicTaskDetails(SubsystemType subsystemType, SourceItemType sourceItemType, SourceMimeType sourceMimeType, SourceItemPrintSize sourceItemPrintSize, string paperSize, int pages) : base()
        {
            Dictionary.Add("print_basic_mimetype", sourceMimeType.ToSchemaString());
            Dictionary.Add("print_basic_pages", pages.ToString(CultureInfo.InvariantCulture));
            // The paper size is stored exactly as passed, with no enum conversion or format check,
            // unlike the other fields.
            Dictionary.Add("print_basic_papersize", paperSize);
            Dictionary.Add("print_basic_size", sourceItemPrintSize.ToSchemaString());
            Dictionary.Add("print_basic_subsystem", subsystemType.ToSchemaString());
            Dictionary.Add("print_basic_type", sourceItemType.ToSchemaString());
            Dictionary.Add("schema", SchemaNameAndVersion);
        }

		/// <summary>
		/// Copies through the base without touching the enum mappings.
		/// </summary>
		public PrintBasicTaskDetails(PrintBasicTaskDetails other) : base(other) {}
	}
}
