/*
 * Shapes one holder's loyalty card, with its points and barcode parts, for a Google Pay save link.
 * GooglePayService prefixes its ids and embeds it in the signed token payload.
 */
using System.Collections.Generic;

namespace Talneren.Loyalty.LoyaltyVirtualCards.Dto
{
    public class GooglePayLoyaltyObject
    {
        public string AccountId { get; set; }

        public string AccountName { get; set; }

        public GooglePayBarcode Barcode { get; set; }

        /// <summary>
        /// Unprefixed, like Id; GetLoyaltyObjectUrl adds the issuer id and a dot to both in place.
        /// </summary>
        public string ClassId { get; set; }

        public bool? HasLinkedDevice { get; set; }

        public string Id { get; set; }

        public IList<string> LinkedOfferIds { get; set; }

        public GooglePayLoyaltyPoints LoyaltyPoints { get; set; }

        public IList<GooglePayMessage> Messages { get; set; }

        public GooglePayLoyaltyPoints SecondaryLoyaltyPoints { get; set; }

        public string State { get; set; }

        public IList<GooglePayMessage> TextModulesData { get; set; }
    }

    public class GooglePayLoyaltyPoints
    {
        public GooglePayLoyaltyPointsBalance Balance { get; set; }

        public string Label { get; set; }
    }

    public class GooglePayLoyaltyPointsBalance
    {
        /// <summary>
        /// Camel casing turns this into the JSON field double; null is sent as a JSON null.
        /// </summary>
        public double? Double { get; set; }
    }

    public class GooglePayBarcode
    {
        public string AlternateText { get; set; }

        public string Type { get; set; }

        public string Value { get; set; }
    }
}
