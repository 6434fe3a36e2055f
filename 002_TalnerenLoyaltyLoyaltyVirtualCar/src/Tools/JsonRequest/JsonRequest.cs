/*
 * PostAsync and PatchAsync both go through SendAsync, which wraps the JSON as a UTF-8
 * application/json body, copies every header in HttpRequestInfo onto the request and returns the
 * response text.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Talneren.Tools.Service.JsonRequest
{
    /// <summary>
    /// Sends the JSON body with the given headers. A status that is not a success throws
    /// HttpRequestException.
    /// </summary>
    public class JsonRequest : IJsonRequest
    {
        private readonly HttpClient _httpClient;

        public JsonRequest(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public Task<string> PostAsync(string json, HttpRequestInfo info)
        {
            return SendAsync(HttpMethod.Post, json, info);
        }

        public Task<string> PatchAsync(string json, HttpRequestInfo info)
        {
            return SendAsync(HttpMethod.Patch, json, info);
        }

        private async Task<string> SendAsync(HttpMethod method, string json, HttpRequestInfo info)
        {
            using (var request = new HttpRequestMessage(method, info.Url))
            {
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                foreach (var header in info.Headers)
                {
                    // Content headers such as Content-Type cannot come through here:
                    // HttpRequestHeaders.Add throws for them, and the body already sets its type.
                    request.Headers.Add(header.Key, header.Value);
                }

                using (var response = await _httpClient.SendAsync(request))
                {
                    // Checked before the body is read, so an error response throws instead of
                    // handing back its text.
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
            }
        }
    }
}
