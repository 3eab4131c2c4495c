/*
 * Maps entity names to adapters case-insensitively and routes entity and field resolution to the
 * adapter registered for a name. Registration replaces any earlier entry and returns the registry
 * for chaining. Lookups return null instead of throwing for an unknown or empty name.
 * TryResolveAsync first asks the adapter to pick the entity value out of a root object, then reads
 * a public instance property of that value by name through reflection. ClearAllCaches forwards to
 * each adapter that supports cache clearing.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading.Tasks;

namespace QUAVAZO.DSL.DataAdapters
{
    /// <summary>
    /// Adapter registry for service boundaries.
    /// Supports registration of concrete adapters by entity name and exposes
    /// a runtime resolver.
    /// </summary>
    public class ServiceEntityAdapterRegistry : IEntityAdapterRegistry
    {
        /// <summary>
        /// A concurrent map lets registration and lookup run from different threads.
        /// OrdinalIgnoreCase makes customer and Customer one entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, IEntityAdapter> _adapters
            = new ConcurrentDictionary<string, IEntityAdapter>(StringComparer.OrdinalIgnoreCase);

        public ServiceEntityAdapterRegistry Register(string entityName, IEntityAdapter adapter)
        {
            if (string.IsNullOrEmpty(entityName)) throw new ArgumentNullException(nameof(entityName));
            if (adapter == null) throw new ArgumentNullException(nameof(adapter));
            // Indexer assignment replaces an existing adapter for the name instead of failing.
            _adapters[entityName] = adapter;
            return this;
        }

        public ServiceEntityAdapterRegistry Register(IEntityAdapter adapter)
        {
            if (adapter == null) throw new ArgumentNullException(nameof(adapter));
            // The adapter's own name becomes the key, so an adapter without one cannot be found
            // later.
            if (string.IsNullOrEmpty(adapter.EntityName)) throw new ArgumentException("Adapter must have an EntityName", nameof(adapter));
            _adapters[adapter.EntityName] = adapter;
            return this;
        }

        public IEntityAdapter GetAdapter(QUAVAZO.DataDictionary.IEntityDefinition entity)
        {
            if (entity == null) return null;
            // Code takes priority over Name, the same order GraphQlEntityAdapter.EntityName uses,
            // so an adapter registered under its own name is found here.
            return GetAdapter(entity.Code ?? entity.Name);
        }

        public IEntityAdapter GetAdapter(string entityName)
        {
            if (string.IsNullOrEmpty(entityName)) return null;
            _adapters.TryGetValue(entityName, out var a);
            return a;
        }

        public async Task<(bool Success, object Value)> TryResolveEntityAsync(EntityIdentity identity)
        {
            if (identity == null) return (false, null);
            // A null or empty EntityName yields no adapter, and therefore failure.
            var adapter = GetAdapter(identity.EntityName);
            if (adapter == null) return (false, null);
            return await adapter.TryGetEntityAsync(identity).ConfigureAwait(false);
        }

        public async Task<(bool Success, object Value)> TryResolveEntityAsync(object root, string entityName)
        {
            var adapter = GetAdapter(entityName);
            if (adapter == null) return (false, null);
            return await adapter.TryGetEntityAsync(root).ConfigureAwait(false);
        }

        /// <summary>
        /// Resolve a property from a context object using entity adapters.
        /// The adapter maps the root into an entity representation whose public
        /// property with the requested name is then read.
        /// </summary>
        public async Task<(bool Success, object Value)> TryResolveAsync(object root, string entityName, string fieldName)
        {
            var (success, entity) = await TryResolveEntityAsync(root, entityName).ConfigureAwait(false);
            if (!success || entity == null) return (false, null);

            // If the adapter returned a POCO, use reflection to read the property.
            var prop = entity.GetType().GetProperty(fieldName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (prop == null) return (false, null);
            // A property that exists but holds null still counts as success.
            var val = prop.GetValue(entity);
            return (true, val);
        }

        public void ClearAllCaches()
        {
            foreach (var a in _adapters.Values)
            {
                // Adapters that do not implement this interface are skipped.
                if (a is lorlaVel.Entities.ModelFramework.IClearableCache ca) ca.ClearCache();
            }
        }
    }
}
