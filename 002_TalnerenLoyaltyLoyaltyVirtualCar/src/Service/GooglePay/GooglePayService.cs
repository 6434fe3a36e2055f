/*
 * Talks to the Google Wallet objects API with a service-account key. It creates or patches loyalty
 * classes over HTTP and builds signed save links for loyalty objects. SetCredentials must run
 * first, since each method reads the stored credential and issuer id. Class calls fetch a scoped
 * access token per request and send camel-case JSON. The save link carries the object inside an
 * RS256-signed JWT and needs no HTTP call.
 */
using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Google.Apis.Auth.OAuth2;
using Talneren.Loyalty.LoyaltyVirtualCards.Dto;
using System.Threading.Tasks;
using Talneren.Tools.Service.JsonRequest;

namespace Talneren.Loyalty.LoyaltyVirtualCards.Service.GooglePay
{
    public class GooglePayService : IGooglePayService
    {
        private readonly IJsonRequest _jsonRequest;

        /// <summary>
        /// Shared camel-case resolver, so C# property names serialize as lowerCamel API field
        /// names, e.g. LoyaltyObjects as loyaltyObjects.
        /// </summary>
        private static readonly DefaultContractResolver contractResolver = new DefaultContractResolver()
        {
            NamingStrategy = new CamelCaseNamingStrategy()
        };

        private GoogleCredential _creds;

        private string _issuerId;

        private readonly string _walletObjectIssuer = "https://www.googleapis.com/auth/wallet_object.issuer";
        private readonly string _saveCardUrl = "https://pay.google.com/gp/v/save/";

        public GooglePayService(IJsonRequest jsonRequest)
        {
            _jsonRequest = jsonRequest;
        }

        /// <summary>
        /// cert is service-account key JSON text; issuerId later prefixes every class and object
        /// id.
        /// </summary>
        public void SetCredentials(string issuerId, string cert)
        {
            _creds = GoogleCredential.FromJson(cert);
            _issuerId = issuerId;
        }

        public async Task<string> CreateLoyaltyClass(GooglePayLoyaltyClass loyaltyClass)
        {
            var httpInfo = new HttpRequestInfo
            {
                Url = "https://walletobjects.googleapis.com/walletobjects/v1/loyaltyClass/",
            };
            // Blocks for a fresh scoped token on every call.
            httpInfo.Headers.Add("Authorization", "Bearer " + GetAuthToken(_creds));

            // Rewrites the caller's object in place; a second call with the same instance prefixes
            // again.
            loyaltyClass.Id = _issuerId + "." + loyaltyClass.Id;

            var loyaltyClassString = JsonConvert.SerializeObject(loyaltyClass,
                new JsonSerializerSettings
                {
                    ContractResolver = contractResolver,
                    Formatting = Formatting.Indented
                });

            return await _jsonRequest.PostAsync(loyaltyClassString, httpInfo);
        }

        public async Task<string> UpdateLoyaltyClass(GooglePayLoyaltyClass loyaltyClass)
        {
            // Prefixing must come before the URL is built, because the URL addresses the class by
            // its full prefixed id.
            loyaltyClass.Id = _issuerId + "." + loyaltyClass.Id;
            var httpInfo = new HttpRequestInfo
            {
                Url = "https://walletobjects.googleapis.com/walletobjects/v1/loyaltyClass/" + loyaltyClass.Id,
            };
            httpInfo.Headers.Add("Authorization", "Bearer " + GetAuthToken(_creds));

            var loyaltyClassString = JsonConvert.SerializeObject(loyaltyClass,
                new JsonSerializerSettings
                {
                    ContractResolver = contractResolver,
                    Formatting = Formatting.Indented
                });

            return await _jsonRequest.PatchAsync(loyaltyClassString, httpInfo);
        }
        
        public string GetLoyaltyObjectUrl(GooglePayLoyaltyObject loyaltyObject, string originUrl)
        {
            loyaltyObject.Id = _issuerId + "." + loyaltyObject.Id;
            loyaltyObject.ClassId = _issuerId + "." + loyaltyObject.ClassId;
            // Signing needs a service-account key; any other credential type makes this cast throw
            // InvalidCastException.
            var credential = (ServiceAccountCredential) _creds.UnderlyingCredential;

            // credential.Id, the service account's identifier, becomes the iss claim.
            var jwt = new GooglePayJwt(credential.Id, originUrl, loyaltyObject);
            
            var token = GenerateSignedJwt(jwt, credential);
            return _saveCardUrl + token;
        }

        private string GetAuthToken(GoogleCredential googlePayServiceAccount)
        {
            // Scopes the credential to the wallet issuer scope, then blocks on the token task
            // through Result.
            var credential = googlePayServiceAccount.CreateScoped(_walletObjectIssuer);

            return credential.UnderlyingCredential.GetAccessTokenForRequestAsync().Result;
        }

        /// <summary>
        /// Assembles a JWT by hand. The base64url header and body are joined by a dot and signed
        /// with the service account's RSA key, and the signature is also converted to base64url.
        /// Each segment swaps + and / for - and _ and drops = padding, as JWT encoding requires.
        /// </summary>
        private static string GenerateSignedJwt(GooglePayJwt jwt, ServiceAccountCredential credential)
        {
            var header = "{\"alg\":\"RS256\",\"typ\":\"JWT\"}";


            string stringPayload = JsonConvert.SerializeObject(jwt,
                new JsonSerializerSettings
                {
                    ContractResolver = contractResolver,
                    Formatting = Formatting.Indented
                });
            
            var encodedHeader = Convert.ToBase64String(Encoding.UTF8.GetBytes(header))
                .Replace('+', '-').Replace('/', '_').Replace("=", "");
            var body = Convert.ToBase64String(Encoding.UTF8.GetBytes(stringPayload))
                .Replace('+', '-').Replace('/', '_').Replace("=", "");
            string signature = credential.CreateSignature(Encoding.UTF8.GetBytes(encodedHeader + '.' + body))
                .Replace('+', '-').Replace('/', '_').Replace("=", "");

            return $"{encodedHeader}.{body}.{signature}";
        }
    }
}
