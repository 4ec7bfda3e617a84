using System;
using System.Text.RegularExpressions;

namespace Taldevia.PCL.Eventing.EventingObjects
{
    /// <summary>An 'object' for TALDEVIA eventing specific to a HTML "url" element on the app.</summary>
    internal sealed class EventingUrl : EventingObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventingUrl"/> class.
        /// </summary>
        /// <param name="objectLabel">The object label designating the object being acted upon.</param>
        /// <param name="details">The details of the object being acted upon.</param>
        /// <exception cref="System.ArgumentException">
        /// Thrown if <paramref name="objectLabel"/> does not match the required format.
        /// </exception>
        public EventingUrl(string objectLabel, EventDetails details = null) : base(objectLabel, "url", details)
        {
            // This check runs after the base constructor, so the label is already stored when an
            // invalid one throws.
            if (!IsValidLabel(objectLabel))
            {
                throw new ArgumentException("Object label must be of form ^(file|https?)://[^?]+$", nameof(objectLabel));
            }
        }

        private static bool IsValidLabel(string label)
        {
            return ValidLabel.IsMatch(label);
        }

        private const RegexOptions RegexOpts = RegexOptions.None;
        private static readonly Regex ValidLabel = new Regex(@"(?i)\A(file|https?)://[^?]+\z", RegexOpts);
    }
}
