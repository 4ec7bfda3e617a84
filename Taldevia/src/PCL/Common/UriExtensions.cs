namespace Taldevia.PCL.Common
{
    using System;

    /// <summary>Helpers for <see cref="Uri"/>.</summary>
    internal static class UriExtensions
    {
        /// <summary>Determine if two URIs represent the same location.
        /// <para/>
        /// NOTE: Determination is simply string comparison and does NOT...
        /// - Access the network
        /// - Follow redirects
        /// - Resolve host names to IP addresses
        /// - Understand equivalence between "http" and "https"
        /// </summary>
        /// <param name="instance">URI on which the extension method was invoked.</param>
        /// <param name="other">URI to which <paramref name="instance"/> will be compared.</param>
        /// <returns>True if URIs are the same (case-insensitive).</returns>
        internal static bool RefersToSameServerAs(this Uri instance, Uri other)
        {
            // Both arguments are checked before ToString is called on them.
            ThrowIf.ParamNull(instance, "instance");
            ThrowIf.ParamNull(other, "other");

            // The whole text is compared, including path and query. Two addresses on one server
            // with different paths therefore return false.
            return string.Equals(instance.ToString(), other.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
