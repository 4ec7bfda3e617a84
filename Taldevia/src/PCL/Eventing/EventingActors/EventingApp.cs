using Taldevia.PCL.Core.Serialization;
using Taldevia.PCL.Eventing.EventingObjects;
using Taldevia.PCL.Eventing.SessionTracker;

namespace Taldevia.PCL.Eventing.EventingActors
{
    /// <summary>An 'actor' for TALDEVIA eventing that describes an action taken on an application by the application.</summary>
    internal static class EventingApp
    {
        /// <summary>Creates a 'app displayed ad' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="ad">The object of the Event, embodied as an EventingAd instance.</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <returns>An eventing event object that describes the event 'app displayed ad'.</returns>
        public static EventingEvent Displayed(EventingAd ad, EventContext context = null)
        {
            // Both Displayed overloads share the same action text and differ only in the object
            // type carried by the eventing object.
            return new EventingEvent(ActorApp, ActionDisplayed, ad, context);
        }

        /// <summary>Creates a 'app displayed screen' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="screen">The object of the Event, embodied as an EventingScreen instance.</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <returns>An eventing event object that describes the event 'app displayed screen'.</returns>
        public static EventingEvent Displayed(EventingScreen screen, EventContext context = null)
        {
            return new EventingEvent(ActorApp, ActionDisplayed, screen, context);
        }

        /// <summary>Creates a 'app expired session' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="onRamp">The method of starting a session (e.g. link, push, natural).</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <param name="details">The details of the event embodied as an EventDetails instance.</param>
        /// <returns>An eventing event object that describes the 'app expired session' event.</returns>
        public static EventingEvent Expired(OnRamp onRamp, EventContext context = null, EventDetails details = null)
        {
            // For session events the object label is the OnRamp enum name from ToString, so
            // renaming an OnRamp member changes the label that is recorded.
            return new EventingEvent(ActorApp, "expired", ObjectSession, onRamp.ToString(), context, details);
        }

        /// <summary>Creates a 'app generated report' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="report">The object of the Event, embodied as a GenericReport instance.</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <returns>An eventing event object that describes the event 'app generated report'.</returns>
        public static EventingEvent Generated(GenericReport report, EventContext context = null)
        {
            // The report itself is passed as the details, and its own ObjectLabel becomes the
            // event's object label; a null report throws NullReferenceException here.
            return new EventingEvent(ActorApp, "generated", "report", report.ObjectLabel, context, report);
        }

        /// <summary>Creates a 'app launched url' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="url">The object of the Event, embodied as an EventingUrl instance.</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <returns>An eventing event object that describes the event 'app launched url'.</returns>
        public static EventingEvent Launched(EventingUrl url, EventContext context = null)
        {
            // The EventingUrl constructor has already checked the label format, so no check is
            // repeated here.
            return new EventingEvent(ActorApp, "launched", url, context);
        }

        /// <summary>Creates a 'app started session' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="onRamp">The method of starting a session (e.g. link, push, natural).</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <param name="details">The details of the event embodied as an EventDetails instance.</param>
        /// <returns>An eventing event object that describes the 'app started session' event.</returns>
        public static EventingEvent Started(OnRamp onRamp, EventContext context = null, EventDetails details = null)
        {
            // Started, Stopped and Expired share the same session object type and differ only in
            // the action text.
            return new EventingEvent(ActorApp, "started", ObjectSession, onRamp.ToString(), context, details);
        }

        /// <summary>Creates a 'app stopped session' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="onRamp">The method of starting a session (e.g. link, push, natural).</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <param name="details">The details of the event embodied as an EventDetails instance.</param>
        /// <returns>An eventing event object that describes the 'app stopped session' event.</returns>
        public static EventingEvent Stopped(OnRamp onRamp, EventContext context = null, EventDetails details = null)
        {
            // The on-ramp given here is the one used to start the session, not how it was stopped.
            return new EventingEvent(ActorApp, "stopped", ObjectSession, onRamp.ToString(), context, details);
        }


        /// <summary>
        /// These strings become part of the recorded events, so changing them changes the data sent
        /// for analysis.
        /// </summary>
        private const string ActionDisplayed = "displayed";
        private const string ActorApp = "app";
        private const string ObjectSession = "session";
    }
}
