/*
 * Contract for Google Wallet loyalty work: set credentials, create or patch classes, and build
 * save links for objects.
 */
using Talneren.Loyalty.LoyaltyVirtualCards.Dto;
using System.Threading.Tasks;

namespace Talneren.Loyalty.LoyaltyVirtualCards.Service.GooglePay
{
    public interface IGooglePayService
    {
        void SetCredentials(string issuerId, string cert);

        Task<string> CreateLoyaltyClass(GooglePayLoyaltyClass loyaltyClass);

        Task<string> UpdateLoyaltyClass(GooglePayLoyaltyClass loyaltyClass);

        string GetLoyaltyObjectUrl(GooglePayLoyaltyObject loyaltyObject, string originUrl);
    }
}
