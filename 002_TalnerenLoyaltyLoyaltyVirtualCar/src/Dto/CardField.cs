/*
 * Holds one caption and its text for display as a card field.
 */
namespace Talneren.Loyalty.LoyaltyVirtualCards.Dto
{
    public class CardField
    {
        public string Label { get; set; }

        public string Value { get; set; }
    }
}
