/*
 * Reply to a token request, on top of the inherited msg field: account and service IDs, an expiry
 * given both as a date string and as epoch seconds, a token entropy string and a nested jwt
 * object.
 */
using Newtonsoft.Json;

namespace Taldevia.PCL.Core.RestApi.JsonModels
{
    [JsonObject]
    internal sealed class TokenResponse : GenericResponse
    {
        [JsonProperty("accountId")]
        public string AccountId { get; internal set; }

        [JsonProperty("expirationDate")]
        public string ExpirationDate { get; internal set; }

        /// <summary>
        /// Kept as a string, not a number, so callers must parse it before comparing it with the
        /// current time.
        /// </summary>
        [JsonProperty("expirationEpochSec")]
        public string ExpirationEpochSec { get; internal set; }

        [JsonProperty("jwt")]
        public JsonWebToken Jwt { get; internal set; }

        [JsonProperty("serviceId")]
        public string ServiceId { get; internal set; }

        [JsonProperty("tokenEntropy")]
        public string TokenEntropy { get; internal set; }

        public override string ToString()
        {
            return
                string.Format("{{TokenResponse: AccountId={0}, ExpirationDate={1}, ExpirationEpochSec={2}, Jwt={3}, " +
                    "ServiceId={4}, TokenEntropy={5}, {6}}}", AccountId, ExpirationDate, ExpirationEpochSec, Jwt,
                    ServiceId, TokenEntropy, base.ToString());
        }

        /// <summary>
        /// The nested jwt object holds an enabled flag, a realm and a capabilities list; it has no
        /// ToString override, so TokenResponse's text shows only its type name for Jwt.
        /// </summary>
        internal sealed class JsonWebToken
        {
            [JsonProperty("enabled")]
            public bool Enabled { get; internal set; }

            [JsonProperty("realm")]
            public string Realm { get; internal set; }

            [JsonProperty("capabilities")]
            public string[] Capabilities { get; internal set; }
        }
    }
}
