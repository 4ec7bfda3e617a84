/*
 * One message as JSON, with a single body field; MessageBodies wraps an array of these under
 * messages.
 */
using Newtonsoft.Json;

namespace Taldevia.PCL.Core.RestApi.JsonModels
{
    [JsonObject]
    internal sealed class MessageBody
    {
        [JsonProperty("body")]
        public string Body { get; set; }

        public override string ToString()
        {
            return "{MessageBody: Body=" + Body + "}";
        }
    }
}
