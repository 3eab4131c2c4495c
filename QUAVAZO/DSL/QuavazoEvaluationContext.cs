using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUAVAZO.Common;
using QUAVAZO.DataDictionary;
using QUAVAZO.DSL.Context;
using QUAVAZO.DSL.DataAdapters;
using QUAVAZO.DSL.Handlerbars;
using QUAVAZO.DSL.Runtime;
using QUAVAZO.DSL.Runtime.Functions;

namespace QUAVAZO.DSL
{
    /// <summary>
    /// Universal evaluation context for QUAVAZO DSL computations.
    /// 
    /// This context is independent of any workflow, rule, or service architecture.
    /// It can be populated with:
    /// - Entities (by name)
    /// - Parameters (by code)
    /// - Identities (for lazy loading via adapters)
    /// 
    /// The context provides a single source of truth for:
    /// - Which entities are currently loaded
    /// - Which parameters are available
    /// - Lazy entity resolution via adapters
    /// 
    /// Usage:
    /// <code>
    /// var context = new QuavazoEvaluationContext(adapterRegistry)
    ///     .AddIdentity(new EntityIdentity("account", tenantId, accountId))
    ///     .AddIdentity(new EntityIdentity("member", tenantId, memberId))
    ///     .SetParameter("memberTierId", 2)
    ///     .SetParameter("currentMinutes", 4.0m);
    /// 
    /// // Pre-load needed entities before evaluation
    /// var missing = await context.EnsurePathsAsync(new[] { "account.balance" });
    /// </code>
    /// </summary>
    public sealed class QuavazoEvaluationContext
    {
        /// <summary>
        /// Null when built with the parameterless constructor; EnsureEntityAsync then marks every
        /// unloaded entity as failed without trying to resolve it.
        /// </summary>
        private readonly IEntityAdapterRegistry? _adapters;
        private readonly Dictionary<string, EntityIdentity> _identities;
        private readonly Dictionary<string, object?> _entities = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, object?> _parameters = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Names whose lazy load already failed. Ensure calls return false for them at once until
        /// they are cleared, set directly or re-identified.
        /// </summary>
        private readonly HashSet<string> _failedEntities = new(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _failedParameters = new(StringComparer.OrdinalIgnoreCase);

        // Parameter provider for fallback resolution
        private readonly IParameterContext? _parameterSource;

        // Data dictionary for enum resolution
        private readonly IDataDictionary? _dataDictionary;

        // Default property preprocessor for expression preprocessing
        private ExpressionPreprocessor? _defaultPropertyPreprocessor;

        // Maps QUAVAZO entity name (e.g. "Invoice") → resolved entity type code
        // (e.g. "strategymanagement.Invoice"), used to build Handlebars alias accessors.
        private readonly Dictionary<string, string> _entityTypeCodes = new(StringComparer.OrdinalIgnoreCase);

        // Memoized alias maps keyed by entity type code.
        private readonly Dictionary<string, Dictionary<string, string>?> _aliasMapCache = new(StringComparer.OrdinalIgnoreCase);

        // Singleton empty alias map for entities with no aliases.
        private static readonly Dictionary<string, string> _emptyAliasMap = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Default property preprocessor for expression preprocessing.
        /// When configured, entity references without explicit property access
        /// are auto-resolved based on their entity type name.
        /// </summary>
        public ExpressionPreprocessor? DefaultPropertyPreprocessor => _defaultPropertyPreprocessor;

        /// <summary>
        /// The entities currently loaded in the context.
        /// </summary>
        public IReadOnlyDictionary<string, object?> Entities => _entities;

        /// <summary>
        /// The parameters currently loaded in the context.
        /// </summary>
        public IReadOnlyDictionary<string, object?> Parameters => _parameters;

        /// <summary>
        /// Creates an empty context without lazy loading support.
        /// Entities can still be set manually via SetEntity().
        /// </summary>
        public QuavazoEvaluationContext()
        {
            _adapters = null;
            _identities = new Dictionary<string, EntityIdentity>(StringComparer.OrdinalIgnoreCase);
            _parameterSource = null;
        }

        /// <summary>
        /// Creates a context with adapter registry for lazy entity resolution.
        /// </summary>
        /// <param name="adapters">The adapter registry for resolving entities</param>
        /// <param name="identities">Optional pre-configured identities</param>
        /// <param name="parameters">Optional parameter provider for fallback parameter resolution</param>
        /// <param name="dataDictionary">Optional data dictionary for enum value resolution</param>
        public QuavazoEvaluationContext(IEntityAdapterRegistry adapters,
            IEnumerable<EntityIdentity>? identities = null,
            IParameterContext? parameters = null,
            IDataDictionary? dataDictionary = null)
        {
            _adapters = adapters;
            // ToDictionary throws on two identities with the same entity name, compared
            // case-insensitively, so callers must pass at most one identity per entity.
            _identities = identities?.ToDictionary(e => e.EntityName, StringComparer.OrdinalIgnoreCase)
                ?? new Dictionary<string, EntityIdentity>(StringComparer.OrdinalIgnoreCase);
            _parameterSource = parameters;
            _dataDictionary = dataDictionary;
        }

        #region Identity Management

        /// <summary>
        /// Registers an entity identity for lazy loading.
        /// The entity will be resolved when first accessed via path expressions.
        /// </summary>
        public QuavazoEvaluationContext AddIdentity(EntityIdentity identity)
        {
            if (identity == null) throw new ArgumentNullException(nameof(identity));
            // Re-registering with a different identity invalidates any cached data and
            // clears failure status so we can retry the lookup with the updated identity.
            if (_identities.TryGetValue(identity.EntityName, out var existing))
            {
                // Re-adding an equal identity keeps the loaded entity, so repeated registration
                // does not force a reload.
                if (!existing.Equals(identity))
                {
                    _entities.Remove(identity.EntityName);
                    _failedEntities.Remove(identity.EntityName);
                }
            }
            else
            {
                // A first identity also allows a retry of a lookup that failed without one.
                _failedEntities.Remove(identity.EntityName);
            }
            _identities[identity.EntityName] = identity;
            return this;
        }

        #endregion

        #region Entity Management

        /// <summary>
        /// Sets an entity directly (without identity-based lazy loading).
        /// </summary>
        public QuavazoEvaluationContext SetEntity(string name, object? entity)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));

            _entities[name] = entity;
            // A directly set entity, even a null one, counts as loaded from now on, so a stale
            // failure mark must not hide it.
            _failedEntities.Remove(name);
            return this;
        }

        /// <summary>
        /// Sets an entity with a known resolved type code for Handlebar alias accessors.
        /// </summary>
        public QuavazoEvaluationContext SetEntity(string name, object? entity, string? entityTypeCode)
        {
            SetEntity(name, entity);
            if (!string.IsNullOrEmpty(entityTypeCode))
                RegisterEntityType(name, entityTypeCode);
            return this;
        }

        /// <summary>
        /// Registers the resolved entity type code for a QUAVAZO entity name.
        /// </summary>
        public QuavazoEvaluationContext RegisterEntityType(string entityName, string entityTypeCode)
        {
            if (string.IsNullOrEmpty(entityName)) throw new ArgumentNullException(nameof(entityName));
            if (string.IsNullOrEmpty(entityTypeCode)) throw new ArgumentNullException(nameof(entityTypeCode));
            _entityTypeCodes[entityName] = entityTypeCode;
            return this;
        }

        /// <summary>
        /// Returns true when a resolved entity type code is registered for the given entity name.
        /// </summary>
        public bool HasEntityTypeCode(string entityName) =>
            !string.IsNullOrEmpty(entityName) && _entityTypeCodes.ContainsKey(entityName);

        /// <summary>
        /// Post-processes an entity dictionary: replaces integer enum IDs with their string display values.
        /// </summary>
        public QuavazoEvaluationContext ResolveEntityEnums(string entityName, IDictionary<string, FieldReference> fieldDefs)
        {
            if (_dataDictionary == null || fieldDefs == null) return this;
            if (!_entities.TryGetValue(entityName, out var entity)) return this;
            // Enum resolution only rewrites dictionary-shaped entities in place; typed objects and
            // missing entities are left unchanged.
            if (entity is IDictionary<string, object?> dict)
            {
                _dataDictionary.ResolveEntityEnumValues(dict, fieldDefs);
            }
            return this;
        }

        /// <summary>
        /// Sets a parameter value.
        /// </summary>
        public QuavazoEvaluationContext SetParameter(string name, object? value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));

            _parameters[name] = value;
            _failedParameters.Remove(name);
            return this;
        }

        /// <summary>
        /// Sets multiple parameters from an enumerable of QUAVAZOParameterValue.
        /// </summary>
        public QuavazoEvaluationContext SetParameters(IEnumerable<QUAVAZOParameterValue>? parameters)
        {
            if (parameters == null) return this;

            foreach (var param in parameters)
            {
                SetParameter(param.Code, param.Value);
            }
            return this;
        }

        /// <summary>
        /// Gets an entity by name. Returns null if not found.
        /// </summary>
        public TEntity? GetEntity<TEntity>(string name) where TEntity : class
        {
            if (_entities.TryGetValue(name, out var entity))
                return entity as TEntity;
            return null;
        }

        /// <summary>
        /// Gets an entity by name as object. Returns null if not found.
        /// </summary>
        public object? GetEntity(string name)
        {
            _entities.TryGetValue(name, out var entity);
            return entity;
        }

        /// <summary>
        /// Tries to get an entity by name.
        /// </summary>
        public bool TryGetEntity<TEntity>(string name, out TEntity? entity) where TEntity : class
        {
            entity = null;
            if (_entities.TryGetValue(name, out var e))
            {
                entity = e as TEntity;
                return entity != null;
            }
            return false;
        }

        /// <summary>
        /// Gets a parameter value by name and tries to convert it to the specified type.
        /// Returns default if the parameter doesn't exist or conversion fails.
        /// </summary>
        public T? GetParameter<T>(string name)
        {
            if (_parameters.TryGetValue(name, out var value))
            {
                // A stored null falls through to ChangeType, which throws for value types and is
                // caught, so the result is default rather than an exception.
                if (value is T typed) return typed;
                try
                {
                    // ChangeType works only for IConvertible values; a string such as "4.0"
                    // converted to decimal is parsed with the current culture.
                    return (T)Convert.ChangeType(value!, typeof(T));
                }
                catch
                {
                    return default;
                }
            }
            return default;
        }

        /// <summary>
        /// Gets a parameter value by name as object. Returns null if not found.
        /// </summary>
        public object? GetParameter(string name)
        {
            _parameters.TryGetValue(name, out var value);
            return value;
        }

        /// <summary>
        /// Tries to get a parameter by name and cast it to the specified type.
        /// Returns false if not found or type doesn't match.
        /// Uses Convert.ChangeType for type widening (int -> decimal, int -> double, etc.)
        /// </summary>
        public bool TryGetParameter<T>(string name, out T? value)
        {
            value = default;
            if (_parameters.TryGetValue(name, out var param))
            {
                if (param is T typed)
                {
                    value = typed;
                    return true;
                }

                // Try type widening via Convert.ChangeType
                try
                {
                    // A failed conversion returns false even though the parameter exists, so false
                    // does not prove the name is absent.
                    value = (T)Convert.ChangeType(param, typeof(T));
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if an entity is loaded (exists in the context).
        /// </summary>
        public bool HasEntity(string name) => _entities.ContainsKey(name);

        /// <summary>
        /// Checks if a parameter is loaded (exists in the context).
        /// </summary>
        public bool HasParameter(string name) => _parameters.ContainsKey(name);

        /// <summary>
        /// Checks if an identity is registered for an entity.
        /// </summary>
        public bool HasIdentity(string entityName) => _identities.ContainsKey(entityName);

        #endregion

        #region Lazy Loading (Entities and Parameters)

        /// <summary>
        /// Ensures all entities referenced by the given paths are resolved.
        /// This should be called before synchronous evaluation when using lazy loading.
        /// 
        /// Paths can be:
        /// - Plain names without a dot, resolved as parameters: "memberTierId"
        /// - Dotted paths, whose root is resolved as an entity: "account.balance"
        /// 
        /// Returns a list of paths that could not be ensured (e.g., missing identity or load failure).
        /// </summary>
        public async Task<IReadOnlyList<string>> EnsurePathsAsync(IEnumerable<string> paths)
        {
            var missing = new List<string>();
            foreach (var path in paths ?? Enumerable.Empty<string>())
            {
                if (string.IsNullOrWhiteSpace(path)) continue;

                // Normalize path - remove "this." prefix used by some rule engines
                var normalizedPath = path.Trim();
                // Only the lowercase "this." prefix is stripped, and the check is ordinal. Leading
                // dots are removed after it, so "this..x" becomes "x".
                if (normalizedPath.StartsWith("this.", StringComparison.Ordinal))
                    normalizedPath = normalizedPath.Substring(5);
                while (normalizedPath.StartsWith(".", StringComparison.Ordinal))
                    normalizedPath = normalizedPath.Substring(1);

                var dot = normalizedPath.IndexOf('.');
                if (dot < 0)
                {
                    // Simple name without dot - resolved as a parameter
                    if (!await EnsureParameterAsync(normalizedPath).ConfigureAwait(false))
                    {
                        // Parameter misses report the normalized name, while entity misses below
                        // report the caller's original path.
                        missing.Add(normalizedPath);
                    }
                    continue;
                }

                // Path has dot - extract root entity name
                var entityName = normalizedPath.Substring(0, dot);
                if (!await EnsureEntityAsync(entityName).ConfigureAwait(false))
                    missing.Add(path); // Preserve original path in error message
            }
            return missing;
        }

        /// <summary>
        /// Ensures an entity is resolved and loaded into the context.
        /// Returns true if the entity is now available.
        /// </summary>
        public async Task<bool> EnsureEntityAsync(string entityName)
        {
            if (string.IsNullOrEmpty(entityName))
                return false;

            // Already loaded?
            if (_entities.ContainsKey(entityName))
                return true;

            // Previously failed?
            if (_failedEntities.Contains(entityName))
                return false;

            if (_adapters == null)
            {
                _failedEntities.Add(entityName);
                return false;
            }

            // Try identity-based resolution first
            if (_identities.TryGetValue(entityName, out var identity))
            {
                try
                {
                    // An adapter exception or a null result falls through to name-only resolution
                    // instead of failing at once.
                    var (success, entity) = await _adapters.TryResolveEntityAsync(identity).ConfigureAwait(false);
                    if (success && entity != null)
                    {
                        _entities[entityName] = entity;
                        return true;
                    }
                }
                catch
                {
                    // Fall through to direct resolution
                }
            }

            // Try direct resolution by name
            try
            {
                // The cast picks the overload that resolves by entity name without an identity.
                var (success, entity) = await _adapters.TryResolveEntityAsync((object?)null, entityName).ConfigureAwait(false);
                if (success && entity != null)
                {
                    _entities[entityName] = entity;
                    return true;
                }
            }
            catch
            {
                // Entity resolution failed
            }

            // The failure is cached, so later calls skip both resolution attempts until
            // ClearFailedEntities, SetEntity or a changed identity.
            _failedEntities.Add(entityName);
            return false;
        }

        /// <summary>
        /// Ensures a parameter is loaded into the context.
        /// Returns true if the parameter is now available.
        /// </summary>
        public async Task<bool> EnsureParameterAsync(string paramName)
        {
            if (string.IsNullOrEmpty(paramName))
                return false;

            // Already loaded?
            if (_parameters.ContainsKey(paramName))
                return true;

            // Previously failed?
            if (_failedParameters.Contains(paramName))
                return false;

            // Try parameter source
            if (_parameterSource != null && _parameterSource.TryGet(paramName, out var value))
            {
                // Values from the parameter source are cached here, so later changes in the source
                // are not seen until Reset.
                _parameters[paramName] = value;
                return true;
            }

            _failedParameters.Add(paramName);
            return false;
        }

        /// <summary>
        /// Clears the failed entities tracking, allowing retry via EnsurePathsAsync.
        /// </summary>
        public QuavazoEvaluationContext ClearFailedEntities()
        {
            _failedEntities.Clear();
            return this;
        }

        /// <summary>
        /// Clears the failed parameters tracking, allowing retry via EnsurePathsAsync.
        /// </summary>
        public QuavazoEvaluationContext ClearFailedParameters()
        {
            _failedParameters.Clear();
            return this;
        }

        /// <summary>
        /// Resets all tracking and loaded data.
        /// </summary>
        public QuavazoEvaluationContext Reset()
        {
            // Identities, entity type codes and the alias cache survive a reset, so entities can
            // be lazily reloaded with the same identities afterwards.
            _entities.Clear();
            _parameters.Clear();
            _failedEntities.Clear();
            _failedParameters.Clear();
            return this;
        }

        /// <summary>
        /// Snapshots the current parameter keys so a caller can later
        /// drop any parameters added after this point.
        /// </summary>
        public IReadOnlyCollection<string> SnapshotParameterKeys() =>
            new HashSet<string>(_parameters.Keys, _parameters.Comparer);

        /// <summary>
        /// Restores the parameter dictionary to a prior snapshot, removing
        /// any keys that were added since the snapshot was taken.
        /// </summary>
        public void RestoreParameterSnapshot(IReadOnlyCollection<string> snapshot)
        {
            // Only keys added since the snapshot are removed. Values overwritten after the
            // snapshot are not rolled back.
            var stale = _parameters.Keys.Where(k => !snapshot.Contains(k)).ToList();
            foreach (var k in stale) _parameters.Remove(k);
        }

        /// <summary>
        /// Configures default property resolution for expressions.
        /// When entities are referenced without explicit property access, the default property
        /// will be automatically appended.
        /// 
        /// Example: "count(donot)" becomes "count(donot.code)" when donot is configured.
        /// </summary>
        /// <param name="entityNames">Entity names that should have default property applied</param>
        /// <param name="defaultProperty">Property name to append (defaults to "Code")</param>
        public QuavazoEvaluationContext ConfigureDefaultPropertyEntities(IEnumerable<string> entityNames, string defaultProperty = "Code")
        {
            _defaultPropertyPreprocessor = new ExpressionPreprocessor(entityNames, defaultProperty);
            return this;
        }

        /// <summary>
        /// Adds an entity to the default property configuration.
        /// </summary>
        public QuavazoEvaluationContext AddDefaultPropertyEntity(string entityName)
        {
            // Has no effect until ConfigureDefaultPropertyEntities has created the preprocessor.
            _defaultPropertyPreprocessor?.AddEntity(entityName);
            return this;
        }

        /// <summary>
        /// Adds multiple entities to the default property configuration.
        /// </summary>
        public QuavazoEvaluationContext AddDefaultPropertyEntities(IEnumerable<string> entityNames)
        {
            _defaultPropertyPreprocessor?.AddEntities(entityNames);
            return this;
        }

        #endregion

        #region Conversion

        /// <summary>
        /// Converts this context to a dictionary of variables suitable for CEL evaluation.
        /// Entity names and parameter codes become top-level variables.
        /// Entities are wrapped to allow case-insensitive member access; parameters are
        /// also exposed through a case-insensitive "param" map.
        /// </summary>
        public IDictionary<string, object?> ToCelVariables()
        {
            // The top-level map is case-sensitive, so the keys here keep the exact casing stored
            // in the context.
            var vars = new Dictionary<string, object?>(StringComparer.Ordinal);

            // Entity names are used as-is in CEL expressions and must NOT be downcased.
            foreach (var entry in _entities)
            {
                vars[entry.Key] = CaseInsensitiveEntityWrapper.Wrap(entry.Value, true);
            }

            // String parameter values are lowercased; other values are passed through.
            foreach (var entry in _parameters)
            {
                // Lowercasing string values lets CEL string comparisons ignore case. For example,
                // "Gold" reaches the expression as "gold", so literals in expressions must be
                // lowercase.
                vars[entry.Key] = entry.Value is string s ? s.ToLowerInvariant() : entry.Value;
            }

            // Also wrap parameters in a case-insensitive "param" map so expressions can
            // use CEL idiomatic single-level access: param.code, param.amount, etc.
            // Exposed alongside flat access (code, amount) for callers that prefer it.
            if (_parameters.Count > 0)
            {
                var paramMap = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
                foreach (var entry in _parameters)
                {
                    paramMap[entry.Key] = entry.Value is string s ? s.ToLowerInvariant() : entry.Value;
                }
                vars["param"] = paramMap;
            }

            return vars;
        }

        /// <summary>
        /// Converts this context to a dictionary suitable for Handlebars template resolution.
        /// </summary>
        public IDictionary<string, object?> ToHandlebarsContext()
        {
            var context = new Dictionary<string, object?>(StringComparer.Ordinal);
            foreach (var entry in _entities)
            {
                // Only entities with a registered type code are wrapped; the rest are passed
                // through as-is, with no alias keys.
                if (_entityTypeCodes.TryGetValue(entry.Key, out var entityTypeCode))
                {
                    context[entry.Key] = WrapEntityWithHandlebarAliases(entry.Value, entityTypeCode);
                }
                else
                {
                    context[entry.Key] = entry.Value;
                }
            }
            foreach (var entry in _parameters)
                context[entry.Key] = ConvertForHandlebars(entry.Value);

            // Expose parameters under a "param" namespace so Handlebars templates can use {{param.Code}} syntax.
            // Handlebars.Net requires literal path segments; variable indirection like {{[param][code]}} is not supported.
            // Exposed alongside flat access ({{Code}}) for callers that prefer it.
            if (_parameters.Count > 0)
            {
                var paramMap = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
                foreach (var entry in _parameters)
                    paramMap[entry.Key] = ConvertForHandlebars(entry.Value);
                context["param"] = paramMap;
            }

            return context;
        }

        /// <summary>
        /// Recursively converts override values to handlebars-safe CLR equivalents.
        /// JObject → Dictionary, JArray → List, JValue → unwrapped CLR scalar.
        /// Already-converted values pass through unchanged.
        /// </summary>
        private static object? ConvertForHandlebars(object? value)
        {
            if (value is JObject jObj)
            {
                var dict = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
                foreach (var prop in jObj.Properties())
                    dict[prop.Name] = ConvertForHandlebars(prop.Value);
                return dict;
            }
            if (value is JArray jArr)
            {
                var list = new List<object?>(jArr.Count);
                foreach (var item in jArr)
                    list.Add(ConvertForHandlebars(item));
                return list;
            }
            if (value is JValue jVal)
                return jVal.Value;
            return value;
        }

        /// <summary>
        /// Wraps an entity with alias resolution.
        /// 
        /// Returns null for a null entity. Otherwise the entity is wrapped with
        /// HandlebarAliasEntityWrapper, using the alias map for its entity type
        /// (or an empty map when no aliases are configured), which:
        ///    - Forwards all normal dictionary operations to the wrapped entity
        ///    - Also exposes handlebar aliases as accessible keys
        /// 
        /// For example, if entity type "account" has:
        /// - Code: "bal"
        /// - Handlebar: "account_balance"
        /// 
        /// Both `Account["bal"]` and `Account["account_balance"]` will work
        /// via the wrapper's this[] indexer.
        /// </summary>
        private object? WrapEntityWithHandlebarAliases(object? entity, string entityTypeCode)
        {
            if (entity == null) return null;

            // Try to get or build the alias map for this entity type
            var aliasMap = GetOrBuildAliasMap(entityTypeCode) ?? _emptyAliasMap;

            // Wrap the entity to forward operations and resolve handlebar aliases
            return new HandlebarAliasEntityWrapper(entity, aliasMap);
        }

        /// <summary>
        /// Gets the alias map for an entity type, or builds it on first access.
        /// 
        /// Returns null if:
        /// - Data dictionary not available
        /// - Entity type code not found
        /// - Entity has no field handlebars
        /// 
        /// Caches both successful results and null to avoid repeated lookups.
        /// </summary>
        private Dictionary<string, string>? GetOrBuildAliasMap(string entityTypeCode)
        {
            // Return cached value if available
            if (_aliasMapCache.TryGetValue(entityTypeCode, out var cached))
                return cached;

            // No data dictionary - can't resolve handlebars
            if (_dataDictionary == null)
            {
                // Null is cached too. A data dictionary is only supplied through the constructor,
                // so this result cannot change later.
                _aliasMapCache[entityTypeCode] = null;
                return null;
            }

            // Resolve handlebars for this entity type
            var entityHandlebar = _dataDictionary.GetEntityHandlebars(entityTypeCode);

            // No field handlebars configured
            if (entityHandlebar?.FieldHandlebars == null || entityHandlebar.FieldHandlebars.Count == 0)
            {
                _aliasMapCache[entityTypeCode] = null;
                return null;
            }

            // Build mapping: handlebar alias → field code
            // e.g., "account_balance" → "bal"
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var hb in entityHandlebar.FieldHandlebars)
            {
                // Entries with no alias or no code are skipped. If two fields share an alias, the
                // later entry wins.
                if (!string.IsNullOrEmpty(hb.Handlebar) && !string.IsNullOrEmpty(hb.Code))
                {
                    map[hb.Handlebar] = hb.Code!;
                }
            }

            // Cache the result
            _aliasMapCache[entityTypeCode] = map;
            return map;
        }

        #endregion
    }
}
