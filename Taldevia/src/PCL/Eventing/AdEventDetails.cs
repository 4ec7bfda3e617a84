/*
 * Builds the details payload for an ad-campaign event. The payload is a keyed dictionary tagged
 * with a fixed schema and moniker. It holds the campaign type as lowercase text, plus the product,
 * name and variant. Each of those three becomes "unknown" when it is null, empty or whitespace.
 * The extension method supplies the campaign-type text and throws for any value outside the five
 * declared members.
 */
namespace Taldevia.PCL.Eventing
{
    using System;
    using Core.Logging;

    sealed class AdEventDetails : EventDetails
    {
        /// <summary>
        /// Schema identifier written under the "schema" key by the four-argument constructor.
        /// </summary>
        private const string SchemaNameAndVersion = @"generic/1.0.0";
        /// <summary>
        /// Placeholder for a blank campaign product, name or variant, so each of those keys gets a
        /// non-blank value.
        /// </summary>
        private const string UnknownValue = @"unknown";


        public enum CampaignType
        {
            Unknown,
            Banner,
            Hyperlink,
            Tile,
            VirtualAlert,
        }

        /// <summary>
        /// Copy constructor; all copying is left to the base class.
        /// </summary>
        public AdEventDetails(AdEventDetails other)
            : base(other)
        {
        }

        public AdEventDetails(CampaignType campaignType,
                              string campaignProduct,
                              string campaignName,
                              string campaignVariant)

        {
            // Replaces the inherited Dictionary wholesale. Example: campaignName "  " is stored as
            // "unknown", and CampaignType.Banner is stored as "banner".
            Dictionary = new Core.Serialization.TaldeviaDictionary
            {
                {@"schema", SchemaNameAndVersion},
                {@"moniker", @"x-cscr_ad_basic/1.0"},
                {@"campaign_type", campaignType.ToSchemaString()},
                {@"campaign_product", string.IsNullOrWhiteSpace(campaignProduct) ? UnknownValue : campaignProduct},
                {@"campaign_name", string.IsNullOrWhiteSpace(campaignName) ? UnknownValue : campaignName},
                {@"campaign_variant", string.IsNullOrWhiteSpace(campaignVariant) ? UnknownValue : campaignVariant}
            };
        }
    }

    static class AdEventDetailsExtensions
    {
        public static string ToSchemaString(this AdEventDetails.CampaignType value)
        {
            switch (value)
            {
                case AdEventDetails.CampaignType.Unknown:
                    return @"unknown";
                case AdEventDetails.CampaignType.Banner:
                    return @"banner";
                case AdEventDetails.CampaignType.Hyperlink:
                    return @"hyperlink";
                case AdEventDetails.CampaignType.Tile:
                    return @"tile";
                case AdEventDetails.CampaignType.VirtualAlert:
                    return @"virtualalert";
                default:
                    // Reached only by a cast integer outside the declared members, such as
                    // (CampaignType)7; the four-argument constructor then throws as well.
                    throw new ArgumentOutOfRangeException(nameof(value), string.Format(Properties.Resources.InternalErrorUnrecognizedValueArg1, value));
            }
        }
    }
}
