/*
 * Maps an encoding scheme to the suffix appended to a media subtype.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Taldevia.PCL.Core.RestApi.Media
{
	static class EncodingSchemeExtensions
	{
		[SuppressMessage("internal", "CA1308:NormalizeStringsToUppercase", Justification = "Per HTTP spec")]
		internal static string ToMediaSubtype(this EncodingScheme encodingScheme)
		{
			switch (encodingScheme)
			{
				case EncodingScheme.None:
					// No encoding adds nothing, so the subtype stays unchanged.
					return "";
				case EncodingScheme.Base64:
					return ".b64";
				// Any value without a case throws, so a new EncodingScheme member needs a case
				// here.
				default:
					throw new ArgumentOutOfRangeException(nameof(encodingScheme),
						string.Format(Properties.Resources.InternalErrorUnrecognizedValueArg1, encodingScheme));
			}
		}
	}
}
