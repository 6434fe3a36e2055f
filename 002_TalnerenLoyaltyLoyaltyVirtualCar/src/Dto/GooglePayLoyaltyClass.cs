/*
 * Shapes a Google Wallet loyalty class and its nested parts as plain properties. GooglePayService
 * serializes them with a camel-case resolver, so each property name becomes the lowerCamel JSON
 * field, such as issuerName or hexBackgroundColor. Under the default Newtonsoft settings used
 * there, unset properties go out as JSON nulls. Create and update both send the whole object.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;

namespace Talneren.Loyalty.LoyaltyVirtualCards.Dto
{
    public class GooglePayLoyaltyClass
    {
        /// <summary>
        /// Give it without the issuer prefix: CreateLoyaltyClass and UpdateLoyaltyClass overwrite
        /// it in place with the issuer id, a dot and this value, so pass an unprefixed Id on each
        /// call.
        /// </summary>
        public string Id { get; set; }
        public int Version { get; set; }

        public string IssuerName { get; set; }

        public string ProgramName { get; set; }

        public GooglePayImage ProgramLogo { get; set; }

        public string AccountNameLabel { get; set; }

        public string AccountIdLabel { get; set; }

        public string RewardsTierLabel { get; set; }

        public string RewardsTier { get; set; }

        public string SecondaryRewardsTierLabel { get; set; }

        public string SecondaryRewardsTier { get; set; }

        public IList<GooglePayMessage> Messages { get; set; }

        public GooglePayUri HomepageUri { get; set; }

        public IList<GooglePayLatLongPoint> Locations { get; set; }

        public string ReviewStatus { get; set; }

        public IList<GooglePayImageModuleData> ImageModulesData { get; set; }

        public IList<GooglePayMessage> TextModulesData { get; set; }

        public LinksModuleData LinksModuleData { get; set; }

        public GooglePayImage HeroImage { get; set; }

        public string HexBackgroundColor { get; set; }

        public string MultipleDevicesAndHoldersAllowedStatus { get; set; }

        public GooglePayCallbackOptions CallbackOptions { get; set; }
        public string Code { get; set; }
    }

    public class LinksModuleData
    {
        public IList<GooglePayUri> Uris { get; set; }
    }

    public class GooglePayMessage
    {
        public string Body { get; set; }

        public string Header { get; set; }
    }

    /// <summary>
    /// Nests the URI one level down, matching the sourceUri wrapper in the serialized JSON.
    /// </summary>
    public class GooglePayImage
    {
        public GooglePayUri SourceUri { get; set; }
    }

    public class GooglePayUri
    {
        public string Uri { get; set; }

        public string Description { get; set; }
    }

    public class GooglePayImageModuleData
    {
        public GooglePayImage MainImage { get; set; }
    }

    public class GooglePayLatLongPoint
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class GooglePayCallbackOptions
    {
        public string Url { get; set; }

        public string UpdateRequestUrl { get; set; }
    }

    public enum GooglePayLoyaltyClassState
    {
        New,
        Changed,
        NotChanged
    }
}
