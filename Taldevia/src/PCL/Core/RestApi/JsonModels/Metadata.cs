/*
 * Read-only view of the per-message metadata the service returns: geo-IP location fields, the user
 * agent, client and server timestamps and an mq_oid value, each mapped to a snake_case JSON key.
 * Every field is kept as a string except the server timestamp, so latitude and longitude arrive as
 * text and are never parsed here.
 */
using Newtonsoft.Json;

namespace Taldevia.PCL.Core.RestApi.JsonModels
{
    [JsonObject]
    internal sealed class Metadata
    {
        [JsonProperty("geoip_area_code")]
        public string GeoipAreaCode { get; internal set; }

        [JsonProperty("geoip_city")]
        public string GeoipCity { get; internal set; }

        [JsonProperty("geoip_continent_code")]
        public string GeoipContinentCode { get; internal set; }

        [JsonProperty("geoip_country_code")]
        public string GeoipCountryCode { get; internal set; }

        [JsonProperty("geoip_latitude")]
        public string GeoipLatitude { get; internal set; }

        [JsonProperty("geoip_longitude")]
        public string GeoipLongitude { get; internal set; }

        [JsonProperty("geoip_metro_code")]
        public string GeoipMetroCode { get; internal set; }

        [JsonProperty("geoip_postal_code")]
        public string GeoipPostalCode { get; internal set; }

        [JsonProperty("mq_oid")]
        public string MqOid { get; internal set; }

        [JsonProperty("geoip_region")]
        public string GeoipRegion { get; internal set; }

        [JsonProperty("geoip_region_name")]
        public string GeoipRegionName { get; internal set; }

        [JsonProperty("mq_client_timestamp")]
        public string MqClientTimestamp { get; internal set; }

        /// <summary>
        /// This is a long, unlike the client timestamp; if the key is absent it stays 0, which
        /// cannot be told apart from a real zero.
        /// </summary>
        [JsonProperty("mq_server_timestamp")]
        public long MqServerTimestamp { get; internal set; }

        [JsonProperty("user_agent")]
        public string UserAgent { get; internal set; }

        /// <summary>
        /// Lists the fields in roughly reverse order of declaration; null strings print as empty
        /// text and the timestamp always prints as a number.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "{{Metadata: UserAgent={0}, MqServerTimestamp={1}, MqClientTimestamp={2}, GeoipRegionName={3}, " +
                "GeoipRegion={4}, MqOid={5}, GeoipPostalCode={6}, GeoipMetroCode={7}, GeoipLongitude={8}, " +
                "GeoipLatitude={9}, GeoipCountryCode={10}, GeoipContinentCode={11}, GeoipAreaCode={12}, GeoipCity={13}}}",
                UserAgent, MqServerTimestamp, MqClientTimestamp, GeoipRegionName, GeoipRegion, MqOid, GeoipPostalCode,
                GeoipMetroCode, GeoipLongitude, GeoipLatitude, GeoipCountryCode, GeoipContinentCode, GeoipAreaCode,
                GeoipCity);
        }
    }
}
