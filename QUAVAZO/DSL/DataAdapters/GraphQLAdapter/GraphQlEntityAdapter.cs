/*
 * Reads entity values out of GraphQL results already held in memory, as Newtonsoft JSON tokens or
 * as generic or non-generic dictionaries. TryGetEntityAsync(object) picks the entity's subtree out
 * of a response root under the root field that the selection provider maps. TryGetAsync then reads
 * single fields from that subtree under provider-mapped names. Both return completed tasks holding
 * a success flag and a value, and report failure instead of throwing for absent keys, nulls or
 * unsupported shapes. Lookup by identity always fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using QUAVAZO.DataDictionary;

namespace QUAVAZO.DSL.DataAdapters.GraphQLAdapter
{
    /// <summary>
    /// Minimal adapter for GraphQL-backed results.
    /// Resolution never fetches from the network; it reads from the provided root object.
    /// </summary>
    public sealed class GraphQlEntityAdapter : IEntityAdapter
    {
        /// <summary>
        /// Maps the entity and its fields to the GraphQL names under which values are looked up.
        /// </summary>
        private readonly IGraphQlSelectionProvider _selection;
        private readonly IEntityDefinition _entity;

        public GraphQlEntityAdapter(IGraphQlSelectionProvider selectionProvider, IEntityDefinition entity)
        {
            _selection = selectionProvider ?? throw new ArgumentNullException(nameof(selectionProvider));
            _entity = entity ?? throw new ArgumentNullException(nameof(entity));
        }

        /// <summary>
        /// Code is preferred, and Name is used only when Code is null. Register(adapter) in the
        /// registry keys on this value.
        /// </summary>
        public string EntityName => _entity?.Code ?? _entity?.Name;

        public Task<(bool Success, object Value)> TryGetEntityAsync(EntityIdentity identity)
        {
            // GraphQL adapter does not perform remote lookups for entity identities.
            return Task.FromResult<(bool Success, object Value)>((false, null));
        }

        public Task<(bool Success, object Value)> TryGetEntityAsync(object root)
        {
            if (root == null)
                return Task.FromResult<(bool Success, object Value)>((false, null));

            // When the provider has no mapping, the entity's own code or name is tried as the key.
            var rootField = _selection.GetRootField(_entity) ?? EntityName;

            if (root is JToken jroot)
            {
                var token = jroot[rootField];
                // A JSON null and an absent key both count as not found, so a response whose root
                // field is null fails rather than yielding a null token.
                if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
                    return Task.FromResult<(bool Success, object Value)>((false, null));
                return Task.FromResult<(bool Success, object Value)>((true, token));
            }

            if (root is System.Collections.Generic.IDictionary<string, object> dict)
            {
                // A present key holding null is treated like a missing one, matching the JSON
                // branch.
                if (dict.TryGetValue(rootField, out var v) && v != null)
                    return Task.FromResult<(bool Success, object Value)>((true, v));
                return Task.FromResult<(bool Success, object Value)>((false, null));
            }

            if (root is IDictionary nongen)
            {
                // A stored null fails the same way as a missing key.
                if (nongen.Contains(rootField))
                {
                    var v = nongen[rootField];
                    if (v != null) return Task.FromResult<(bool Success, object Value)>((true, v));
                }
                return Task.FromResult<(bool Success, object Value)>((false, null));
            }

            return Task.FromResult<(bool Success, object Value)>((false, null));
        }

        public Task<(bool Success, object Value)> TryGetAsync(object instance, IFieldReference field)
        {
            if (instance == null || field == null)
                return Task.FromResult<(bool Success, object Value)>((false, null));

            // The provider's name wins, and a blank or whitespace name falls back to the field
            // code.
            var name = _selection.GetFieldName(_entity, field);
            if (string.IsNullOrWhiteSpace(name)) name = field.Code;

            // Handle Newtonsoft JSON tokens
            if (instance is JToken jt)
            {
                var token = jt[name];
                // On a miss, DictionaryKey fields get a second try under the raw code. This only
                // matters when the mapped name differs from the code.
                if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
                {
                    // If DictionaryKey fallback requested, try field.Code directly
                    if (field.Source == FieldSource.DictionaryKey)
                    {
                        token = jt[field.Code];
                        if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
                            return Task.FromResult<(bool Success, object Value)>((false, null));
                        return Task.FromResult<(bool Success, object Value)>((true, token));
                    }

                    return Task.FromResult<(bool Success, object Value)>((false, null));
                }

                return Task.FromResult<(bool Success, object Value)>((true, token));
            }

            // Handle generic dictionaries
            if (instance is System.Collections.Generic.IDictionary<string, object> dict)
            {
                // Unlike the JSON branch, a present key holding null succeeds here with a null
                // value, so success does not imply non-null.
                if (dict.TryGetValue(name, out var v)) return Task.FromResult<(bool Success, object Value)>((true, v));
                if (field.Source == FieldSource.DictionaryKey && dict.TryGetValue(field.Code, out v)) return Task.FromResult<(bool Success, object Value)>((true, v));
                return Task.FromResult<(bool Success, object Value)>((false, null));
            }

            if (instance is IDictionary nongen)
            {
                // As with the generic dictionary, a stored null is returned as a successful null
                // value.
                if (nongen.Contains(name)) return Task.FromResult<(bool Success, object Value)>((true, nongen[name]));
                if (field.Source == FieldSource.DictionaryKey && nongen.Contains(field.Code)) return Task.FromResult<(bool Success, object Value)>((true, nongen[field.Code]));
                return Task.FromResult<(bool Success, object Value)>((false, null));
            }

            // Any other instance type, such as a plain object, is not read.
            return Task.FromResult<(bool Success, object Value)>((false, null));
        }
    }
}
