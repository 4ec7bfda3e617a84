using System.Collections.Generic;

namespace Taldevia.PCL.Eventing
{
    /// <summary>
    /// A class to add the global context of where the app is running with custom context
    /// values about an action the app is taking.
    /// </summary>
    /// <remarks>Valid context keys are {app_name}_{qualifier}>*.  If the user of the context
    /// knows no qualifiers, the {qualifier} section can be absent. app_name should be specified in all eventing libs.</remarks>
    internal sealed class EventContext
    {
        /// <summary>
        /// Both context sections are always present as keys; an absent section is written as a key
        /// with a null value rather than omitted.
        /// </summary>
        private const string KeyContextGlobal = "context_global";
        private const string KeyContextLocal = "context_local";
        private const string KeySchema = "schema";

        // ReSharper disable once InconsistentNaming
        private const string ValueSchema = "app_event_context/1.0.0";

        /// <summary>
        /// Get the dictionary representation of the context for serialization purposes.
        /// </summary>
        public Core.Serialization.TaldeviaDictionary Dictionary { get; }

        /// <summary>
        /// Creates a new instance of the EventContext class.
        /// </summary>
        public EventContext()
        {
            // The single-argument collection initializer adds a key with a null value, so both
            // context sections exist even when empty.
            Dictionary = new Core.Serialization.TaldeviaDictionary
            {
                { KeySchema, ValueSchema },
                { KeyContextGlobal },
                { KeyContextLocal }
            };
        }

        /// <summary>
        /// Creates a new instance of the EventContext class.
        /// </summary>
        /// <param name="globalContext">The global application context to include.</param>
        public EventContext(GlobalContext globalContext)
        {
            Dictionary = new Core.Serialization.TaldeviaDictionary
            {
                { KeySchema, ValueSchema },
                { KeyContextGlobal, globalContext.Dictionary },
                { KeyContextLocal }
            };
        }

        /// <summary>
        /// Creates a new instance of the EventContext class.
        /// </summary>
        /// <param name="localContext">The local application context to include.</param>
        public EventContext(LocalContext localContext)
        {
            Dictionary = new Core.Serialization.TaldeviaDictionary
            {
                { KeySchema, ValueSchema },
                { KeyContextGlobal },
                { KeyContextLocal, localContext.Dictionary }
            };
        }

        /// <summary>
        /// Creates a new instance of the EventContext class.
        /// </summary>
        /// <param name="globalContext">The global application context to include.</param>
        /// <param name="localContext">The local application context to include.</param>
        public EventContext(GlobalContext globalContext, LocalContext localContext)
        {
            Dictionary = new Core.Serialization.TaldeviaDictionary
            {
                { KeySchema, ValueSchema },
                { KeyContextGlobal, globalContext.Dictionary },
                { KeyContextLocal, localContext.Dictionary }
            };
        }

        /// <summary>
        /// Create a copy of an EventContext
        /// </summary>
        /// <param name="other">the instance to copy</param>
        public EventContext(EventContext other)
        {
            // Copies into a new dictionary so later Add calls on this instance do not change the
            // source's top-level keys.
            Dictionary = new Core.Serialization.TaldeviaDictionary(other.Dictionary);
        }

        /// <summary>
        /// Create an instance from a serialized instance.
        /// </summary>
        /// <param name="eventDictionary">the serializable dictionary from a <see cref="Dictionary">Dictionary property</see>.</param>
        public EventContext(Core.Serialization.TaldeviaDictionary eventDictionary)
        {
            Dictionary = new Core.Serialization.TaldeviaDictionary(eventDictionary);
        }

        /// <summary>
        /// Adds the key and value to the local context for the action.
        /// </summary>
        /// <param name="key">The specified key.</param>
        /// <param name="value">The value of the key.</param>
        public void AddToLocalContext(string key, string value)
        {
            // A section created by the constructors holds a null value, so it must be removed
            // before a real dictionary can be added under the same key.
            if (Dictionary.IsNull(KeyContextLocal))
            {
                Dictionary.Remove(KeyContextLocal);
            }

            if (!Dictionary.ContainsKey(KeyContextLocal))
            {
                Dictionary.Add(KeyContextLocal, new Core.Serialization.TaldeviaDictionary());
            }

            // Adding a key that is already present in the local section follows the dictionary's
            // Add rules; unlike the global section, nothing is removed first.
            Dictionary.GetDictionary(KeyContextLocal).Add(key, value);
        }

        /// <summary>
        /// Adds the key and value to the global context for this device.
        /// </summary>
        /// <param name="key">The specified global key.</param>
        /// <param name="value">The value of the key.</param>
        /// <remarks>Unlike the Dictionary class, the AddToGlobalContext method
        /// allows overwriting the key's value.</remarks>
        public void AddToGlobalContext(string key, string value)
        {
            // Same null-placeholder handling as the local section: drop the null entry so a
            // dictionary can replace it.
            if (Dictionary.IsNull(KeyContextGlobal))
            {
                Dictionary.Remove(KeyContextGlobal);
            }

            if (!Dictionary.ContainsKey(KeyContextGlobal))
            {
                Dictionary.Add(KeyContextGlobal, new Core.Serialization.TaldeviaDictionary());
            }

            var globalDict = Dictionary.GetDictionary(KeyContextGlobal);
            // Removing first lets a repeated key overwrite the earlier value instead of failing on
            // a duplicate Add.
            if (globalDict.ContainsKey(key))
            {
                globalDict.Remove(key);
            }
            globalDict.Add(key, value);
        }

        /// <summary>
        /// Empty means neither section holds at least one entry; a missing key, a null placeholder
        /// and an empty dictionary all count as empty.
        /// </summary>
        public bool IsEmpty()
        {
            // A non-empty global section decides at once; only otherwise does the local section
            // matter.
            if (Dictionary.ContainsKey(KeyContextGlobal) && !Dictionary.IsNull(KeyContextGlobal) &&
                (Dictionary.GetDictionary(KeyContextGlobal).Count > 0))
            {
                return false;
            }

            return !Dictionary.ContainsKey(KeyContextLocal) || Dictionary.IsNull(KeyContextLocal) ||
                   !(Dictionary.GetDictionary(KeyContextLocal).Count > 0);
        }
    }
}
