/*
 * Holds the service's JSON reply to a session bind, mapping the client, epoch and url fields; the
 * setters are internal, so outside callers can only read them.
 */
using Newtonsoft.Json;

namespace Taldevia.PCL.Core.RestApi.JsonModels
{
    [JsonObject]
    internal sealed class BindResponse
    {
        [JsonProperty("client")]
        public string Client { get; internal set; }

        [JsonProperty("epoch")]
        public string Epoch { get; internal set; }

        [JsonProperty("url")]
        public string Url { get; internal set; }

        public override string ToString()
        {
            return "{BindResponse: Client=" + Client + ", Epoch=" + Epoch + ", Url=" + Url + "}";
        }
    }
}
