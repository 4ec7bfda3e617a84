namespace Taldevia.PCL.Eventing.EventingObjects
{
    /// <summary>An 'object' for TALDEVIA eventing specific to a HTML "screen" element on the app.</summary>
    internal sealed class EventingScreen : EventingObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventingScreen"/> class.
        /// </summary>
        /// <param name="objectLabel">The object label designating the object being acted upon.</param>
        /// <param name="details">The details of the object being acted upon.</param>
        public EventingScreen(string objectLabel, EventDetails details = null) : base(objectLabel, "screen", details)
        {
        }
    }
}
