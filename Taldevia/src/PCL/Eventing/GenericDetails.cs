using System;
using System.Collections.Generic;

namespace Taldevia.PCL.Eventing
{

    /// <summary>
    /// Defines generic event details.
    /// </summary>
    internal class GenericDetails : EventDetails
    {
        // ReSharper disable once InconsistentNaming
        public const string SchemaNameAndVersion = "app_event_detail_generic/1.0.0";

        /// <summary>
        /// Initializes a new instance of the GenericDetails class.
        /// </summary>
        /// <param name="other">The GenericDetails object to be copied to this one.</param>
        public GenericDetails(GenericDetails other) : base(other)
        {
        }

        /// <summary>
        /// Initializes a new instance of the GenericDetails class.
        /// </summary>
        public GenericDetails()
        {
            // The schema entry makes the details non-empty, so they are always serialized.
            Dictionary.Add("schema", SchemaNameAndVersion);
        }

        /// <summary>
        /// Initializes a new instance of the GenericDetails class.
        /// </summary>
        /// <param name="details">The list of applicable details.</param>
        [Obsolete("The use of the GenericDetails class is HIGHLY DISCOURAGED. Please contact the Big Data team before using this class.")]
        public GenericDetails(IDictionary<string, string> details) : base(details)
        {
            // Adds to the copied dictionary; if the given details already hold "schema", Add
            // follows the dictionary's duplicate-key rules.
            Dictionary.Add("schema", SchemaNameAndVersion);
        }
    }
}
