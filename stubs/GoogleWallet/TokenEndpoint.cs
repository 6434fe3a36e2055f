// Stand-in for Google's OAuth token service: listens on a free loopback port and answers a service
// account's JWT-bearer token request with a fresh bearer token.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace GoogleWallet
{
    public class TokenEndpoint : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _tokenUri;

        public TokenEndpoint()
        {
            var portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            var port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
            portFinder.Stop();
            _tokenUri = $"http://localhost:{port}/token";
            _listener.Prefixes.Add($"http://localhost:{port}/");
            _listener.Start();
            _ = AnswerAsync();
        }

        /// <summary>
        /// A service-account key file for the given RSA key, whose token_uri points at this endpoint.
        /// </summary>
        public string ServiceAccountKey(RSA key)
        {
            return JsonSerializer.Serialize(new
            {
                type = "service_account",
                project_id = "loyalty",
                private_key_id = Guid.NewGuid().ToString("N"),
                private_key = key.ExportPkcs8PrivateKeyPem(),
                client_email = "wallet@loyalty.iam.gserviceaccount.com",
                client_id = "1",
                token_uri = _tokenUri,
            });
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task AnswerAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                var form = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                // Only the grant type and the presence of an assertion are checked here; Google's
                // token endpoint also verifies the JWT's signature and claims and rejects one it
                // cannot verify.
                var isTokenRequest = form.Contains("grant_type=urn%3Aietf%3Aparams%3Aoauth%3Agrant-type%3Ajwt-bearer")
                    && form.Contains("assertion=");
                context.Response.StatusCode = isTokenRequest ? 200 : 400;
                context.Response.ContentType = "application/json";
                var answer = isTokenRequest
                    ? new { access_token = Guid.NewGuid().ToString("N"), token_type = "Bearer", expires_in = 3600 }
                    : (object)new { error = "invalid_grant" };
                var body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        }
    }
}
