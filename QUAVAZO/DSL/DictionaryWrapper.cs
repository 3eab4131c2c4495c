/*
 * Copies the entries of any sequence of KeyValuePair<,> items into a case-insensitive string-keyed
 * dictionary, reading Key and Value by reflection so the source's value type does not matter. The
 * constructor records the value type of the first pair and turns it into a fallback value. For
 * unknown keys the indexer and TryGetValue both return that fallback, and ContainsKey answers true
 * for every key, so lookups never miss. All mutating members throw NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QUAVAZO.DSL
{
    /// <summary>
    /// Wraps any IDictionary&lt;string, T&gt; and exposes it as IDictionary&lt;string, object&gt;
    /// so Handlebars helpers using Convert.ChangeType(options.Hash["param"], typeof(T))
    /// can resolve values. Uses runtime type inspection to avoid generic variance issues.
    /// Used for object-type filter parameters like searchData and sort.
    /// </summary>
    internal sealed class DictionaryWrapper : IDictionary<string, object>
    {
        private readonly Dictionary<string, object> _data;
        private readonly object _defaultValue;

        public DictionaryWrapper(IEnumerable source)
        {
            // Case-insensitive, so "Sort" and "sort" share one entry; when source keys differ only
            // in case, the later item wins.
            _data = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            Type valueType = null;

            foreach (var item in source)
            {
                var itemType = item.GetType();
                // Items that are not KeyValuePair<,> are skipped silently; an empty or non-pair
                // source leaves the dictionary empty and valueType null.
                if (itemType.IsGenericType && itemType.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
                {
                    var keyProp = itemType.GetProperty("Key");
                    var valueProp = itemType.GetProperty("Value");
                    if (keyProp != null && valueProp != null)
                    {
                        var key = keyProp.GetValue(item) as string;
                        var value = valueProp.GetValue(item);
                        // A non-string key makes the as-cast yield null, so that pair is dropped.
                        if (key != null)
                            _data[key] = value;

                        // Taken from the first pair only, even if its key was dropped; for
                        // example, a Dictionary<string, int> source gives int.
                        if (valueType == null)
                            valueType = itemType.GetGenericArguments()[1];
                    }
                }
            }

            _defaultValue = GetDefaultValue(valueType);
        }

        /// <summary>
        /// Fallback for missing keys: string.Empty when no type was seen or the type is string, a
        /// zero value for value types (0 for int), otherwise null.
        /// </summary>
        private static object GetDefaultValue(Type type)
        {
            if (type == null) return string.Empty;
            if (type == typeof(string)) return string.Empty;
            if (type.IsValueType) return Activator.CreateInstance(type);
            return null;
        }

        public object this[string key]
        {
            get => _data.TryGetValue(key, out var value) ? value : _defaultValue;
            set => throw new NotSupportedException("DictionaryWrapper is read-only");
        }

        public ICollection<string> Keys => _data.Keys;
        public ICollection<object> Values => _data.Values;
        public int Count => _data.Count;
        public bool IsReadOnly => true;

        public void Add(string key, object value) => throw new NotSupportedException();
        public void Add(KeyValuePair<string, object> item) => throw new NotSupportedException();
        public void Clear() => throw new NotSupportedException();
        public bool Remove(string key) => throw new NotSupportedException();
        public bool Remove(KeyValuePair<string, object> item) => throw new NotSupportedException();

        /// <summary>
        /// Claims every key exists, in line with TryGetValue, which reports success with the
        /// fallback value for unknown keys.
        /// </summary>
        public bool ContainsKey(string key) => true;
        public bool Contains(KeyValuePair<string, object> item) =>
            _data.ContainsKey(item.Key) && Equals(_data[item.Key], item.Value);
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) =>
            ((ICollection<KeyValuePair<string, object>>)_data).CopyTo(array, arrayIndex);

        public bool TryGetValue(string key, out object value)
        {
            if (_data.TryGetValue(key, out value)) return true;
            value = _defaultValue;
            return true;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _data.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
