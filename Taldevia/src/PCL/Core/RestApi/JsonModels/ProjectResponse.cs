/*
 * A project as the service describes it, read from the projectid and projectname fields; here the
 * name key is projectname, not the name key used by the create request.
 */
using Newtonsoft.Json;

namespace Taldevia.PCL.Core.RestApi.JsonModels
{
    [JsonObject]
    internal sealed class ProjectResponse
    {
        [JsonProperty("projectid")]
        public string ProjectId { get; internal set; }

        [JsonProperty("projectname")]
        public string ProjectName { get; internal set; }

        public override string ToString()
        {
            return "{ProjectResponse: ProjectId=" + ProjectId + ", ProjectName=" + ProjectName + "}";
        }
    }
}
