/*
 * Maps each PrintBasicTaskDetails enum to its schema text. Unknown gives "unknown" in every
 * method, and any undefined value throws ArgumentOutOfRangeException with a resource message
 * formatted with that value.
 */
using System;

namespace Taldevia.PCL.Eventing.EventingTasks
{
	using Properties;

    internal static class PrintBasicTaskDetailsExtensions
	{
		/// <summary>
		/// Returns one of three strings. An integer cast to this enum beyond Ipp, e.g. 3, reaches
		/// the default and throws.
		/// </summary>
		internal static string ToSchemaString(this PrintBasicTaskDetails.SubsystemType value)
		{
			switch (value)
			{
                case PrintBasicTaskDetails.SubsystemType.Unknown:
                    return "unknown";
                case PrintBasicTaskDetails.SubsystemType.Native:
                    return "native";
                case PrintBasicTaskDetails.SubsystemType.Ipp:
                    return "ipp";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}

		/// <summary>
		/// The photo members share a "photo/" prefix, single or multi, while Document stays a bare
		/// word.
		/// </summary>
		internal static string ToSchemaString(this PrintBasicTaskDetails.SourceItemType value)
		{
			switch (value)
			{
                case PrintBasicTaskDetails.SourceItemType.Unknown:
                    return "unknown";
                case PrintBasicTaskDetails.SourceItemType.Document:
                    return "document";
                case PrintBasicTaskDetails.SourceItemType.PhotoSingle:
                    return "photo/single";
                case PrintBasicTaskDetails.SourceItemType.PhotoMulti:
                    return "photo/multi";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}

		internal static string ToSchemaString(this PrintBasicTaskDetails.SourceMimeType value)
		{
			switch (value)
			{
                case PrintBasicTaskDetails.SourceMimeType.Unknown:
                    return "unknown";
                case PrintBasicTaskDetails.SourceMimeType.ApplicationPdf:
                    return "application/pdf";
                case PrintBasicTaskDetails.SourceMimeType.Image:
                    return "image/*";
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}

		/// <summary>
		/// The text keeps the digits of the member name, lowercased, and the Cm members add an
		/// "_cm" suffix, e.g. Size10X15Cm gives "size_10x15_cm". Full and Unknown have no size
		/// prefix.
		/// </summary>
		internal static string ToSchemaString(this PrintBasicTaskDetails.SourceItemPrintSize value)
		{
			switch (value)
			{
                case PrintBasicTaskDetails.SourceItemPrintSize.Unknown:
                    return "unknown";
                case PrintBasicTaskDetails.SourceItemPrintSize.Full:
                    return "full";
                case PrintBasicTaskDetails.SourceItemPrintSize.Size3P5X5:
                    return "size_3p5x5";
                case PrintBasicTaskDetails.SourceItemPrintSize.Size4X6:
                    return "size_4x6";
                case PrintBasicTaskDetails.SourceItemPrintSize.Size5X7:
                    return "size_5x7";
                case PrintBasicTaskDetails.SourceItemPrintSize.Size8X10:
                    return "size_8x10";
                case PrintBasicTaskDetails.SourceItemPrintSize.Size9X13Cm:
                    return "size_9x13_cm";
                case PrintBasicTaskDetails.SourceItemPrintSize.Size10X15Cm:
                    return "size_10x15_cm";
                case PrintBasicTaskDetails.SourceItemPrintSize.Size13X18Cm:
                    return "size_13x18_cm";
                default:
                    // Reached only by values with no declared member, since each declared member
                    // has a case above.
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Resources.InternalErrorUnrecognizedValueArg1, value));
            }
		}
    }
}
