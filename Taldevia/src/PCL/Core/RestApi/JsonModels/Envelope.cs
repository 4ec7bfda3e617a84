/*
 * Describes how a received message is wrapped, read from JSON as media_type, schema and a nested
 * metadata object. ToString embeds the Metadata's own text and prints nothing for null values.
 */
using Newtonsoft.Json;

namespace Taldevia.PCL.Core.RestApi.JsonModels
{
    [JsonObject]
    internal sealed class Envelope
    {
        [JsonProperty("media_type")]
        public string MediaType { get; internal set; }

        [JsonProperty("metadata")]
        public Metadata Metadata { get; internal set; }

        [JsonProperty("schema")]
        public string Schema { get; internal set; }

        public override string ToString()
        {
            return string.Format("{{Envelope: MediaType={0}, Metadata={1}, Schema={2}}}", MediaType, Metadata, Schema);
        }
    }
}
