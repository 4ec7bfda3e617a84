namespace Taldevia.PCL.Eventing.EventingObjects
{
    /// <summary>An 'object' for TALDEVIA eventing specific to a HTML "checkbox" element on the app.</summary>
    internal sealed class EventingCheckbox : EventingObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventingCheckbox"/> class.
        /// </summary>
        /// <param name="objectLabel">The object label designating the object being acted upon.</param>
        /// <param name="details">The details of the object being acted upon.</param>
        public EventingCheckbox(string objectLabel, EventDetails details = null) : base(objectLabel, "checkbox", details)
        {
        }
    }
}
