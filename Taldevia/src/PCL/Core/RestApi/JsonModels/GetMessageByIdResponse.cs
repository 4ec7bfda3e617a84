/*
 * Reply to fetching one message by ID; it adds the body, the id and a nested envelope to the
 * inherited msg field. ToString embeds the envelope's text and ends with the GenericResponse text.
 */
using Newtonsoft.Json;

namespace Taldevia.PCL.Core.RestApi.JsonModels
{
    [JsonObject]
    internal sealed class GetMessageByIdResponse : GenericResponse
    {
        [JsonProperty("body")]
        public string Body { get; internal set; }

        [JsonProperty("envelope")]
        public Envelope Envelope { get; internal set; }

        [JsonProperty("id")]
        public string Id { get; internal set; }

        public override string ToString()
        {
            return string.Format(
                "{{GetMessageByIdResponse: Body={0}, Envelope={1}, Id={2}, {3}}}", Body, Envelope, Id, base.ToString());
        }
    }
}
