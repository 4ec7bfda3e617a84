namespace Taldevia.PCL.Core.RestApi.Media
{
    /// <summary>
    /// Defines the message format to be used in message bodies.
    /// </summary>
    internal enum MessageFormat
    {
        /// <summary>
        /// Json is 0, so an unset format is Json although the API methods default to Plain.
        /// </summary>
        Json,
        Plain,
        Xml
    }
}
