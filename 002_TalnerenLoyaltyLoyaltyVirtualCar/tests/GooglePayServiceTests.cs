/*
 * Drives GooglePayService through JsonRequest over an HttpClient built on WalletObjectsHandler,
 * with issuer id 3388 and a service-account key made from a fresh RSA key. The tests check that
 * class ids are sent with the issuer prefix, that updating an unknown class throws, and that the
 * save link carries a JWT signed with that RSA key.
 */
using System;
using System.Buffers.Text;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using GoogleWallet;
using Talneren.Loyalty.LoyaltyVirtualCards.Dto;
using Talneren.Loyalty.LoyaltyVirtualCards.Service.GooglePay;
using Talneren.Tools.Service.JsonRequest;
using Xunit;

namespace Talneren.Loyalty.LoyaltyVirtualCards.Tests
{
    public class GooglePayServiceTests
    {
        /// <summary>
        /// Static, so one TokenEndpoint serves every test, while xUnit gives each test its own key
        /// and service.
        /// </summary>
        private static readonly TokenEndpoint Tokens = new TokenEndpoint();
        private readonly RSA _key = RSA.Create(2048);
        private readonly GooglePayService _service = new GooglePayService(new JsonRequest(new HttpClient(new WalletObjectsHandler())));

        public GooglePayServiceTests()
        {
            _service.SetCredentials("3388", Tokens.ServiceAccountKey(_key));
        }

        [Fact]
        public async Task CreateLoyaltyClassSendsPrefixedCamelCaseClassAndUpdateChangesIt()
        {
            var created = JsonDocument.Parse(await _service.CreateLoyaltyClass(
                new GooglePayLoyaltyClass { Id = "gold", ProgramName = "Bonus", HexBackgroundColor = "#143c78" })).RootElement;
            var updated = JsonDocument.Parse(await _service.UpdateLoyaltyClass(
                new GooglePayLoyaltyClass { Id = "gold", ProgramName = "Bonus Club" })).RootElement;

            // The service puts the issuer id and a dot before the bare id: "gold" is sent as
            // "3388.gold".
            Assert.Equal("3388.gold", created.GetProperty("id").GetString());
            Assert.Equal("Bonus", created.GetProperty("programName").GetString());
            Assert.Equal("3388.gold", updated.GetProperty("id").GetString());
            Assert.Equal("Bonus Club", updated.GetProperty("programName").GetString());
        }

        [Fact]
        public async Task UpdatingMissingClassFails()
        {
            // Expected as HttpRequestException, the exception JsonRequest throws for a non-success
            // status.
            await Assert.ThrowsAsync<HttpRequestException>(() => _service.UpdateLoyaltyClass(new GooglePayLoyaltyClass { Id = "none" }));
        }

        [Fact]
        public void GetLoyaltyObjectUrlGivesSaveLinkWithSignedJwt()
        {
            var url = _service.GetLoyaltyObjectUrl(
                new GooglePayLoyaltyObject { Id = "2300000000017", ClassId = "gold", AccountId = "2300000000017" }, "https://shop.example");

            Assert.StartsWith("https://pay.google.com/gp/v/save/", url);
            // What follows the save path is a JWT: header, payload and signature in base64url,
            // joined by dots.
            var parts = url.Substring("https://pay.google.com/gp/v/save/".Length).Split('.');
            // RS256: SHA-256 with PKCS#1 v1.5 padding over the ASCII text of header, dot, payload.
            Assert.True(_key.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), Base64Url.DecodeFromChars(parts[2]),
                HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            var jwt = JsonDocument.Parse(Base64Url.DecodeFromChars(parts[1])).RootElement;
            Assert.Equal("wallet@loyalty.iam.gserviceaccount.com", jwt.GetProperty("iss").GetString());
            Assert.Equal("https://shop.example", jwt.GetProperty("origins")[0].GetString());
            var loyaltyObject = jwt.GetProperty("payload").GetProperty("loyaltyObjects")[0];
            // Ids inside the JWT payload get the same 3388. prefix, for the object and for its
            // class.
            Assert.Equal("3388.2300000000017", loyaltyObject.GetProperty("id").GetString());
            Assert.Equal("3388.gold", loyaltyObject.GetProperty("classId").GetString());
        }
    }
}
