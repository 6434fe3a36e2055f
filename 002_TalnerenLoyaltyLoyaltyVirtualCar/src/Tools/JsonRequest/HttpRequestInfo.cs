/*
 * Target URL and extra headers that JsonRequest adds to each request it sends.
 */
using System.Collections.Generic;

namespace Talneren.Tools.Service.JsonRequest
{
    public class HttpRequestInfo
    {
        public string Url { get; set; }

        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();
    }
}
