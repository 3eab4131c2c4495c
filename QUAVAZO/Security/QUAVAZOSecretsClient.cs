/*
 * Fetches an authentication secret from a secrets service over HTTP and parses it into an
 * AuthenticationSecret. The constructor wraps the given HttpClient and service URL in a RestClient
 * and keeps the access key, which each request passes to GetAsync.
 */
using lorlaVel.Connectors;
using lorlaVel.Extensions;
using System.Net.Http;
using System.Threading.Tasks;

namespace QUAVAZO.Security
{
    public class QUAVAZOSecretsClient
    {
        public RestClient Client => _client;
        private readonly System.Uri _baseServiceUri;
        private RestClient _client;
        private string _accessKey;
        public string BaseResourceUrl { get; }

        public QUAVAZOSecretsClient(HttpClient httpClient, string serviceUrl, string accessKey)
        {
            _client = new RestClient(httpClient, serviceUrl);
            _accessKey = accessKey;
        }

        /// <summary>
        /// Returns null when the service responds with an empty or whitespace body. Malformed JSON
        /// surfaces as a QUAVAZOException from LoadFromJson.
        /// </summary>
        public async Task<AuthenticationSecret> GetAuthenticationSecretAsync(SecretsStoreType storeType, string secretCode)
        {
            // The store segment is the enum member name produced by ToString, followed by the
            // secret code, under the v1 secrets path.
            var request = new RestRequest($"{BaseResourceUrl}/v1/secrets/{storeType.ToString()}/{secretCode}");
            var secret = await _client.GetAsync<string>(request, null, _accessKey).ConfigureAwait(false);
            if (secret.IsNotNullOrWhiteSpace()) return AuthenticationSecret.LoadFromJson(secret);
            else return null;
        }
    }
}
