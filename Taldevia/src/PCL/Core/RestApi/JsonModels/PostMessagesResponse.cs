/*
 * Reply to posting messages: an ids array plus the inherited msg. ToString joins the IDs with
 * commas and prints (null) when the array is absent.
 */
using Newtonsoft.Json;

namespace Taldevia.PCL.Core.RestApi.JsonModels
{
    [JsonObject]
    internal sealed class PostMessagesResponse : GenericResponse
    {
        [JsonProperty("ids")]
        public string[] Ids { get; internal set; }

        public override string ToString()
        {
            return "{PostMessagesResponse: Ids=" + (Ids == null ? "(null)" : string.Join(", ", Ids)) + ", " +
                base.ToString() + "}";
        }
    }
}
