/*
 * Maps a message format to the lowercase media type sent over HTTP.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Taldevia.PCL.Core.RestApi.Media
{
	static class FormatTypeExtensions
	{
		[SuppressMessage("internal", "CA1308:NormalizeStringsToUppercase", Justification = "Per HTTP spec")]
		internal static string ToMediaType(this MessageFormat messageFormat)
		{
			switch (messageFormat)
			{
				case MessageFormat.Json:
					return "application/json";
				case MessageFormat.Plain:
					return "text/plain";
				case MessageFormat.Xml:
					return "text/xml";
				// Unlisted formats throw instead of falling back to a default media type, so each
				// new MessageFormat member needs its own case here.
				default:
					throw new ArgumentOutOfRangeException(nameof(messageFormat),
						string.Format(Properties.Resources.InternalErrorUnrecognizedValueArg1, messageFormat));
			}
		}
	}
}
