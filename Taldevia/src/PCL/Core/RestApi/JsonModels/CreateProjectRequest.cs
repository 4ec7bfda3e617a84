/*
 * Request body for creating a project; it serializes to a JSON object whose only field, name,
 * carries ProjectName.
 */
using Newtonsoft.Json;

namespace Taldevia.PCL.Core.RestApi.JsonModels
{
    [JsonObject]
    internal sealed class CreateProjectRequest
    {
        [JsonProperty("name")]
        public string ProjectName { get; set; }

        public override string ToString()
        {
            return string.Format("{{CreateProjectRequest: ProjectName={0}}}", ProjectName);
        }
    }
}
