using System;
using System.Text.RegularExpressions;

namespace Taldevia.PCL.Eventing.EventingObjects
{
    /// <summary>An 'object' for TALDEVIA eventing specific to a HTML "hyperlink" element on the app.</summary>
    internal sealed class EventingHyperlink : EventingObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventingHyperlink"/> class.
        /// </summary>
        /// <param name="objectLabel">The object label designating the object being acted upon.</param>
        /// <param name="details">The details of the object being acted upon.</param>
        /// <exception cref="System.ArgumentException">
        /// Thrown if <paramref name="objectLabel"/> does not match the required format.
        /// </exception>
        public EventingHyperlink(string objectLabel, EventDetails details = null) : base(objectLabel, "hyperlink", details)
        {
            // The base constructor has already stored the label before this check, so a null label
            // reaches IsMatch, which throws ArgumentNullException rather than ArgumentException.
            if (!RegexValidLabel.IsMatch(objectLabel))
            {
                throw new ArgumentException("objectLabel is not formatted correctly. Must be of form [/<Flow>.flow][/<ScreenPath>]/<ScreenName>[-<Mode>]#url_<ControlName>", nameof(objectLabel));
            }
        }


        private const RegexOptions RegexOpts = RegexOptions.ECMAScript;
        /// <summary>
        /// ECMAScript mode limits \w to ASCII letters, digits and underscore; each name segment
        /// must start and end with a letter or digit, so "/Home#url_Go" matches but "/_Home#url_Go"
        /// does not.
        /// </summary>
        private static readonly Regex RegexValidLabel = new Regex(@"^(/[A-Za-z0-9](\w*[A-Za-z0-9])?\.flow)?(/[A-Za-z0-9](\w*[A-Za-z0-9])?(/[A-Za-z0-9](\w*[A-Za-z0-9])?)*)?/[A-Za-z0-9](\w*[A-Za-z0-9])?(-[A-Za-z0-9]+)?(#url_[A-Za-z0-9]([-\w]*[A-Za-z0-9])?)$", RegexOpts);
    }
}
