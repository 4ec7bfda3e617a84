namespace Taldevia.PCL.Eventing.EventingObjects
{
    /// <summary>An 'object' for TALDEVIA eventing specific to a HTML "tile" element on the app.</summary>
    internal sealed class EventingTile : EventingObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventingTile"/> class.
        /// </summary>
        /// <param name="objectLabel">The object label designating the object being acted upon.</param>
        /// <param name="details">The details of the object being acted upon.</param>
        public EventingTile(string objectLabel, EventDetails details = null) : base(objectLabel, "tile", details)
        {
        }
    }
}
