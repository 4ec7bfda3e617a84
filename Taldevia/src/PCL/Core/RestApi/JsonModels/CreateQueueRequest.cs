/*
 * Request body for creating a queue; it serializes to a JSON object whose only field, name,
 * carries QueueName.
 */
using Newtonsoft.Json;

namespace Taldevia.PCL.Core.RestApi.JsonModels
{
    [JsonObject]
    internal sealed class CreateQueueRequest
    {
        [JsonProperty("name")]
        public string QueueName { get; set; }

        public override string ToString()
        {
            return string.Format("{{CreateQueueRequest: QueueName={0}}}", QueueName);
        }
    }
}
