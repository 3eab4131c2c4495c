using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace lorlaVel.Connectors
{
    /// <summary>
    /// A request for one resource, relative to the client's service URL.
    /// </summary>
    public class RestRequest
    {
        public RestRequest(string resource)
        {
            Resource = resource;
        }

        public string Resource { get; }
    }

    /// <summary>
    /// A small HTTP client of a lorlaVel service: the request's resource is joined to the service
    /// URL and the access key goes with each request.
    /// </summary>
    public class RestClient
    {
        public const string AccessKeyHeader = "AccessKey";

        private readonly HttpClient _httpClient;

        public RestClient(HttpClient httpClient, string serviceUrl)
        {
            _httpClient = httpClient;
            ServiceUrl = serviceUrl;
        }

        public string ServiceUrl { get; }

        /// <summary>
        /// Sends a GET with the given headers and access key, and reads the body as T: a string as
        /// it is, anything else as JSON. Not found gives default(T); another error status throws
        /// HttpRequestException.
        /// </summary>
        public async Task<T> GetAsync<T>(RestRequest request, IDictionary<string, string> headers, string accessKey)
        {
            var url = ServiceUrl.TrimEnd('/') + "/" + request.Resource.TrimStart('/');
            using var message = new HttpRequestMessage(HttpMethod.Get, url);
            if (accessKey != null)
                message.Headers.Add(AccessKeyHeader, accessKey);
            if (headers != null)
                foreach (var header in headers)
                    message.Headers.Add(header.Key, header.Value);

            using var response = await _httpClient.SendAsync(message).ConfigureAwait(false);
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                return default;
            response.EnsureSuccessStatusCode();
            var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (typeof(T) == typeof(string))
                return (T)(object)body;
            return JsonConvert.DeserializeObject<T>(body);
        }
    }
}
