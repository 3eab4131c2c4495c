using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Newtonsoft.Json.Linq;

namespace QUAVAZO.DSL.Runtime
{
    /// <summary>
    /// Wraps entities to make property access case-insensitive.
    /// This allows expressions like "loyprogram.ProgramId" to work even when
    /// the CEL environment recognizes the type as "LoyProgram" but the entity
    /// has a lowercase property "LoyProgramId".
    /// </summary>
    public static class CaseInsensitiveEntityWrapper
    {
        /// <summary>
        /// Both caches are keyed by runtime type, never evicted, and shared across threads, so they
        /// grow with each distinct entity type seen.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> _propertyCache = new();
        private static readonly ConcurrentDictionary<Type, bool> _needsWrappingCache = new();

        /// <summary>
        /// Objects whose conversion is under way on this thread. A property that points back to
        /// one of them (a back-reference such as child.Parent) is left out, so a cycle ends.
        /// </summary>
        [ThreadStatic]
        private static HashSet<object>? _converting;

        /// <summary>
        /// Wrap an entity to make property access case-insensitive.
        /// </summary>
        /// <param name="entity">The entity to wrap</param>
        /// <param name="lowercaseStrings">If true, lowercase all string values (for case-insensitive comparisons)</param>
        /// <returns>A case-insensitive wrapper around the entity</returns>
        public static object? Wrap(object? entity, bool lowercaseStrings = false)
        {
            // A null entity stays null rather than becoming an empty dictionary, so null checks in
            // expressions still see null.
            if (entity == null)
                return null;

            // If it's already a dictionary, make it case-insensitive
            if (entity is IDictionary<string, object?> dict)
                return MakeCaseInsensitive(dict, lowercaseStrings);

            // Other dictionaries and JSON objects are read like the dictionary above
            if (entity is IDictionary || entity is JToken)
                return WrapValue(entity, lowercaseStrings);

            // If it's a collection, wrap each element
            if (entity is IEnumerable enumerable && entity is not string)
            {
                var wrappedList = new List<object?>();
                foreach (var item in enumerable)
                    wrappedList.Add(WrapValue(item, lowercaseStrings));
                return wrappedList;
            }

            // If it's a protobuf message, convert to dictionary (uses JSON names)
            if (entity is IMessage protoMessage)
                return ConvertProtobufToDictionary(protoMessage, lowercaseStrings);

            // Convert object to dictionary using reflection
            return ConvertObjectToDictionary(entity, lowercaseStrings);
        }

        /// <summary>
        /// Copies into an OrdinalIgnoreCase dictionary, so later keys that differ only in case
        /// overwrite earlier ones; the last one in source order wins.
        /// </summary>
        private static IDictionary<string, object?> MakeCaseInsensitive(IDictionary<string, object?> source, bool lowercaseStrings)
        {
            var result = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
            foreach (var kvp in source)
            {
                var wrappedValue = WrapValue(kvp.Value, lowercaseStrings);
                result[kvp.Key] = wrappedValue;

                // Also add PascalCase and camelCase variants if not already present
                var pascalKey = ToPascalCase(kvp.Key);
                var camelKey = ToCamelCase(kvp.Key);

                if (!result.ContainsKey(pascalKey))
                    result[pascalKey] = wrappedValue;
                if (!result.ContainsKey(camelKey))
                    result[camelKey] = wrappedValue;
            }
            return result;
        }

        private static IDictionary<string, object?> ConvertProtobufToDictionary(IMessage message, bool lowercaseStrings = false)
        {
            var result = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
            var descriptor = message.Descriptor;

            // Fields are visited in field-number order, which fixes which value wins if two names
            // collide without regard to case.
            foreach (var field in descriptor.Fields.InFieldNumberOrder())
            {
                object? value = field.Accessor.GetValue(message);
                var wrappedValue = WrapValue(value, lowercaseStrings);

                // Add both JSON name and PascalCase property name
                var jsonName = field.JsonName; // camelCase
                var pascalName = field.PropertyName; // PascalCase

                // With the ignore-case comparer, a JSON name such as "programId" already matches
                // "ProgramId", so the second entry is only added when the names differ in more
                // than case.
                result[jsonName] = wrappedValue;

                // Add PascalCase if different from JSON name
                if (!jsonName.Equals(pascalName, StringComparison.OrdinalIgnoreCase))
                    result[pascalName] = wrappedValue;
            }
            return result;
        }

        private static IDictionary<string, object?> ConvertObjectToDictionary(object obj, bool lowercaseStrings = false)
        {
            var result = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
            var type = obj.GetType();

            // Use cached properties
            var properties = _propertyCache.GetOrAdd(type, t =>
                t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                    .ToArray());

            _converting ??= new HashSet<object>(ReferenceEqualityComparer.Instance);
            _converting.Add(obj);
            foreach (var prop in properties)
            {
                // A getter that throws drops just that property, so the key is absent instead of
                // failing the whole conversion.
                try
                {
                    var value = prop.GetValue(obj);
                    if (value != null && _converting.Contains(value))
                        continue;
                    var wrappedValue = WrapValue(value, lowercaseStrings);

                    // Add PascalCase name
                    var pascalName = prop.Name;

                    // Also add camelCase alias
                    var camelName = ToCamelCase(pascalName);

                    result[pascalName] = wrappedValue;
                    if (!pascalName.Equals(camelName, StringComparison.OrdinalIgnoreCase))
                        result[camelName] = wrappedValue;
                }
                catch
                {
                    // Skip properties that throw exceptions
                }
            }
            _converting.Remove(obj);

            return result;
        }

        /// <summary>
        /// Converts each value into the shape the expression runtime reads: strings and enums
        /// become possibly lowercased strings, and messages and objects become dictionaries.
        /// </summary>
        private static object? WrapValue(object? value, bool lowercaseStrings)
        {
            if (value == null)
                return null;

            // Lowercase strings for case-insensitive comparisons
            if (value is string str)
                return lowercaseStrings ? str.ToLowerInvariant() : str;

            // For enums, convert to string
            var type = value.GetType();
            // Enums become their names, e.g. Status.Overdue -> "Overdue", or "overdue" when
            // lowercaseStrings is true, so they compare equal to lowercased literals.
            if (type.IsEnum)
            {
                var enumStr = value.ToString()!;
                return lowercaseStrings ? enumStr.ToLowerInvariant() : enumStr;
            }

            // Handle protobuf messages
            if (value is IMessage protoMessage)
                return ConvertProtobufToDictionary(protoMessage, lowercaseStrings);

            // JSON values (such as a fetched GraphQL result) read like the CLR values they hold
            if (value is JValue jValue)
                return WrapValue(jValue.Value, lowercaseStrings);
            if (value is JObject jObject)
                return MakeCaseInsensitive(jObject.Properties().ToDictionary(p => p.Name, p => (object?)p.Value), lowercaseStrings);

            // Nested dictionaries become case-insensitive too, like the top-level entity
            if (value is IDictionary<string, object?> dict)
                return MakeCaseInsensitive(dict, lowercaseStrings);
            if (value is IDictionary entries)
                return MakeCaseInsensitive(entries.Keys.Cast<object>().ToDictionary(k => k.ToString()!, k => entries[k]), lowercaseStrings);

            // Handle collections
            if (value is IEnumerable enumerable)
            {
                var wrappedList = new List<object?>();
                foreach (var item in enumerable)
                {
                    wrappedList.Add(WrapValue(item, lowercaseStrings));
                }
                return wrappedList;
            }

            // If the value type needs wrapping (complex object), convert to dictionary
            if (NeedsWrapping(type))
                return ConvertObjectToDictionary(value, lowercaseStrings);

            // Primitive types and other values pass through
            return value;
        }

        /// <summary>
        /// Returns true only for non-System, non-primitive types, which are then flattened into
        /// dictionaries property by property.
        /// </summary>
        private static bool NeedsWrapping(Type type)
        {
            // Don't wrap primitives, strings, or types that CEL handles natively
            return _needsWrappingCache.GetOrAdd(type, t =>
            {
                // These types don't need wrapping
                if (t.IsPrimitive || t == typeof(string) || t == typeof(decimal) ||
                    t == typeof(DateTime) || t == typeof(DateTimeOffset) || t == typeof(Guid) ||
                    t.IsEnum)
                    return false;

                // Nullable primitives don't need wrapping
                var underlying = Nullable.GetUnderlyingType(t);
                if (underlying != null && (underlying.IsPrimitive || underlying.IsEnum ||
                    underlying == typeof(decimal) || underlying == typeof(DateTime) ||
                    underlying == typeof(DateTimeOffset) || underlying == typeof(Guid)))
                    return false;

                // System types (like DateTime, TimeSpan) don't need wrapping
                if (t.Namespace?.StartsWith("System") ?? false)
                    return false;

                return true;
            });
        }

        /// <summary>
        /// Only the first character changes, e.g. "loyProgramId" -&gt; "LoyProgramId"; null or
        /// empty names are returned unchanged.
        /// </summary>
        private static string ToPascalCase(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            if (char.IsUpper(name[0])) return name;
            return char.ToUpperInvariant(name[0]) + name.Substring(1);
        }

        private static string ToCamelCase(string name)
        {
            if (string.IsNullOrEmpty(name)) return name;
            if (char.IsLower(name[0])) return name;
            return char.ToLowerInvariant(name[0]) + name.Substring(1);
        }
    }
}
