/*
 * Checks GenerateCardService and AppleWalletService: the pass from GetCard is opened as a zip and
 * its pass.json, manifest hashes, image bytes and detached signature are verified, along with a
 * missing-image failure and base64url decoding. CreateService gives the service a throwaway
 * self-signed certificate as its WWDR certificate, while the signature must come from the embedded
 * WalletCert.
 */
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Passbook.Generator;
using Talneren.Loyalty.LoyaltyVirtualCards.Dto;
using Talneren.Loyalty.LoyaltyVirtualCards.Properties;
using Talneren.Loyalty.LoyaltyVirtualCards.Service.AppleWallet;
using Talneren.Loyalty.LoyaltyVirtualCards.Service.GenerateCard;
using Xunit;

namespace Talneren.Loyalty.LoyaltyVirtualCards.Tests
{
    public class AppleWalletServiceTests
    {
        // A 1x1 PNG as an unpadded base64url data URI.
        private const string Png = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk-M9QDwADhgGAWjR9awAAAABJRU5ErkJggg";

        [Fact]
        public void CardNumberHas13DigitsPrefix23AndValidCheckDigit()
        {
            var number = new GenerateCardService().Generate();

            Assert.Matches("^23[0-9]{11}$", number);
            // Weights alternate 1 and 3 from the first digit; e.g. 2300000000009 gives 2·1 + 3·3 +
            // 9·1 = 20, a multiple of ten.
            var sum = number.Select((digit, i) => (digit - '0') * (i % 2 == 0 ? 1 : 3)).Sum();
            Assert.Equal(0, sum % 10);
        }

        [Fact]
        public void GetCardMakesPassWithMatchingManifestSignedByWalletCertificate()
        {
            // The number passed in is expected as both serialNumber and the QR barcode message.
            var pass = new ZipArchive(new MemoryStream(CreateService().GetCard(CreateTemplate(), "2300000000017")));
            var files = pass.Entries.ToDictionary(entry => entry.FullName, entry => Read(entry));

            var json = JsonDocument.Parse(files["pass.json"]).RootElement;
            Assert.Equal("2300000000017", json.GetProperty("serialNumber").GetString());
            Assert.Equal("2300000000017", json.GetProperty("barcode").GetProperty("message").GetString());
            Assert.Equal("PKBarcodeFormatQR", json.GetProperty("barcode").GetProperty("format").GetString());
            var primaryField = json.GetProperty("storeCard").GetProperty("primaryFields")[0];
            Assert.Equal("Уровень", primaryField.GetProperty("label").GetString());
            Assert.Equal("Gold", primaryField.GetProperty("value").GetString());

            var manifest = JsonSerializer.Deserialize<Dictionary<string, string>>(files["manifest.json"]);
            Assert.Equal(10, manifest.Count);
            // Each manifest value must be the lowercase hex SHA-1 of the zip entry it names.
            Assert.All(manifest, item => Assert.Equal(Convert.ToHexStringLower(SHA1.HashData(files[item.Key])), item.Value));
            Assert.Equal(Base64Url.DecodeFromChars(Png.Substring(22)), files["strip@3x.png"]);

            // true marks the signature as detached, with manifest.json's bytes as the content;
            // CheckSignature(true) then checks the signature only, not the certificate chain.
            var signature = new SignedCms(new ContentInfo(files["manifest.json"]), true);
            signature.Decode(files["signature"]);
            signature.CheckSignature(true);
            var walletCert = X509CertificateLoader.LoadPkcs12(Resources.WalletCert, "CERT_PASSWORD_PLACEHOLDER");
            Assert.Equal(walletCert.Thumbprint, signature.SignerInfos[0].Certificate.Thumbprint);
        }

        [Fact]
        public void GetCardWithImageMissingFails()
        {
            var template = CreateTemplate();
            template.Logo2X = null;

            // GetCard does not skip a missing image; the call is expected to throw
            // NullReferenceException.
            Assert.Throws<NullReferenceException>(() => CreateService().GetCard(template, "2300000000017"));
        }

        [Fact]
        public void DecodeUrlBase64ReadsUnpaddedBase64UrlDataUri()
        {
            // "-_8" is base64url for "+/8=": the six-bit groups 62, 63 and 60 give the bits
            // 11111011 11111111, that is 0xfb 0xff.
            Assert.Equal(new byte[] { 0xfb, 0xff }, AppleWalletService.DecodeUrlBase64("data:image/png;base64,-_8"));
        }

        private static AppleWalletService CreateService()
        {
            using var key = RSA.Create(2048);
            using var wwdr = new CertificateRequest("CN=WWDR", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddDays(1));
            var service = new AppleWalletService(new PassGenerator());
            // Export with X509ContentType.Cert hands over only the public certificate, no private
            // key, so a one-day self-signed one serves here.
            service.SetCredentials(wwdr.Export(X509ContentType.Cert));
            return service;
        }

        private static AppleWalletCardTemplate CreateTemplate()
        {
            return new AppleWalletCardTemplate
            {
                Description = "Card", OrganizationName = "Talneren", PrimaryField = new CardField { Label = "Уровень", Value = "Gold" },
                Icon = Png, Icon2X = Png, Icon3X = Png, Logo = Png, Logo2X = Png, Logo3X = Png, Strip = Png, Strip2X = Png, Strip3X = Png,
            };
        }

        private static byte[] Read(ZipArchiveEntry entry)
        {
            using var memory = new MemoryStream();
            entry.Open().CopyTo(memory);
            return memory.ToArray();
        }
    }
}
