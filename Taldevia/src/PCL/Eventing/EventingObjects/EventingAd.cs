namespace Taldevia.PCL.Eventing.EventingObjects
{
    /// <summary>An 'object' for TALDEVIA eventing specific to an Ad on the app.</summary>
    internal sealed class EventingAd : EventingObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventingAd"/> class.
        /// </summary>
        /// <param name="objectLabel">The object label designating the object being acted upon.</param>
        /// <param name="details">The details of the object being acted upon.</param>
        public EventingAd(string objectLabel, AdEventDetails details) : base(objectLabel, "ad", details)
        {
        }
    }
}
