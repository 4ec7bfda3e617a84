using System;
using System.Globalization;
using Taldevia.PCL.Eventing.EventingObjects;

namespace Taldevia.PCL.Eventing
{
    using Taldevia.PCL.Eventing.SessionTracker;

    /// <summary>
    /// A class representing an event being dispatched to the eventing framework.
    /// 
    /// Instances of this class should be logged immediately when run-time meaningful applicationContext
    /// has been created.
    /// </summary>
    /// <remarks><see cref="StartupEvent"/> detail added to event of action/verb "initialization/started" 
    /// and "initialization/completed". If eventContext narrows the scope of the
    /// actor, more details can be provided in the eventContext using the
    /// <see cref="EventContext.AddToLocalContext" /> method. The action/verb is the more
    /// detailed description of the specified actorName.</remarks>
    internal class EventingEvent
    {
        /// <summary>
        /// Keys added only by StampEvent, never by the constructors.
        /// </summary>
        private const string SubsessionLabelKey = "app_event_subsession_label";
        private const string SubsessionSequenceKey = "app_event_subsession_seqnum";
        private const string SessionTimeKey = "app_event_session_time";

        /// <summary>
        /// Gets a timestamp of when the event was created.
        /// </summary>
        public DateTime CreationTime { get; }

        /// <summary>
        /// Get the dictionary representation of the eventing event
        /// </summary>
        public Core.Serialization.TaldeviaDictionary Dictionary { get; internal set; }

        /// <summary>
        /// Initializes a new instance of the EventingEvent class.
        /// </summary>
        /// <param name="actorName">The name of the actor performing the action on the object
        /// or reporting on its own state, which is defined by the EventingObject.</param>
        /// <param name="actionName">The action made upon the object or the ready/busy/etc
        /// state an object can emit on its own.</param>
        /// <param name="eventObject">An object defining the actor's subject.</param>
        /// <param name="eventContext">An EventContext instance for setting the global
        /// and local context of the app generating the event. If not specified, no context is provided.</param>
        public EventingEvent(string actorName, string actionName, EventingObject eventObject, EventContext eventContext = null)
            : this(actorName, actionName, eventObject.ObjectType, eventObject.ObjectLabel, eventContext, eventObject.Details)
        {
        }

        /// <summary>
        /// Initializes a new instance of the EventingEvent class.
        /// </summary>
        /// <param name="actorName">The name of the actor performing the action on the object
        /// or reporting on its own state. Similar to the actor name specified in EventingObject.</param>
        /// <param name="actionName">The action made upon the object or the ready/busy/etc
        /// state an object can emit on its own.</param>
        /// <param name="objectName">Similar to EventingObject.ObjectType, sets the type of
        /// noun being compartmentalized.</param>
        /// <param name="objectLabel">Sets the label with which to associate the object name and type for 
        /// analytics data collection.</param>
        /// <param name="eventContext">An EventContext instance for setting the global
        /// and local context of the app generating the event.</param>
        /// <param name="details">An instance of descendents of the <see cref="EventDetails"/>
        /// class. If not specified, no context is provided.</param>
        public EventingEvent(string actorName, string actionName, string objectName,
            string objectLabel, EventContext eventContext = null, EventDetails details = null)
        {
            this.CreationTime = DateTime.UtcNow;

            // Each event carries its own schema version, separate from the context and details
            // schemas nested inside it.
            this.Dictionary = new Core.Serialization.TaldeviaDictionary
            {
                { "schema", "app_eventinfo/2.0.1" },
                { "app_event_actor", actorName },
                { "app_event_action", actionName },
                { "app_event_object", objectName },
                { "app_event_object_label", objectLabel },
            };

            // A null context is treated the same as an empty one.
            if (eventContext == null)
            {
                eventContext = new EventContext();
            }

            // An empty context is written as a null-valued key, so the key is always present for
            // the consumer.
            if (eventContext.IsEmpty())
            {
                this.Dictionary.Add("app_event_context");
            }
            else
            {
                // The context is copied, so later changes to the caller's EventContext do not
                // reach an event that has already been built.
                this.Dictionary.Add("app_event_context", new Core.Serialization.TaldeviaDictionary(eventContext.Dictionary));
            }

            // Details follow the same rule: null or empty details become a null-valued key.
            if (details == null || details.IsEmpty())
            {
                this.Dictionary.Add("app_event_details");
            }
            else
            {
                this.Dictionary.Add("app_event_details", new Core.Serialization.TaldeviaDictionary(details.Dictionary));
            }
        }

        /// <summary>
        /// Creates a copy of a EventingEvent
        /// </summary>
        public EventingEvent(EventingEvent other)
        {
            // Copy used by StampEvent, so the stamp is added to a new event and this one stays
            // unstamped.
            this.Dictionary = new Core.Serialization.TaldeviaDictionary(other.Dictionary);
            this.CreationTime = other.CreationTime;
        }

        /// <summary>
        /// Stamps the <see cref="EventingEvent"/>.
        /// </summary>
        /// <param name="subsession">The subsession to include in the event.</param>
        /// <returns>The stamped <see cref="EventingEvent"/>.</returns>
        // ReSharper disable once InconsistentNaming
        internal EventingEvent StampEvent(Subsession subsession)
        {
            Common.ThrowIf.ParamNull(subsession, nameof(subsession));

            // The initializer adds the label to the dictionary of the copy, not to this event.
            var eventingEvent = new EventingEvent(this)
            {
                Dictionary =
                {
                    {SubsessionLabelKey, subsession.Label},
                }
            };

            // Milliseconds from session start to event creation; for example, 1.5 s after the
            // start gives 1500.0, or 1500 once truncated. Events created before the start give a
            // negative value.
            double sessionTime = (this.CreationTime - subsession.SessionStartTime).TotalMilliseconds;
            // The number is read before the increment below, so the first stamped event in a
            // subsession carries 0.
            eventingEvent.Dictionary.Add(SubsessionSequenceKey, subsession.SequenceNumber.ToString(CultureInfo.InvariantCulture));

            sessionTime = Math.Truncate(sessionTime);
            // Formatted with the invariant culture, like the sequence number just above.
            eventingEvent.Dictionary.Add(SessionTimeKey, sessionTime.ToString(CultureInfo.InvariantCulture));

            // Every stamp moves the subsession forward, even if the returned event is never
            // logged.
            subsession.IncrementSequenceNumber();

            return eventingEvent;
        }
    }
}
