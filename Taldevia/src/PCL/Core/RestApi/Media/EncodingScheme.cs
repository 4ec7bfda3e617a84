namespace Taldevia.PCL.Core.RestApi.Media
{
    /// <summary>
    /// The encoding scheme used for messages.
    /// </summary>
    internal enum EncodingScheme
    {
        /// <summary>
        /// None is 0, the default for an unset field, while the API methods default to Base64.
        /// </summary>
        None,
        Base64
    }
}
