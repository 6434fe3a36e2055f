// Stand-in for the Google Wallet objects API, as the handler of an HttpClient: keeps loyalty classes
// in memory. POST .../loyaltyClass/ creates one, PATCH .../loyaltyClass/{id} writes fields over one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GoogleWallet
{
    public class WalletObjectsHandler : HttpMessageHandler
    {
        private const string LoyaltyClassPath = "/walletobjects/v1/loyaltyClass/";
        private readonly Dictionary<string, JsonObject> _classes = new Dictionary<string, JsonObject>();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var authorization = request.Headers.Authorization;
            // Any non-empty bearer token is accepted here, whereas the Wallet API checks the token
            // and answers 401 to one it does not recognise.
            if (authorization?.Scheme != "Bearer" || string.IsNullOrEmpty(authorization.Parameter))
            {
                return new HttpResponseMessage(HttpStatusCode.Unauthorized);
            }

            var path = request.RequestUri.AbsolutePath;
            var body = JsonNode.Parse(await request.Content.ReadAsStringAsync(cancellationToken)).AsObject();
            lock (_classes)
            {
                if (request.Method == HttpMethod.Post && path == LoyaltyClassPath)
                {
                    return _classes.TryAdd((string)body["id"], body) ? Answer(body) : new HttpResponseMessage(HttpStatusCode.Conflict);
                }

                if (request.Method == HttpMethod.Patch && path.StartsWith(LoyaltyClassPath)
                    && _classes.TryGetValue(Uri.UnescapeDataString(path.Substring(LoyaltyClassPath.Length)), out var stored))
                {
                    foreach (var field in body.ToList())
                    {
                        body.Remove(field.Key);
                        stored[field.Key] = field.Value;
                    }

                    return Answer(stored);
                }
            }

            return new HttpResponseMessage(HttpStatusCode.NotFound);
        }

        private static HttpResponseMessage Answer(JsonObject loyaltyClass)
        {
            return new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(loyaltyClass.ToJsonString(), Encoding.UTF8, "application/json")
            };
        }
    }
}
