/*
 * Turns outgoing message content into the string form sent to the service: text either passes
 * through unchanged or becomes Base64, and raw bytes always become Base64. Text is first turned
 * into UTF-8 bytes, so both overloads share one Base64 path.
 */
using System;
using System.Globalization;
using System.Text;
using Taldevia.PCL.Properties;

namespace Taldevia.PCL.Core.RestApi.Media
{
    internal static class MessageEncoder
    {
        internal static string EncodeMessage(EncodingScheme encodingScheme, string text)
        {
            switch (encodingScheme)
            {
                case EncodingScheme.None: return text;
                case EncodingScheme.Base64: return EncodeBase64(text);
                default: throw new ArgumentOutOfRangeException(
                    "encodingScheme", string.Format(Resources.InternalErrorUnrecognizedValueArg1, encodingScheme));
            }
        }

        public static string EncodeMessage(EncodingScheme encodingScheme, byte[] data)
        {
            switch (encodingScheme)
            {
                // Bytes have no plain-text form, so None is rejected here even though the text
                // overload accepts it.
                case EncodingScheme.None: throw new ArgumentOutOfRangeException(
                    "encodingScheme", string.Format(
                        CultureInfo.CurrentCulture, Resources.Arg1IsNotValidEncodingScheme, EncodingScheme.None));
                case EncodingScheme.Base64: return EncodeBase64(data);
                default: throw new ArgumentOutOfRangeException(
                    "encodingScheme", string.Format(Resources.InternalErrorUnrecognizedValueArg1, encodingScheme));
            }
        }

        private static string EncodeBase64(string text)
        {
            // Example: "hé" becomes the UTF-8 bytes 68 C3 A9, which encode to "aMOp".
            return EncodeBase64(Encoding.UTF8.GetBytes(text));
        }

        private static string EncodeBase64(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }
    }
}
