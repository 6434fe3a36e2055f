/*
 * Contract for producing a new card number string, one per call.
 */
namespace Talneren.Loyalty.LoyaltyVirtualCards.Service.GenerateCard
{
    public interface IGenerateCardService
    {
        string Generate();
    }
}
