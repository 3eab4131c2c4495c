/*
 * Builds and runs one GraphQL query that loads a single entity by id with a chosen set of fields,
 * and returns that entity's object from the response. The selection provider supplies the root
 * field and the field names. The identity accessor turns the caller's context into query
 * variables, and the client sends the text. The query always declares one non-null $id variable,
 * so the variables object has to provide id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using QUAVAZO.DataDictionary;

namespace QUAVAZO.DSL.DataAdapters.GraphQLAdapter
{
    /// <summary>
    /// Perform GraphQL fetches for an entity.
    /// </summary>
    public sealed class GraphQlPrefetcher
    {
        private readonly IGraphQlClient _client;
        private readonly IGraphQlSelectionProvider _selection;
        private readonly IGraphQlIdentityAccessor _identity;

        public GraphQlPrefetcher(IGraphQlClient client, IGraphQlSelectionProvider selection, IGraphQlIdentityAccessor identity)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));
            _identity = identity ?? throw new ArgumentNullException(nameof(identity));
        }

        public async Task<JObject> FetchAsync(IEntityDefinition entity, IEnumerable<IFieldReference> fields, object runtimeContextOrEntityForIdentity, CancellationToken ct = default)
        {
            if (entity == null) throw new ArgumentNullException(nameof(entity));
            if (fields == null) throw new ArgumentNullException(nameof(fields));

            var rootField = _selection.GetRootField(entity);
            // Without a root field no query can be addressed, so this fails before anything is
            // sent.
            if (string.IsNullOrWhiteSpace(rootField))
                throw new InvalidOperationException($"No GraphQL root field mapping for entity '{entity.Name}'.");

            var selectionSet = BuildSelection(entity, fields);
            var (query, variables) = BuildQuery(rootField, selectionSet, _identity.GetVariables(entity, runtimeContextOrEntityForIdentity));

            var result = await _client.ExecuteAsync(query, variables, ct).ConfigureAwait(false);
            // A null response, a missing data property or a non-object value under the root field
            // all yield null. The response's errors array is not examined.
            var data = result?["data"] as JObject;
            return data?[rootField] as JObject;
        }

        private string BuildSelection(IEntityDefinition entity, IEnumerable<IFieldReference> fields)
        {
            var sb = new StringBuilder();
            sb.AppendLine("{");
            foreach (var f in fields)
            {
                var name = _selection.GetFieldName(entity, f);
                if (string.IsNullOrWhiteSpace(name)) name = f.Code;

                // GraphQL requires a sub-selection on object fields. Only id is requested, so no
                // other nested values are loaded.
                if (f.ChildEntity != null)
                {
                    // Minimal nested selection: only the nested id is requested
                    sb.Append("  ").Append(name).AppendLine(" { id }");
                }
                else
                {
                    sb.Append("  ").AppendLine(name);
                }
            }
            sb.AppendLine("}");
            return sb.ToString();
        }

        private (string query, object variables) BuildQuery(string rootField, string selection, object variables)
        {
            // For root customer with fields code and name, this gives query($id: ID!) {
            // customer(id: $id) { code name } } with one field per line inside the braces.
            var q = "query($id: ID!) { " + rootField + "(id: $id) " + selection + " }";
            return (q, variables);
        }
    }
}
