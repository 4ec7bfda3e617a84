/*
 * Maps each ScanAcquireTaskDetails enum to the lowercase text stored in the scan acquire event
 * dictionary, with one switch per enum. Every method returns "unknown" for Unknown. Every method
 * also throws ArgumentOutOfRangeException for anything not listed, with a resource message
 * formatted with the value. The switches match by member, so reordering an enum does not change
 * its text, but renaming a string here changes what the event records.
 */
using System;

namespace Taldevia.PCL.Eventing.EventingTasks
{
	using Properties;

    internal static class ScanAcquireDetailExtensions
	{
		/// <summary>
		/// Case order here differs from the enum's declaration order, which is harmless because
		/// each case names its member. Two members use shortened forms: BlackAndWhite gives
		/// "blackwhite" and Grayscale gives "gray".
		/// </summary>
		internal static string ToSchemaString(this ScanAcquireTaskDetails.ColorMode value)
		{
			switch (value)
			{
                case ScanAcquireTaskDetails.ColorMode.Unknown:
                    return "unknown";
                case ScanAcquireTaskDetails.ColorMode.Auto:
                    return "auto";
                case ScanAcquireTaskDetails.ColorMode.BlackAndWhite:
                    return "blackwhite";
                case ScanAcquireTaskDetails.ColorMode.Color:
                    return "color";
                case ScanAcquireTaskDetails.ColorMode.Grayscale:
                    return "gray";
                case ScanAcquireTaskDetails.ColorMode.Halftone:
                    return "halftone";
                default:
                    // Values with no declared member end here, e.g. (ColorMode)6, one past Auto.
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}

		/// <summary>
		/// Same three strings as the image acquire ItemType mapping.
		/// </summary>
		internal static string ToSchemaString(this ScanAcquireTaskDetails.ItemType value)
		{
			switch (value)
			{
                case ScanAcquireTaskDetails.ItemType.Unknown:
                    return "unknown";
                case ScanAcquireTaskDetails.ItemType.Document:
                    return "document";
                case ScanAcquireTaskDetails.ItemType.Photo:
                    return "photo";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}

		/// <summary>
		/// Eleven cases with the same members and strings as the FileSendToTaskDetails.MimeType
		/// mapping, including "application/rtf" and the three text encodings.
		/// </summary>
		internal static string ToSchemaString(this ScanAcquireTaskDetails.MimeType value)
		{
			switch (value)
			{
                case ScanAcquireTaskDetails.MimeType.Unknown:
                    return "unknown";
                case ScanAcquireTaskDetails.MimeType.ApplicationPdf:
                    return "application/pdf";
                case ScanAcquireTaskDetails.MimeType.ApplicationPdfSearchable:
                    return "application/pdfsearchable";
                case ScanAcquireTaskDetails.MimeType.ImageJpg:
                    return "image/jpg";
                case ScanAcquireTaskDetails.MimeType.ImageBmp:
                    return "image/bmp";
                case ScanAcquireTaskDetails.MimeType.ImageTiff:
                    return "image/tiff";
                case ScanAcquireTaskDetails.MimeType.ImagePng:
                    return "image/png";
                case ScanAcquireTaskDetails.MimeType.ApplicationRtf:
                    return "application/rtf";
                case ScanAcquireTaskDetails.MimeType.TextUnicode:
                    return "text/unicode";
                case ScanAcquireTaskDetails.MimeType.TextAnsi:
                    return "text/ansi";
                case ScanAcquireTaskDetails.MimeType.TextUtf8:
                    return "text/utf8";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}

		/// <summary>
		/// Multi-word members are joined without separators, e.g. EntireArea gives "entirearea" and
		/// ExtraLong gives "extralong". The photo sizes keep an underscore, e.g. Size4X6 gives
		/// "size_4x6".
		/// </summary>
		internal static string ToSchemaString(this ScanAcquireTaskDetails.PageSize value)
		{
			switch (value)
			{
				case ScanAcquireTaskDetails.PageSize.Unknown:
					return "unknown";
				case ScanAcquireTaskDetails.PageSize.Auto:
					return "auto";
				case ScanAcquireTaskDetails.PageSize.Snap:
					return "snap";
				case ScanAcquireTaskDetails.PageSize.EntireArea:
					return "entirearea";
				case ScanAcquireTaskDetails.PageSize.Letter:
					return "letter";
				case ScanAcquireTaskDetails.PageSize.Legal:
					return "legal";
				case ScanAcquireTaskDetails.PageSize.Long:
					return "long";
				case ScanAcquireTaskDetails.PageSize.ExtraLong:
					return "extralong";
				case ScanAcquireTaskDetails.PageSize.Custom:
					return "custom";
				case ScanAcquireTaskDetails.PageSize.A4:
					return "a4";
				case ScanAcquireTaskDetails.PageSize.Size4X6:
					return "size_4x6";
				case ScanAcquireTaskDetails.PageSize.Size5X7:
					return "size_5x7";
				case ScanAcquireTaskDetails.PageSize.Size8X10:
					return "size_8x10";
                // An undefined page size such as (PageSize)13, one past Size8X10, throws here.
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}

		/// <summary>
		/// Each member yields "dpi_" followed by its number, e.g. Dpi1200 gives "dpi_1200". The
		/// text is written out per case, not computed from the enum's position, so adding a
		/// resolution needs both an enum member and a case.
		/// </summary>
		internal static string ToSchemaString(this ScanAcquireTaskDetails.Resolution value)
		{
			switch (value)
			{
				case ScanAcquireTaskDetails.Resolution.Unknown:
					return "unknown";
				case ScanAcquireTaskDetails.Resolution.Dpi75:
					return "dpi_75";
				case ScanAcquireTaskDetails.Resolution.Dpi100:
					return "dpi_100";
				case ScanAcquireTaskDetails.Resolution.Dpi150:
					return "dpi_150";
				case ScanAcquireTaskDetails.Resolution.Dpi200:
					return "dpi_200";
				case ScanAcquireTaskDetails.Resolution.Dpi240:
					return "dpi_240";
				case ScanAcquireTaskDetails.Resolution.Dpi300:
					return "dpi_300";
				case ScanAcquireTaskDetails.Resolution.Dpi400:
					return "dpi_400";
				case ScanAcquireTaskDetails.Resolution.Dpi500:
					return "dpi_500";
				case ScanAcquireTaskDetails.Resolution.Dpi600:
					return "dpi_600";
				case ScanAcquireTaskDetails.Resolution.Dpi1200:
					return "dpi_1200";
				case ScanAcquireTaskDetails.Resolution.Dpi2400:
					return "dpi_2400";
				case ScanAcquireTaskDetails.Resolution.Dpi4800:
					return "dpi_4800";
                // An undefined resolution such as (Resolution)13, one past Dpi4800, ends here and
                // throws.
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}

		/// <summary>
		/// Same nine strings as the FileSendToTaskDetails.Shortcut mapping, so the two stay
		/// consistent only when edited together.
		/// </summary>
		internal static string ToSchemaString(this ScanAcquireTaskDetails.Shortcut value)
		{
			switch (value)
			{
				case ScanAcquireTaskDetails.Shortcut.Unknown:
					return "unknown";
				case ScanAcquireTaskDetails.Shortcut.SavePdf:
					return "save_pdf";
				case ScanAcquireTaskDetails.Shortcut.SaveJpg:
					return "save_jpg";
				case ScanAcquireTaskDetails.Shortcut.SaveText:
					return "save_text";
				case ScanAcquireTaskDetails.Shortcut.EmailPdf:
					return "email_pdf";
				case ScanAcquireTaskDetails.Shortcut.EmailJpg:
					return "email_jpg";
				case ScanAcquireTaskDetails.Shortcut.SendCloud:
					return "send_cloud";
				case ScanAcquireTaskDetails.Shortcut.EveryDayScan:
					return "every_day_scan";
				case ScanAcquireTaskDetails.Shortcut.User:
					return "user";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}

		/// <summary>
		/// There are three base variances, each with a OneOff form that carries the "_one_off"
		/// suffix, e.g. OriginalOneOff gives "original_one_off".
		/// </summary>
		internal static string ToSchemaString(this ScanAcquireTaskDetails.ShortcutVariance value)
		{
			switch (value)
			{
				case ScanAcquireTaskDetails.ShortcutVariance.Unknown:
					return "unknown";
                case ScanAcquireTaskDetails.ShortcutVariance.Modified:
                    return "modified";
				case ScanAcquireTaskDetails.ShortcutVariance.ModifiedOneOff:
					return "modified_one_off";
				case ScanAcquireTaskDetails.ShortcutVariance.Original:
					return "original";
				case ScanAcquireTaskDetails.ShortcutVariance.OriginalOneOff:
					return "original_one_off";
				case ScanAcquireTaskDetails.ShortcutVariance.User:
					return "user";
				case ScanAcquireTaskDetails.ShortcutVariance.UserOneOff:
					return "user_one_off";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}

		/// <summary>
		/// The three Adf members share the "adf_" prefix, e.g. AdfDuplexBook gives
		/// "adf_duplex_book", while Flatbed stays a single word.
		/// </summary>
		internal static string ToSchemaString(this ScanAcquireTaskDetails.Source value)
		{
			switch (value)
			{
				case ScanAcquireTaskDetails.Source.Unknown:
					return "unknown";
				case ScanAcquireTaskDetails.Source.Flatbed:
					return "flatbed";
				case ScanAcquireTaskDetails.Source.AdfSimplex:
					return "adf_simplex";
				case ScanAcquireTaskDetails.Source.AdfDuplexBook:
					return "adf_duplex_book";
				case ScanAcquireTaskDetails.Source.AdfDuplexTablet:
					return "adf_duplex_tablet";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}
	}
}
