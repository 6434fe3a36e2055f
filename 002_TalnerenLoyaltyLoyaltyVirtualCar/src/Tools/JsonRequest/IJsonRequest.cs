using System.Threading.Tasks;

namespace Talneren.Tools.Service.JsonRequest
{
    /// <summary>
    /// Sends a JSON body and returns the response body.
    /// </summary>
    public interface IJsonRequest
    {
        Task<string> PostAsync(string json, HttpRequestInfo info);

        Task<string> PatchAsync(string json, HttpRequestInfo info);
    }
}
