/*
 * Provides simple implementations of the three GraphQL collaborators: a fixed entity-to-root-field
 * table, an id extractor for query variables, and an HTTP client that posts queries as JSON.
 * Together they let GraphQlPrefetcher issue a by-id query for Customer or Order entities against a
 * single endpoint.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using QUAVAZO.DataDictionary;

namespace QUAVAZO.DSL.DataAdapters.GraphQLAdapter
{
    // Lightweight sample implementations for GraphQL prefetching.
    // Applications should replace these with real implementations (HttpClient, selection mapping, identity mapping).

    public sealed class SampleSelectionProvider : IGraphQlSelectionProvider
    {
        /// <summary>
        /// Keys are matched case-insensitively against the entity Name, not its Code. Unlisted
        /// entities get null, which makes the prefetcher throw.
        /// </summary>
        private readonly Dictionary<string, string> _roots = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"Customer", "customer"},
            {"Order", "order"}
        };

        public string GetRootField(IEntityDefinition entity) => _roots.TryGetValue(entity.Name, out var r) ? r : null;
        /// <summary>
        /// Fields are requested under their own code, with no renaming.
        /// </summary>
        public string GetFieldName(IEntityDefinition entity, IFieldReference field) => field.Code;
        public string GetNestedSelection(IEntityDefinition entity, IFieldReference field) => null;
    }

    public sealed class SampleIdentityAccessor : IGraphQlIdentityAccessor
    {
        public object GetVariables(IEntityDefinition entity, object instanceOrContext)
        {
            // JSON is checked first, then a string-keyed dictionary. The id is turned into a
            // string for the query's ID! variable, and a dictionary id that is null becomes a null
            // id.
            if (instanceOrContext is JObject jo && jo["id"] != null) return new { id = jo["id"].ToString() };
            if (instanceOrContext is IDictionary<string, object> dict && dict.TryGetValue("id", out var v)) return new { id = v?.ToString() };
            throw new InvalidOperationException("Cannot resolve GraphQL variables (e.g., id) from context.");
        }
    }

    public sealed class SimpleGraphQlClient : IGraphQlClient, IDisposable
    {
        private readonly HttpClient _http;
        private readonly string _endpoint;

        public SimpleGraphQlClient(string endpoint, HttpClient httpClient = null)
        {
            _endpoint = endpoint ?? throw new ArgumentNullException(nameof(endpoint));
            // Dispose disposes this HttpClient even when the caller supplied it.
            _http = httpClient ?? new HttpClient();
        }

        public async Task<JObject> ExecuteAsync(string query, object variables = null, CancellationToken ct = default)
        {
            var payload = new { query = query, variables = variables };
            var json = JsonConvert.SerializeObject(payload);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            using var resp = await _http.PostAsync(_endpoint, content, ct).ConfigureAwait(false);
            // A non-success HTTP status throws before the body is read.
            resp.EnsureSuccessStatusCode();
            var body = await resp.Content.ReadAsStringAsync().ConfigureAwait(false);
            return JsonConvert.DeserializeObject<JObject>(body);
        }

        public void Dispose() => _http?.Dispose();
    }
}
