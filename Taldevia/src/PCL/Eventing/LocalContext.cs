/*
 * Wraps caller-supplied key/value pairs in a dictionary used as local event context. IsEmpty
 * reports whether that dictionary has no entries. The copy constructor builds a new dictionary
 * from another instance's entries.
 */
namespace Taldevia.PCL.Eventing
{
    using System.Collections.Generic;

    sealed class LocalContext
    {
        public Core.Serialization.TaldeviaDictionary Dictionary { get; }

        public bool IsEmpty()
        {
            return Dictionary.Count <= 0;
        }

        public LocalContext(LocalContext other)
        {
            Dictionary = new Core.Serialization.TaldeviaDictionary(other.Dictionary);
        }

        public LocalContext(IDictionary<string, string> localContextDictionary)
        {
            Dictionary = new Core.Serialization.TaldeviaDictionary(localContextDictionary);
        }

    }
}
