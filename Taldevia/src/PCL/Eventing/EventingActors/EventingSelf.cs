using Taldevia.PCL.Core.Serialization;

namespace Taldevia.PCL.Eventing.EventingActors
{
    /// <summary>An 'actor' for TALDEVIA eventing that describes an action taken on an application process by itself.</summary>
    internal static class EventingSelf
    {
        /// <summary>Creates a 'the app is activated' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="eventContext">The Event Context embodied as an EventContext instance.</param>
        /// <param name="eventDetails">The details of the event embodied as an EventDetails instance.</param>
        /// <returns>An eventing event object that describes the 'the app is activated' event.</returns>
        public static EventingEvent Activated(EventContext eventContext = null, EventDetails eventDetails = null)
        {
            // Self events act on the application as a whole, so the object label is always empty.
            return new EventingEvent(ActorSelf, "activated", ObjectApp, string.Empty, eventContext, eventDetails);
        }

        /// <summary>Creates a 'the app is resumed' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="eventContext">The Event Context embodied as an EventContext instance.</param>
        /// <param name="eventDetails">The details of the event embodied as an EventDetails instance.</param>
        /// <returns>An eventing event object that describes the 'the app is resumed' event.</returns>
        public static EventingEvent Resumed(EventContext eventContext = null, EventDetails eventDetails = null)
        {
            // Same shape as Activated; only the action text differs.
            return new EventingEvent(ActorSelf, "resumed", ObjectApp, string.Empty, eventContext, eventDetails);
        }

        /// <summary>Creates a 'the app is suspended' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="eventContext">The Event Context embodied as an EventContext instance.</param>
        /// <param name="eventDetails">The details of the event embodied as an EventDetails instance.</param>
        /// <returns>An eventing event object that describes the 'the app is suspended' event.</returns>
        public static EventingEvent Suspended(EventContext eventContext = null, EventDetails eventDetails = null)
        {
            // Suspended and Resumed are separate events, so any pairing of them is left to the
            // caller.
            return new EventingEvent(ActorSelf, "suspended", ObjectApp, string.Empty, eventContext, eventDetails);
        }

        /// <summary>Creates a 'the app is terminated' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="eventContext">The Event Context embodied as an EventContext instance.</param>
        /// <param name="eventDetails">The details of the event embodied as an EventDetails instance.</param>
        /// <returns>An eventing event object that describes the 'the app is terminated' event.</returns>
        public static EventingEvent Terminated(EventContext eventContext = null, EventDetails eventDetails = null)
        {
            // Terminated builds the event only; sending it before the process ends is up to the
            // caller.
            return new EventingEvent(ActorSelf, "terminated", ObjectApp, string.Empty, eventContext, eventDetails);
        }


        /// <summary>
        /// These strings are recorded with each event, so renaming them alters the analytics data.
        /// </summary>
        private const string ActorSelf = "self";
        private const string ObjectApp = "application";
    }
}
