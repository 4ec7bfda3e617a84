namespace Taldevia.PCL.Eventing.EventingObjects
{
    /// <summary>An 'object' for TALDEVIA eventing specific to a HTML "button" element on the app.</summary>
    internal sealed class EventingButton : EventingObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventingButton"/> class.
        /// </summary>
        /// <param name="objectLabel">The object label designating the object being acted upon.</param>
        /// <param name="details">The details of the object being acted upon.</param>
        public EventingButton(string objectLabel, EventDetails details = null) : base(objectLabel, "button", details)
        {
        }
    }
}
