using System.Text;
using System;
using System.Security.Cryptography;

namespace Taldevia.PCL.Core.Anonymization
{
    /// <summary>
    /// Turns a GUID into a stable pseudonymous ID: lowercase hex of an HMAC-SHA256 over the GUID's
    /// default string form, always 64 characters. The same key and GUID always give the same ID.
    /// </summary>
    internal static class Biid
    {
        public static string ToBiid(Guid guid)
        {
            // create an HMAC-SHA256 hashing instance using the anonymization key
            using (var hmacSha256 = new HMACSHA256(Encoding.UTF8.GetBytes(
                "BIID_HMAC_KEY_PLACEHOLDER"
            )))
            {
                // create a hash as a hyphen-less hex-string value of the specified guid, and return that
                return BitConverter
                    .ToString(hmacSha256.ComputeHash(Encoding.UTF8.GetBytes(guid.ToString())))
                    .Replace("-", string.Empty)
                    .ToLowerInvariant()
                    ;
            }
        }

        public static string ToBiid(string guid)
        {
            // Throws FormatException for text that is not a GUID; the text is normalized by
            // parsing, so different spellings of one GUID give the same ID.
            return ToBiid(Guid.Parse(guid));
        }
    }
}
