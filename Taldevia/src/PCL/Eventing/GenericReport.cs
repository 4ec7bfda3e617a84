using System;
using Taldevia.PCL.Eventing.EventingObjects;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Taldevia.PCL.Common;

namespace Taldevia.PCL.Eventing
{
    /// <summary>
    /// Form details whose moniker is checked against a fixed pattern before it is stored.
    /// </summary>
    internal sealed class GenericForm : EventDetails
    {
        private const System.Text.RegularExpressions.RegexOptions RegexOpts = RegexOptions.ECMAScript;

        /// <summary>
        /// ECMAScript mode limits [a-z] and [0-9] to ASCII. The version needs its dot, and a
        /// hyphenated form name like the one in the error message does not match [a-z]+.
        /// </summary>
        private static readonly Regex RgxValidMoniker = new Regex("^x-[a-z]+_[a-z]+_form_[a-z]+(_[a-z]+)?/[0-9]+\\.[0-9]+$", RegexOpts);

        /// <summary>
        /// The schema name and version number can be combined in this class since they only define 
        /// eventing structure and do not dynamically alter based on eventing data.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        private const string SchemaNameAndVersion = "app_event_form_generic/1.0.0";
        /// <summary>
        /// Gets the form's ObjectLabel.
        /// </summary>
        internal string ObjectLabel { get; }

        /// <summary>
        /// Initializes a new instance of the GenericForm class.
        /// </summary>
        /// <param name="other">The GenericForm object to be copied to this one.</param>
        public GenericForm(GenericForm other) : base(other)
        {
            this.ObjectLabel = other.ObjectLabel;
        }

        /// <summary>
        /// Initializes a new instance of the GenericForm class.
        /// </summary>
        /// <param name="moniker">The form's moniker. Inclues Australis app codename and FCD moniker.</param>
        public GenericForm(string moniker)
        {
            // The null check runs before the pattern check, so a null moniker raises
            // ArgumentNullException rather than a pattern mismatch.
            ThrowIf.ParamNull(moniker, nameof(moniker));

            if (!IsValidMoniker(moniker))
            {
                const string msg = "Moniker is not formatted correctly. Must be of form x-{orgname}_{codename}_form_{formname}/{version-1dot} (e.g. x-cscr_karnak_form_printer-information/1.0)";
                throw new ArgumentException(msg, nameof(moniker));
            }

            // Set only after validation succeeds, so an invalid moniker never produces a labelled
            // instance.
            this.ObjectLabel = "form_generic";
            Dictionary.Add("moniker", moniker);
            Dictionary.Add("schema", SchemaNameAndVersion);
        }

        /// <summary>
        /// Initializes a new instance of the GenericForm class.
        /// </summary>
        /// <param name="moniker">The form's moniker. Inclues Synapse app codename and FCD moniker.</param>
        /// <param name="details">The list of applicable details.</param>
        public GenericForm(string moniker, IDictionary<string, string> details) : base(details)
        {
            // Same validation as the single-argument constructor; the base copy of details has
            // already happened by this point.
            ThrowIf.ParamNull(moniker, nameof(moniker));

            if (!IsValidMoniker(moniker))
            {
                const string msg = "Moniker is not formatted correctly. Must be of form x-{orgname}_{codename}_form_{formname}/{version-1dot} (e.g. x-cscr_karnak_form_printer-information/1.0)";
                throw new ArgumentException(msg, nameof(moniker));
            }

            this.ObjectLabel = "form_generic";
            Dictionary.Add("moniker", moniker);
            Dictionary.Add("schema", SchemaNameAndVersion);
        }

        private static bool IsValidMoniker(string moniker)
        {
            return RgxValidMoniker.IsMatch(moniker);
        }
    }

    /// <summary>
    /// Report details; the same moniker rule as GenericForm, with "_report_" in place of "_form_".
    /// </summary>
    internal class GenericReport : EventDetails
    {
        /// <summary>
        /// The schema name and version number can be combined in this class since they only define 
        /// eventing structure and do not dynamically alter based on eventing data.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        private const string SchemaNameAndVersion = "app_event_report_generic/1.0.0";

        /// <summary>
        /// Unlike GenericForm's pattern, this one has no ECMAScript option, so \d-style Unicode
        /// rules do not apply but [a-z] is still literal; the version again needs its dot.
        /// </summary>
        private static readonly Regex RgxValidMoniker = new Regex("^x-[a-z]+_[a-z]+_report_[a-z]+(_[a-z]+)?/[0-9]+\\.[0-9]+$");

        /// <summary>
        /// Gets/sets the report's ObjectLabel.
        /// </summary>
        public string ObjectLabel { get; protected set; }

        /// <summary>
        /// Initializes a new instance of the GenericReport class.
        /// </summary>
        /// <param name="other">The GenericReport object to be copied to this one.</param>
        public GenericReport(GenericReport other) : base(other)
        {
            this.ObjectLabel = other.ObjectLabel;
        }

        /// <summary>
        /// Initializes a new instance of the GenericReport class.
        /// </summary>
        /// <param name="moniker">The report's moniker. Inclues Australis app codename and FCD moniker.</param>
        public GenericReport(string moniker)
        {
            // This constructor does no explicit null check, so a null moniker fails inside the
            // regex match.
            this.ObjectLabel = "report_generic";
            if (!IsValidMoniker(moniker))
            {
                const string msg = "Moniker is not formatted correctly. Must be of form x-{orgname}_{codename}_report_{reportname}/{version-1dot} (e.g. x-cscr_karnak_report_setup/1.0)";
                throw new ArgumentException(msg, nameof(moniker));
            }

            // Replaces the base dictionary, which is empty at this point anyway.
            Dictionary = new Core.Serialization.TaldeviaDictionary
            {
                { "moniker", moniker },
                { "schema", SchemaNameAndVersion }
            };
        }

        /// <summary>
        /// Initializes a new instance of the GenericReport class.
        /// </summary>
        /// <param name="moniker">The report's moniker. Inclues Australis app codename and FCD moniker.</param>
        /// <param name="details">The list of applicable details.</param>
        public GenericReport(string moniker, IDictionary<string, string> details) : base(details)
        {
            // The details are already copied by the base constructor before the moniker is
            // validated.
            ThrowIf.ParamNull(moniker, nameof(moniker));

            if (!IsValidMoniker(moniker))
            {
                const string msg = "Moniker is not formatted correctly. Must be of form x-{orgname}_{codename}_report_{reportname}/{version-1dot} (e.g. x-cscr_karnak_report_setup/1.0)";
                throw new ArgumentException(msg, nameof(moniker));
            }

            this.ObjectLabel = "report_generic";
            Dictionary.Add("moniker", moniker);
            Dictionary.Add("schema", SchemaNameAndVersion);
        }

        // ReSharper disable once InconsistentNaming
        private static bool IsValidMoniker(string moniker)
        {
            return RgxValidMoniker.IsMatch(moniker);
        }
    }
}
