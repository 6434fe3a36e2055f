/*
 * Payload part of the save-link claims; GooglePayJwt puts exactly one loyalty object in it.
 */
using System.Collections.Generic;

namespace Talneren.Loyalty.LoyaltyVirtualCards.Dto
{
    public class GooglePayJwtPayload
    {
        public IList<GooglePayLoyaltyObject> LoyaltyObjects { get; set; }
    }
}
