using Taldevia.PCL.Eventing.EventingObjects;

namespace Taldevia.PCL.Eventing.EventingActors
{
    /// <summary>An 'actor' for TALDEVIA eventing that describes an action taken on an application by the device.</summary>
    internal static class EventingDevice
    {
        /// <summary>Creates a 'device displayed url' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="url">The object of the Event, embodied as an EventingUrl instance.</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <returns>An eventing event object that describes the event 'device displayed url'.</returns>
        public static EventingEvent Displayed(EventingUrl url, EventContext context = null)
        {
            return new EventingEvent(ActorDevice, ActionDisplayed, url, context);
        }


        /// <summary>
        /// These strings are written into each recorded event, so renaming them alters the stored
        /// data.
        /// </summary>
        private const string ActionDisplayed = "displayed";
        private const string ActorDevice = "device";
    }
}
