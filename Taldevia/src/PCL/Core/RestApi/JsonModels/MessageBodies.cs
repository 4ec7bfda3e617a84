/*
 * Request payload that wraps several MessageBody entries in one JSON messages array; ToString
 * reports only how many there are, not their contents.
 */
using Newtonsoft.Json;

namespace Taldevia.PCL.Core.RestApi.JsonModels
{
    [JsonObject]
    internal sealed class MessageBodies
    {
        [JsonProperty("messages")]
        public MessageBody[] Bodies { get; set; }

        public override string ToString()
        {
            return string.Format("{{MessageBodies: Bodies[{0}]}}", Bodies.Length);
        }
    }
}
