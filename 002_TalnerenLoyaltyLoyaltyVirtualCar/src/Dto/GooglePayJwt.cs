/*
 * Claim set of a Google Pay save link for one loyalty object, which GooglePayService serializes in
 * camel case and signs. The constructor fixes audience and type and wraps the origin and card in
 * one-item lists.
 */
using System;
using System.Collections.Generic;

namespace Talneren.Loyalty.LoyaltyVirtualCards.Dto
{
    public class GooglePayJwt
    {
        public string Aud { get; set; }
        public string Typ { get; set; }
        public string Iss { get; set; }
        public IList<string> Origins { get; set; }

        public int Iat { get; set; }
        public GooglePayJwtPayload Payload { get; set; }

        public GooglePayJwt(string issuer, string origin, GooglePayLoyaltyObject card)
        {
            Aud = "google";
            Typ = "savetoandroidpay";
            // Whole seconds since the Unix epoch; the cast drops the fraction.
            Iat = (int) (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            Iss = issuer;
            Origins = new List<string>{origin};
            Payload = new GooglePayJwtPayload
            {
                LoyaltyObjects = new List<GooglePayLoyaltyObject>{card}
            };
        }
        
    }
}
