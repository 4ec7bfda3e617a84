/*
 * A queue as the service returns it: the owning project's ID, the queue's own ID, its name and a
 * separate uniquename value, all plain strings.
 */
using Newtonsoft.Json;

namespace Taldevia.PCL.Core.RestApi.JsonModels
{
    [JsonObject]
    internal sealed class QueueResponse
    {
        [JsonProperty("projectid")]
        public string ProjectId { get; internal set; }

        [JsonProperty("queueid")]
        public string QueueId { get; internal set; }

        [JsonProperty("queuename")]
        public string QueueName { get; internal set; }

        [JsonProperty("uniquename")]
        public string UniqueName { get; internal set; }

        /// <summary>
        /// Prints all four fields in declaration order; null values concatenate as empty text.
        /// </summary>
        public override string ToString()
        {
            return "{QueueResponse: ProjectId=" + ProjectId + ", QueueId=" + QueueId + ", QueueName=" + QueueName +
                ", UniqueName=" + UniqueName + "}";
        }
    }
}
