using System.Collections.Generic;

namespace Taldevia.PCL.Eventing
{
    /// <summary>
    /// Defines the details object created with a StartupEvent instance.
    /// </summary>
    internal sealed class StartupDetails : EventDetails
    {

        /// <summary>
        /// Initializes a new instance of the StartupDetails class.
        /// </summary>
        public StartupDetails()
        {
        }

        /// <summary>
        /// Initializes a new instance of the StartupDetails class.
        /// </summary>
        /// <param name="other">The StartupDetails object to be copied to this one.</param>
        public StartupDetails(StartupDetails other)
            : base(other)
        {
        }

        /// <summary>
        /// Initializes a new instance of the StartupDetails class.
        /// </summary>
        /// <param name="details">The list of applicable details.</param>
        public StartupDetails(IDictionary<string, string> details)
            : base(details)
        {
        }
    }
}
