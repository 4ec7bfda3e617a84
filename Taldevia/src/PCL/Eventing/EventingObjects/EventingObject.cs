namespace Taldevia.PCL.Eventing.EventingObjects
{
    /// <summary>A base class for creating all eventing objects in TALDEVIA.</summary>
    internal abstract class EventingObject
    {
        /// <summary>Gets the <see cref="EventDetails"/> containing the supplanting details.</summary>
        /// <value>
        /// The <see cref="EventDetails"/> containing the details pertinent to the eventing object.
        /// </value>
        public EventDetails Details { get; protected set; }

        /// <summary>Gets the object label of the eventing object.</summary>
        /// <value>
        /// The object label of the eventing object.
        /// </value>
        public string ObjectLabel { get; protected set; }

        /// <summary>Gets the type of the object being eventing.</summary>
        /// <value>
        /// The type of object being eventing.
        /// </value>
        public string ObjectType { get; protected set; }

        /// <summary>This is a copy constructor for <see cref="EventingObject"/> instances.</summary>
        /// <param name="other">The <see cref="EventingObject"/> instance to be copied.</param>
        protected EventingObject(EventingObject other)
        {
            // Details is deep-copied through EventDetails while the label and type strings are
            // shared, which is fine because strings are immutable.
            Details = new EventDetails(other.Details);
            ObjectLabel = other.ObjectLabel;
            ObjectType = other.ObjectType;
        }

        /// <summary>Initializes a new instance of the <see cref="EventingObject"/> class.</summary>
        /// <param name="objectLabel">The object label designating the object being acted upon.</param>
        /// <param name="objectType">The type of the object to be acted upon.</param>
        /// <param name="details">The details of the object being acted upon.</param>
        protected EventingObject(string objectLabel, string objectType = "undefined", EventDetails details = null)
        {
            // Details may stay null here, since the derived constructors default it to null.
            ObjectType = objectType;
            ObjectLabel = objectLabel;
            Details = details;
        }
    }
}
