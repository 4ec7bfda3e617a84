using Taldevia.PCL.Eventing.EventingObjects;

namespace Taldevia.PCL.Eventing.EventingActors
{
    /// <summary>An 'actor' for TALDEVIA eventing that describes an action taken on an application by a user.</summary>
    internal static class EventingUser
    {
        /// <summary>Creates a 'user checked checkbox' EventingEvent instance.</summary>
        /// <param name="checkbox">The object of the Event, embodied as an EventingCheckbox instance.</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <returns>An eventing event object that describes the 'user checked checkbox' event.</returns>
        public static EventingEvent Checked(EventingCheckbox checkbox, EventContext context = null)
        {
            // Checked and Unchecked use the same checkbox object and differ only by the action
            // text.
            return new EventingEvent(ActorUser, ActionChecked, checkbox, context);
        }

        /// <summary>Creates a 'user clicked ad' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="ad">The object of the Event, embodied as an EventingAd instance.</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <returns>An eventing event object that describes the event 'user clicked ad'.</returns>
        public static EventingEvent Clicked(EventingAd ad, EventContext context = null)
        {
            // The same EventingAd type is used for clicked and closed ads, and also for the app
            // displaying an ad.
            return new EventingEvent(ActorUser, ActionClicked, ad, context);
        }

        /// <summary>Creates a 'user clicked button' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="button">The object of the Event, embodied as an EventingButton instance.</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <returns>An eventing event object that describes the event 'user clicked button'.</returns>
        public static EventingEvent Clicked(EventingButton button, EventContext context = null)
        {
            return new EventingEvent(ActorUser, ActionClicked, button, context);
        }

        /// <summary>Creates a 'user clicked hyperlink' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="hyperlink">The object of the Event, embodied as an EventingHyperlink instance.</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <returns>An eventing event object that describes the event 'user clicked hyperlink'.</returns>
        public static EventingEvent Clicked(EventingHyperlink hyperlink, EventContext context = null)
        {
            // The hyperlink label was checked against the required format when the
            // EventingHyperlink was built.
            return new EventingEvent(ActorUser, ActionClicked, hyperlink, context);
        }

        /// <summary>Creates a 'user clicked tile' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="tile">The object of the Event, embodied as an EventingTile instance.</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <returns>An eventing event object that describes the event 'user clicked tile'.</returns>
        public static EventingEvent Clicked(EventingTile tile, EventContext context = null)
        {
            // Each Clicked overload fixes the object type through its parameter type, so overload
            // resolution picks the type that gets recorded.
            return new EventingEvent(ActorUser, ActionClicked, tile, context);
        }

        /// <summary>Creates a 'user closed ad' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="ad">The object of the Event, embodied as an EventingAd instance.</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <returns>An eventing event object that describes the event 'user closed ad'.</returns>
        public static EventingEvent Closed(EventingAd ad, EventContext context = null)
        {
            return new EventingEvent(ActorUser, ActionClosed, ad, context);
        }

        /// <summary>Creates a 'user submitted form' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="details">The object of the Event, embodied as a GenericForm instance.</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <returns>An eventing event object that describes the event 'user submitted form'.</returns>
        public static EventingEvent Submitted(GenericForm details, EventContext context = null)
        {
            // The form is passed as the details and also supplies the object label; a null form
            // throws NullReferenceException before any event is built.
            return new EventingEvent(ActorUser, ActionSubmitted, ObjectForm, details.ObjectLabel, context, details);
        }

        /// <summary>Creates a 'user unchecked checkbox' EventingEvent instance.</summary>
        /// <param name="checkbox">The object of the Event, embodied as an EventingCheckbox instance.</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <returns>An eventing event object that describes the 'user unchecked checkbox' event.</returns>
        public static EventingEvent Unchecked(EventingCheckbox checkbox, EventContext context = null)
        {
            // Unchecked mirrors Checked with the opposite action text.
            return new EventingEvent(ActorUser, ActionUnchecked, checkbox, context);
        }

        /// <summary>Creates a 'user viewed ad' <see cref="EventingEvent"/> instance.</summary>
        /// <param name="ad">The object of the Event, embodied as an EventingAd instance.</param>
        /// <param name="context">The Event Context embodied as an EventContext instance.</param>
        /// <returns>An eventing event object that describes the event 'user viewed ad'.</returns>
        public static EventingEvent Viewed(EventingAd ad, EventContext context = null)
        {
            return new EventingEvent(ActorUser, ActionViewed, ad, context);
        }


        /// <summary>
        /// These strings are written into each recorded event, so renaming them alters the stored
        /// data.
        /// </summary>
        private const string ActionChecked = "checked";
        private const string ActionClicked = "clicked";
        private const string ActionClosed = "closed";
        private const string ActionSubmitted = "submitted";
        private const string ActionUnchecked = "unchecked";
        private const string ActionViewed = "viewed";
        private const string ActorUser = "user";
        private const string ObjectForm = "form";
    }
}
