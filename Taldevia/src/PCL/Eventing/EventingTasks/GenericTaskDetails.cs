/*
 * Builds the detail dictionary for the generic task, where the caller names the event through a
 * moniker checked against a fixed pattern. Both constructors validate first and then add "moniker"
 * and "schema" entries. The first adds them to a fresh dictionary; the second adds them after the
 * base has taken the caller's details.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Taldevia.PCL.Core.Serialization;

namespace Taldevia.PCL.Eventing.EventingTasks
{
    internal sealed class GenericTaskDetails : EventDetails
    {
        /// <summary>
        /// The moniker must be lowercase letters in four underscore-separated groups, with an
        /// optional fifth, then a slash and a two-part numeric version. For example,
        /// "x-cscr_gotham_task_myname/18.1" matches, and "18-1" does not.
        /// </summary>
        private static readonly Regex RgxValidMoniker = new Regex(
            "^x-[a-z]+_[a-z]+_task_[a-z]+(_[a-z]+)?/[0-9]+\\.[0-9]+$",
            RegexOpts);

        /// <summary>
        /// Because this is a const, it is inlined where the regex is built, so declaring it after
        /// the static field does not leave the options unset.
        /// </summary>
        private const RegexOptions RegexOpts = RegexOptions.ECMAScript;

        private const string SchemaNameAndVersion = "app_event_task_generic/1.0.0";

        public GenericTaskDetails(string moniker)
        {
            if (!IsValidMoniker(moniker))
            {
                throw new System.ArgumentException("Moniker is not formatted correctly. Must be of form x-{orgname}_{codename}_task_{mycrazyname}/{version-1dot} (e.g. x-cscr_gotham_task_myname/18.1)", nameof(moniker));
            }

            Dictionary = new TaldeviaDictionary
		    {
		        {"moniker", moniker},
                {"schema", SchemaNameAndVersion}
            };
		}

        public GenericTaskDetails(string moniker, IDictionary<string, string> details) : base(details)
        {
            if (!IsValidMoniker(moniker))
            {
                throw new System.ArgumentException("Moniker is not formatted correctly. Must be of form x-{orgname}_{codename}_task_{mycrazyname}/{version-1dot} (e.g. x-cscr_gotham_task_myname/18.1)", nameof(moniker));
            }

            Dictionary.Add("moniker", moniker);
            Dictionary.Add("schema", SchemaNameAndVersion);
        }

        /// <summary>
        /// Regex.IsMatch throws ArgumentNullException for null, so a null moniker fails with that
        /// exception instead of the ArgumentException the constructors raise.
        /// </summary>
        private static bool IsValidMoniker(string moniker)
        {
            return RgxValidMoniker.IsMatch(moniker);
        }

        /// <summary>
        /// Copies through the base without re-running the moniker check.
        /// </summary>
        public GenericTaskDetails(GenericTaskDetails other) : base(other) {}
    }
}
