using System;
using System.Collections.Generic;

namespace Taldevia.PCL.Eventing
{
    /// <summary>
    /// Allows eventing contexts to create event details.
    /// </summary>
    /// <remarks>Derivations of this class define the 
    /// details of the EventingEvent.Details property object.</remarks>
    internal class EventDetails
    {
        /// <summary>
        /// Get the dictionary representation of the event details to assist backend analytics engines.
        /// </summary>
        public Core.Serialization.TaldeviaDictionary Dictionary { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the EventDetails class.
        /// </summary>
        public EventDetails()
        {
            // Starts with no entries, so IsEmpty is true until a subclass or caller adds one.
            Dictionary = new Core.Serialization.TaldeviaDictionary();
        }

        /// <summary>
        /// Initializes a new instance of the EventDetails class.
        /// </summary>
        /// <param name="details">The list of applicable details.</param>
        public EventDetails(IDictionary<string, string> details)
        {
            Dictionary = new Core.Serialization.TaldeviaDictionary(details);
        }

        /// <summary>
        /// Initializes a new instance of the EventDetails class.
        /// </summary>
        public EventDetails(Core.Serialization.TaldeviaDictionary details)
        {
            Dictionary = new Core.Serialization.TaldeviaDictionary(details);
        }

        /// <summary>
        /// Create a copy of EventDetails
        /// </summary>
        /// <param name="other">the instance to copy</param>
        public EventDetails(EventDetails other)
        {
            Dictionary = new Core.Serialization.TaldeviaDictionary(other.Dictionary);
        }

        /// <summary>
        /// Indicates that the EventDetails is not set.
        /// </summary>
        public bool IsEmpty()
        {
            // Derived classes that add a schema entry are never empty, even when they carry no
            // other data.
            return (Dictionary.Count <= 0);
        }
    }
}
