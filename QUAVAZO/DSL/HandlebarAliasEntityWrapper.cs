using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace QUAVAZO.DSL
{
    /// <summary>
    /// Wraps an entity/DTO object and exposes it as IDictionary&lt;string, object&gt;
    /// so Handlebars helpers using Convert.ChangeType(options.Hash["param"], T)
    /// can resolve values.
    /// Supports property access by name, __alias__ mapping, and indexer access for extension properties.
    /// </summary>
    internal sealed class HandlebarAliasEntityWrapper : IDictionary<string, object>
    {
        /// <summary>
        /// Shared across all instances and threads; reflection runs once per entity type no matter
        /// how many wrappers are built.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>> _typePropertyCache = new ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>>();
        private static readonly ConcurrentDictionary<Type, PropertyInfo> _typeIndexerCache = new ConcurrentDictionary<Type, PropertyInfo>();

        private readonly object _entity;
        /// <summary>
        /// Maps template aliases to property codes, for example alias "total" to code "OrderTotal".
        /// Lookups try the alias first and then fall back to the raw key.
        /// </summary>
        private readonly Dictionary<string, string> _aliasToCode;
        private readonly PropertyInfo _indexerProperty;
        private readonly Dictionary<string, PropertyInfo> _propertyCache;

        public HandlebarAliasEntityWrapper(object entity, Dictionary<string, string> aliasToCode)
        {
            // Both arguments are required; a null entity or alias map throws at construction
            // instead of on first lookup.
            _entity = entity ?? throw new ArgumentNullException(nameof(entity));
            _aliasToCode = aliasToCode ?? throw new ArgumentNullException(nameof(aliasToCode));

            var type = entity.GetType();
            // A dictionary is read through its entries, never through its own CLR properties.
            _propertyCache = entity is IDictionary ? new Dictionary<string, PropertyInfo>() : _typePropertyCache.GetOrAdd(type, BuildPropertyCache);
            // Finds a public string-keyed indexer ("Item") if the type has one; null when it does
            // not, which turns off extension-property lookup.
            _indexerProperty = _typeIndexerCache.GetOrAdd(type, t => t.GetProperty("Item", new[] { typeof(string) }));
        }

        /// <summary>
        /// Builds a cached property lookup dictionary for a type.
        /// Cached per-type so reflection runs only once per entity type.
        /// </summary>
        private static Dictionary<string, PropertyInfo> BuildPropertyCache(Type type)
        {
            // Case-insensitive, so templates may write "name" for a property Name. Indexed
            // properties are skipped because they cannot be read without arguments.
            var cache = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (prop.CanRead && prop.GetIndexParameters().Length == 0)
                {
                    cache[prop.Name] = prop;
                }
            }
            return cache;
        }

        public object this[string key]
        {
            // A missing key returns null instead of throwing, as Handlebars expects.
            get => TryGetValue(key, out var value) ? value : null;
            // Read-only view; every mutating member throws NotSupportedException.
            set => throw new NotSupportedException("HandlebarAliasEntityWrapper is read-only");
        }

        /// <summary>
        /// Lists property names (a dictionary's keys) and aliases only. Other keys reachable only
        /// through the indexer are never listed, so Count and enumeration leave them out.
        /// </summary>
        public ICollection<string> Keys
        {
            get
            {
                // Return all available keys: property names + alias keys
                var keys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var key in _propertyCache.Keys)
                    keys.Add(key);
                if (_entity is IDictionary entries)
                    foreach (var key in entries.Keys)
                        keys.Add(key.ToString());
                foreach (var key in _aliasToCode.Keys)
                    keys.Add(key);
                return keys;
            }
        }

        /// <summary>
        /// Values is not supported; enumerate the wrapper itself to get key and value pairs.
        /// </summary>
        public ICollection<object> Values => throw new NotSupportedException();
        public int Count => Keys.Count;
        public bool IsReadOnly => true;

        public void Add(string key, object value) => throw new NotSupportedException();
        public void Add(KeyValuePair<string, object> item) => throw new NotSupportedException();
        public void Clear() => throw new NotSupportedException();
        public bool Remove(string key) => throw new NotSupportedException();
        public bool Remove(KeyValuePair<string, object> item) => throw new NotSupportedException();

        public bool ContainsKey(string key)
        {
            if (string.IsNullOrEmpty(key)) return false;

            // Check direct property cache first
            if (_propertyCache.ContainsKey(key)) return true;

            // Check alias mapping
            if (_aliasToCode.TryGetValue(key, out var codeKey))
                return _propertyCache.ContainsKey(codeKey) || _indexerProperty != null;

            // Check indexer for custom entity properties
            if (_indexerProperty != null)
            {
                try
                {
                    // Calls the indexer to probe for the key; a null result or any exception means
                    // the key is absent.
                    var val = _indexerProperty.GetValue(_entity, new object[] { key });
                    return val != null;
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            return TryGetValue(item.Key, out var value) && Equals(value, item.Value);
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Resolution order: the alias is mapped to its code, then properties are checked, then the
        /// indexer. A direct property match wins over the indexer even when its value is null.
        /// </summary>
        public bool TryGetValue(string key, out object value)
        {
            value = null;
            if (string.IsNullOrEmpty(key)) return false;

            // Resolve alias to original CodeKey
            var resolvedKey = key;
            if (_aliasToCode.TryGetValue(key, out var codeKey))
                resolvedKey = codeKey;

            // Try cached direct property first
            if (_propertyCache.TryGetValue(resolvedKey, out var prop))
            {
                try
                {
                    value = WrapValueForHandlebars(prop.GetValue(_entity));
                    return true;
                }
                catch
                {
                    // A getter that throws is reported as a missing key so one failing property
                    // does not abort rendering.
                    return false;
                }
            }

            // Try indexer for custom entity properties (extension properties stored in Json/transient dictionaries)
            if (_indexerProperty != null)
            {
                try
                {
                    var indexerResult = _indexerProperty.GetValue(_entity, new object[] { resolvedKey });
                    if (indexerResult != null)
                    {
                        value = WrapValueForHandlebars(indexerResult);
                        return true;
                    }
                    // A null indexer result counts as not found, unlike a null property value,
                    // which counts as found.
                    return false;
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Wraps Dictionary&lt;string, T&gt; in DictionaryWrapper for Handlebars helper compatibility.
        /// </summary>
        private static object WrapValueForHandlebars(object value)
        {
            if (value == null) return null;

            var type = value.GetType();

            // Check if it's a Dictionary<string, T> or IDictionary<string, T>
            if (type.IsGenericType)
            {
                var genericDef = type.GetGenericTypeDefinition();
                // The concrete Dictionary/IDictionary case is checked first; the interface scan
                // below catches other implementations.
                if (genericDef == typeof(IDictionary<,>) || genericDef == typeof(Dictionary<,>))
                {
                    var args = type.GetGenericArguments();
                    if (args[0] == typeof(string))
                    {
                        return new DictionaryWrapper((IEnumerable)value);
                    }
                }
            }

            // Check if it implements IDictionary<string, T>
            foreach (var iface in type.GetInterfaces())
            {
                if (iface.IsGenericType && iface.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                {
                    var args = iface.GetGenericArguments();
                    if (args[0] == typeof(string))
                    {
                        return new DictionaryWrapper((IEnumerable)value);
                    }
                }
            }

            return value;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            // Yields only keys that resolve; properties whose getters throw are skipped silently.
            foreach (var key in Keys)
            {
                if (TryGetValue(key, out var value))
                    yield return new KeyValuePair<string, object>(key, value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
