using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Taldevia.PCL.Core.Logging;

namespace Taldevia.PCL.Core.Serialization
{
    /// <summary>
    /// Class for serializing a dictionary of key-value pairs into JSON format that manages a shared session ID.
    /// </summary>
    internal sealed class JsonSerializer : AbstractSerializer
    {
        #region Private Member Variables

        /// <summary>
        /// Interface for writing log entries.
        /// </summary>
        private static readonly LogHelper Log = new LogHelper(typeof(JsonSerializer).FullName);

        #endregion


        /// <summary>
        /// Initializes a new instance of the JsonSerializer class.
        /// </summary>
        public JsonSerializer(bool manageSessionId = true)
            : base(manageSessionId)
        {
        }

        #region Non-public Methods

        /// <summary>
        /// Serializes the specified key-value pairs into a JSON string.
        /// </summary>
        protected override string OnSerialize(IDictionary<string, object> keyValuePairs)
        {
            using (Log.DebugMethod(String.Format("keyValuePairs=[Count: {0:#,0}]", keyValuePairs != null ? keyValuePairs.Count : 0), "OnSerialize"))
            {
                // The converter is needed for nested TaldeviaDictionary values, which Json.NET
                // would otherwise treat as a plain IEnumerable.
                return JsonConvert.SerializeObject(keyValuePairs, new TaldeviaDictionaryConverter());
            }
        }

        #endregion Non-public Methods
    }
}
