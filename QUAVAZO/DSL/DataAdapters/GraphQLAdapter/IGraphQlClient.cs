/*
 * Runs a GraphQL query with optional variables and returns the response as a JObject.
 */
using Newtonsoft.Json.Linq;

namespace QUAVAZO.DSL.DataAdapters.GraphQLAdapter;

public interface IGraphQlClient
{
    Task<JObject> ExecuteAsync(string query, object? variables = null, CancellationToken ct = default);
}
