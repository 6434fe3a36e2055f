/*
 * Contract for Apple Wallet store-card passes: set the CA certificate first, then build pass bytes
 * per card.
 */
using Talneren.Loyalty.LoyaltyVirtualCards.Dto;

namespace Talneren.Loyalty.LoyaltyVirtualCards.Service.AppleWallet
{
    public interface IAppleWalletService
    {
        void SetCredentials(byte[] cert);
        byte[] GetCard(AppleWalletCardTemplate template, string cardNumber);
    }
}
