/*
 * Builds a signed Apple Wallet store-card pass for one card number and returns its bytes from the
 * Passbook generator. SetCredentials stores the CA certificate that GetCard loads alongside the
 * embedded signing certificate, so it must be called first. GetCard copies the template's colours
 * and texts, adds a QR barcode and a card-number field, and decodes nine template images.
 */
using System;
using Passbook.Generator;
using Passbook.Generator.Fields;
using System.Security.Cryptography.X509Certificates;
using Talneren.Loyalty.LoyaltyVirtualCards.Properties;
using Talneren.Loyalty.LoyaltyVirtualCards.Dto;

namespace Talneren.Loyalty.LoyaltyVirtualCards.Service.AppleWallet
{
    public class AppleWalletService : IAppleWalletService
    {
        private byte[] _appleWWDRCACertificate;
        /// <summary>
        /// The signing certificate comes from embedded resources, not from SetCredentials.
        /// </summary>
        private byte[] _certificate = Resources.WalletCert;
        private readonly PassGenerator _passGenerator;

        public AppleWalletService(PassGenerator passGenerator)
        {
            _passGenerator = passGenerator;
        }

        public void SetCredentials(byte[] cert)
        {
            _appleWWDRCACertificate = cert;
        }

        public byte[] GetCard(AppleWalletCardTemplate template, string cardNumber)
        {
            var request = new PassGeneratorRequest()
            {
                Style = PassStyle.StoreCard,
                TeamIdentifier = "TEAM_ID_PLACEHOLDER",
                PassTypeIdentifier = "pass.PASS_TYPE_ID_PLACEHOLDER",
                Description = template.Description,
                OrganizationName = template.OrganizationName,
                BackgroundColor = template.BackgroundColor,
                ForegroundColor = template.ForegroundColor,
                LabelColor = template.LabelColor,
                LogoText = "",
                SerialNumber = cardNumber,
                AppleWWDRCACertificate = new X509Certificate2(_appleWWDRCACertificate, "CERT_PASSWORD_PLACEHOLDER"),
                PassbookCertificate = new X509Certificate2(_certificate, "CERT_PASSWORD_PLACEHOLDER"),
            };

            // The card number is both the QR payload and the text shown under the code.
            request.AddBarcode(BarcodeType.PKBarcodeFormatQR, cardNumber, "ISO-8859-1", cardNumber);
            request.AddAuxiliaryField(new StandardField("number", "Номер карты", cardNumber));
            // The template must carry a PrimaryField; a null one throws here.
            request.AddPrimaryField(new StandardField("level", template.PrimaryField.Label, template.PrimaryField.Value));

            // Each image string must be a data URL in the form DecodeUrlBase64 expects; a null one
            // throws.
            request.Images.Add(PassbookImage.Icon, DecodeUrlBase64(template.Icon));
            request.Images.Add(PassbookImage.Icon2X, DecodeUrlBase64(template.Icon2X));
            request.Images.Add(PassbookImage.Icon3X, DecodeUrlBase64(template.Icon3X));
            request.Images.Add(PassbookImage.Logo, DecodeUrlBase64(template.Logo));
            request.Images.Add(PassbookImage.Logo2X, DecodeUrlBase64(template.Logo2X));
            request.Images.Add(PassbookImage.Logo3X, DecodeUrlBase64(template.Logo3X));
            request.Images.Add(PassbookImage.Strip, DecodeUrlBase64(template.Strip));
            request.Images.Add(PassbookImage.Strip2X, DecodeUrlBase64(template.Strip2X));
            request.Images.Add(PassbookImage.Strip3X, DecodeUrlBase64(template.Strip3X));

            return _passGenerator.Generate(request);
        }

        public static byte[] DecodeUrlBase64(string s)
        {
            // Drops a fixed 22-character prefix, the length of "data:image/png;base64,"; shorter
            // input throws ArgumentOutOfRangeException.
            s = s.Substring(22);
            // Maps URL-safe characters back and pads to a multiple of four, measured after
            // trimming; e.g. 22 remaining characters pad to 24 with two '='.
            s = s.Replace('-', '+').Replace('_', '/').PadRight(4 * ((s.Length + 3) / 4), '=');
            return Convert.FromBase64String(s);
        }
    }
}
