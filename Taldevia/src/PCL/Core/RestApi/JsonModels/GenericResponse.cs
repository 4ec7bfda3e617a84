/*
 * Base for service replies, reading the msg field; derived responses append this ToString output
 * to their own.
 */
using Newtonsoft.Json;

namespace Taldevia.PCL.Core.RestApi.JsonModels
{
    [JsonObject]
    internal class GenericResponse
    {
        [JsonProperty("msg")]
        public string Message { get; set; }

        public override string ToString()
        {
            return "{GenericResponse: Message=" + Message + "}";
        }
    }
}
