using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Taldevia.PCL.Core.Serialization
{
    /// <summary>
    /// Converts an TaldeviaDictionary instance to JSON.
    /// </summary>
    internal class TaldeviaDictionaryConverter : JsonConverter
    {
        /// <summary>
        /// Determines whether this instance can convert the specified type to or from JSON.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            // Only the exact type matches; TaldeviaDictionary is sealed, so no subclass can appear.
            return objectType == typeof(TaldeviaDictionary);
        }

        /// <summary>
        /// Reading a TaldeviaDictionary from JSON is not supported.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            // Deserialization is out of scope; only writing is used.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Converts an TaldeviaDictionary instance to JSON as a dictionary.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            // Writing the inner dictionary lets Json.NET recurse, using this converter again for
            // nested TaldeviaDictionary values.
            serializer.Serialize(writer, ((TaldeviaDictionary)value).Dictionary);
        }
    }
}
