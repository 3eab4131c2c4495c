using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace lorlaVel.Entities
{
    /// <summary>
    /// JSON converter for ExpandableEntity base class using System.Text.Json.
    /// Automatically applies to all types derived from ExpandableEntity.
    /// 
    /// This converter ensures that:
    /// - Known properties of the derived type are properly serialized/deserialized
    /// - Unknown properties (not defined in the type) are stored in CustomFields
    /// - This prevents the issue where properties get mixed between CustomFields and direct properties
    /// 
    /// Performance optimizations:
    /// - Reflection metadata is cached per type
    /// - Compiled delegates (via ExpandableEntity.GetCompiledSetter/GetCompiledGetter) 
    ///   are used instead of PropertyInfo.SetValue for ~10-50x faster property access
    /// 
    /// Output uses original C# property names (PascalCase) for frontend interoperability.
    /// 
    /// Usage: 
    ///   services.Configure&lt;JsonSerializerOptions&gt;(options => {
    ///       options.Converters.Add(new ExpandableEntitySystemTextJsonConverter());
    ///   });
    /// </summary>
    public class ExpandableEntitySystemTextJsonConverter : JsonConverter<ExpandableEntity>
    {
        // Cache for known property names per type (case-insensitive)
        private static readonly ConcurrentDictionary<Type, HashSet<string>> _knownPropertyNamesCache = 
            new ConcurrentDictionary<Type, HashSet<string>>();

        // Cache for writable properties per type (keyed by property name, case-insensitive)
        private static readonly ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>> _writablePropertiesCache = 
            new ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>>();

        // Cache for serializable properties per type
        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> _serializablePropertiesCache = 
            new ConcurrentDictionary<Type, PropertyInfo[]>();

        /// <summary>
        /// Unlike the Newtonsoft converter, only CustomFields and CustomFieldList are excluded
        /// here. ExtensionData-style properties are treated as ordinary known properties.
        /// </summary>
        private static HashSet<string> GetKnownPropertyNames(Type type)
        {
            return _knownPropertyNamesCache.GetOrAdd(type, t =>
            {
                var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var prop in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (prop.GetIndexParameters().Length == 0 &&
                        prop.Name != nameof(ExpandableEntity.CustomFields) &&
                        prop.Name != "CustomFieldList")
                    {
                        names.Add(prop.Name);
                    }
                }
                return names;
            });
        }

        private static Dictionary<string, PropertyInfo> GetWritableProperties(Type type)
        {
            return _writablePropertiesCache.GetOrAdd(type, t =>
            {
                var props = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);
                foreach (var prop in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (prop.CanWrite && prop.GetIndexParameters().Length == 0 &&
                        prop.Name != nameof(ExpandableEntity.CustomFields) &&
                        prop.Name != "CustomFieldList" &&
                        prop.GetCustomAttribute<Newtonsoft.Json.JsonIgnoreAttribute>() == null &&
                        prop.GetCustomAttribute<System.Text.Json.Serialization.JsonIgnoreAttribute>() == null)
                    {
                        props[prop.Name] = prop;
                    }
                }
                return props;
            });
        }

        private static PropertyInfo[] GetSerializableProperties(Type type)
        {
            // Properties ignored through either Newtonsoft or System.Text.Json attributes are left
            // out, so both attribute kinds work with this converter.
            return _serializablePropertiesCache.GetOrAdd(type, t =>
                t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                 .Where(p => p.CanRead && 
                             p.Name != nameof(ExpandableEntity.CustomFields) &&
                             p.GetCustomAttribute<Newtonsoft.Json.JsonIgnoreAttribute>() == null &&
                             p.GetCustomAttribute<System.Text.Json.Serialization.JsonIgnoreAttribute>() == null)
                 .ToArray());
        }

        public override bool CanConvert(Type typeToConvert)
        {
            return typeof(ExpandableEntity).IsAssignableFrom(typeToConvert);
        }

        public override ExpandableEntity Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Null) return null;

            // ParseValue moves the reader past the entire object, which the converter contract
            // requires before Read returns. The using statement releases the pooled document.
            using var jsonDoc = JsonDocument.ParseValue(ref reader);
            var root = jsonDoc.RootElement;
            
            var instance = (ExpandableEntity)ExpandableEntity.GetCachedConstructor(typeToConvert).Invoke();

            var knownPropertyNames = GetKnownPropertyNames(typeToConvert);
            var writableProperties = GetWritableProperties(typeToConvert);

            foreach (var jsonProp in root.EnumerateObject())
            {
                if (knownPropertyNames.Contains(jsonProp.Name))
                {
                    // This is a known property of the derived type
                    if (writableProperties.TryGetValue(jsonProp.Name, out var prop))
                    {
                        try
                        {
                            // Each value is re-serialized as raw text and then deserialized with
                            // the same options, so converters registered in options also apply to
                            // nested entities.
                            var value = JsonSerializer.Deserialize(jsonProp.Value.GetRawText(), prop.PropertyType, options);
                            // Use compiled setter - direct field assignment, 10-50x faster
                            var setter = ExpandableEntity.GetCompiledSetter(typeToConvert, prop);
                            setter(instance, value);
                        }
                        catch
                        {
                            // Ignore deserialization errors for individual properties
                        }
                    }
                }
                else if (jsonProp.Name == "CustomFieldList")
                {
                    // Handle list-based custom fields format
                    try
                    {
                        var customFields = JsonSerializer.Deserialize<IList<CustomField>>(jsonProp.Value.GetRawText(), options);
                        if (customFields != null)
                        {
                            foreach (var cf in customFields)
                            {
                                if (!string.IsNullOrWhiteSpace(cf.Code))
                                    instance.CustomFields[cf.Code] = cf.Value;
                            }
                        }
                    }
                    catch
                    {
                        // Ignore CustomFieldList parsing errors
                    }
                }
                else
                {
                    // Unknown property - store in CustomFields
                    try
                    {
                        // Custom values are turned into plain CLR objects rather than JsonElement.
                        // A JsonElement would refer to jsonDoc, which is disposed when this method
                        // returns.
                        instance.CustomFields[jsonProp.Name] = DeserializeJsonElement(jsonProp.Value);
                    }
                    catch
                    {
                        // Ignore if we can't deserialize custom field values
                    }
                }
            }

            return instance;
        }

        public override void Write(Utf8JsonWriter writer, ExpandableEntity value, JsonSerializerOptions options)
        {
            writer.WriteStartObject();

            var valueType = value.GetType();

            // Write known properties using original C# naming
            var properties = GetSerializableProperties(valueType);

            foreach (var prop in properties)
            {
                // Don't write the internal CustomFields or CustomFieldList property
                if (prop.Name == "CustomFields")
                    continue;
                if (prop.Name == "CustomFieldList")
                    continue;

                try
                {
                    // Use compiled getter - 10-50x faster than PropertyInfo.GetValue
                    var getter = ExpandableEntity.GetCompiledGetter(valueType, prop);
                    var propValue = getter(value);
                    
                    // Null values are written unless the options say WhenWritingNull. The other
                    // ignore conditions are not checked.
                    if (propValue != null || options.DefaultIgnoreCondition != JsonIgnoreCondition.WhenWritingNull)
                    {
                        // The naming policy is applied to known properties only. Custom field keys
                        // are written exactly as stored.
                        var propertyName = options.PropertyNamingPolicy?.ConvertName(prop.Name) ?? prop.Name;
                        var element = JsonSerializer.SerializeToElement(propValue, prop.PropertyType, options);
                        writer.WritePropertyName(propertyName);
                        element.WriteTo(writer);
                    }
                }
                catch
                {
                    // Skip properties that can't be read
                }
            }

            // Write custom fields (properties not belonging to the derived type)
            var derivedPropertyNames = GetKnownPropertyNames(valueType);

            foreach (var cf in value.CustomFields)
            {
                if (derivedPropertyNames.Contains(cf.Key))
                    continue; // Already written as a known property
                try
                {
                    // The value is serialized by its runtime type, before its name is written, so
                    // a value that fails leaves no name behind in the writer.
                    var element = JsonSerializer.SerializeToElement(cf.Value, options);
                    writer.WritePropertyName(cf.Key);
                    element.WriteTo(writer);
                }
                catch
                {
                    // Skip values that can't be serialized
                }
            }

            writer.WriteEndObject();
        }

        /// <summary>
        /// Converts a JsonElement into plain CLR values, trying the narrowest type first. For
        /// example, 5 becomes int, 5000000000 becomes long, and 1.5 becomes double.
        /// </summary>
        private static object DeserializeJsonElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    if (element.TryGetInt32(out var intVal))
                        return intVal;
                    if (element.TryGetInt64(out var longVal))
                        return longVal;
                    if (element.TryGetDouble(out var doubleVal))
                        return doubleVal;
                    // Reached only when TryGetDouble fails, for a number outside double's range,
                    // which is kept as its text.
                    return element.TryGetDecimal(out var decimalVal) ? decimalVal : element.GetRawText();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.Array:
                    // Arrays and objects are handled recursively, so nested values also come back
                    // as plain List and Dictionary objects.
                    var list = new List<object>();
                    foreach (var item in element.EnumerateArray())
                        list.Add(DeserializeJsonElement(item));
                    return list;
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var prop in element.EnumerateObject())
                    {
                        dict[prop.Name] = DeserializeJsonElement(prop.Value);
                    }
                    return dict;
                default:
                    return element.GetRawText();
            }
        }
    }
}
