namespace Talneren.Loyalty.LoyaltyVirtualCards.Dto
{
    /// <summary>
    /// Look of an Apple Wallet store card. The images are PNG data URIs
    /// ("data:image/png;base64,..." in base64 or base64url).
    /// </summary>
    public class AppleWalletCardTemplate
    {
        public string Description { get; set; }

        public string OrganizationName { get; set; }

        public string BackgroundColor { get; set; }

        public string ForegroundColor { get; set; }

        public string LabelColor { get; set; }

        public CardField PrimaryField { get; set; }

        public string Icon { get; set; }

        public string Icon2X { get; set; }

        public string Icon3X { get; set; }

        public string Logo { get; set; }

        public string Logo2X { get; set; }

        public string Logo3X { get; set; }

        public string Strip { get; set; }

        public string Strip2X { get; set; }

        public string Strip3X { get; set; }
    }
}
