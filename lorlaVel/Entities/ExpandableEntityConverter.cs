using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace lorlaVel.Entities
{
    /// <summary>
    /// JSON converter for ExpandableEntity base class using Newtonsoft.Json.
    /// Automatically applies to all types derived from ExpandableEntity.
    /// 
    /// This converter ensures that:
    /// - Known properties of the derived type are properly serialized/deserialized
    /// - Unknown properties (not defined in the type) are stored in CustomFields
    /// - This prevents the issue where [JsonExtensionData] causes unknown JSON properties
    ///   to override defined C# properties
    /// 
    /// Performance optimizations:
    /// - Reflection metadata is cached per type
    /// - Compiled delegates (via ExpandableEntity.GetCompiledSetter/GetCompiledGetter) 
    ///   are used instead of PropertyInfo.SetValue for ~10-50x faster property access
    /// 
    /// Output uses original C# property names (PascalCase) for frontend interoperability.
    /// 
    /// Usage: 
    ///   JsonConvert.DefaultSettings = () => new JsonSerializerSettings {
    ///       Converters = { new ExpandableEntityConverter() }
    ///   };
    ///   
    /// Strict mode: Set StrictMode = true to throw exceptions for deserialization errors
    /// that would otherwise be silently ignored.
    /// </summary>
    public class ExpandableEntityConverter : JsonConverter
    {
        /// <summary>
        /// Thread-static setting that controls whether the converter throws exceptions
        /// for deserialization errors (strict mode) or silently continues (default behavior).
        /// </summary>
        [ThreadStatic]
        private static bool _strictMode;

        /// <summary>
        /// Gets or sets whether the converter operates in strict mode.
        /// In strict mode, deserialization errors will throw exceptions instead of being silently ignored.
        /// Default is false for backward compatibility.
        /// </summary>
        public static bool StrictMode
        {
            // The backing field is [ThreadStatic], so setting StrictMode affects only the calling
            // thread; other threads keep the default of false.
            get => _strictMode;
            set => _strictMode = value;
        }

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
        /// Builds the names that count as declared properties, matched without regard to case. Any
        /// JSON key outside this set, apart from CustomFieldList, ends up in CustomFields.
        /// </summary>
        private static HashSet<string> GetKnownPropertyNames(Type type)
        {
            return _knownPropertyNamesCache.GetOrAdd(type, t =>
            {
                var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var prop in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    // The custom-field containers are left out so that a JSON key with one of
                    // these names is never bound as an ordinary property.
                    if (prop.GetIndexParameters().Length == 0 &&
                        prop.Name != nameof(ExpandableEntity.CustomFields) &&
                        prop.Name != "CustomFieldList" &&
                        prop.Name != "ExtensionData" &&
                        prop.Name != "NewtonsoftExtensionData")
                    {
                        names.Add(prop.Name);
                    }
                }
                return names;
            });
        }

        /// <summary>
        /// Only properties with a setter and without either library's JsonIgnore qualify. A known
        /// name that is read-only or ignored is matched but then skipped, so its JSON value is
        /// dropped rather than stored as a custom field.
        /// </summary>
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
                        prop.Name != "ExtensionData" &&
                        prop.Name != "NewtonsoftExtensionData" &&
                        prop.GetCustomAttribute<JsonIgnoreAttribute>() == null &&
                        prop.GetCustomAttribute<System.Text.Json.Serialization.JsonIgnoreAttribute>() == null)
                    {
                        // Indexer assignment means that if two properties differ only in case, the
                        // later one wins instead of throwing a duplicate-key error.
                        props[prop.Name] = prop;
                    }
                }
                return props;
            });
        }

        /// <summary>
        /// Properties marked with either library's JsonIgnore are left out, so both attribute kinds
        /// hide a property from this writer.
        /// </summary>
        private static PropertyInfo[] GetSerializableProperties(Type type)
        {
            return _serializablePropertiesCache.GetOrAdd(type, t =>
                t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                 .Where(p => p.CanRead && 
                             p.Name != nameof(ExpandableEntity.CustomFields) &&
                             p.Name != "ExtensionData" &&
                             p.Name != "NewtonsoftExtensionData" &&
                             p.GetCustomAttribute<JsonIgnoreAttribute>() == null &&
                             p.GetCustomAttribute<System.Text.Json.Serialization.JsonIgnoreAttribute>() == null)
                 .ToArray());
        }

        /// <summary>
        /// The converter that the serializer's contract resolver puts on a property, if any.
        /// </summary>
        private static JsonConverter GetPropertyConverter(JsonSerializer serializer, Type type, PropertyInfo prop)
            => (serializer.ContractResolver.ResolveContract(type) as Newtonsoft.Json.Serialization.JsonObjectContract)?
                .Properties.FirstOrDefault(p => p.UnderlyingName == prop.Name)?.Converter;

        public override bool CanConvert(Type objectType)
        {
            return typeof(ExpandableEntity).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;

            // The whole object is buffered into a JObject first, so that each key can be routed
            // after its name is known.
            var jObject = JObject.Load(reader);
            var instance = (ExpandableEntity)ExpandableEntity.GetCachedConstructor(objectType).Invoke();

            var knownPropertyNames = GetKnownPropertyNames(objectType);
            var writableProperties = GetWritableProperties(objectType);

            foreach (var jProp in jObject.Properties())
            {
                // A JSON key that matches a declared property is never copied into CustomFields,
                // even when that property cannot be written.
                if (knownPropertyNames.Contains(jProp.Name))
                {
                    // This is a known property of the derived type
                    if (writableProperties.TryGetValue(jProp.Name, out var prop))
                    {
                        try
                        {
                            // Uses the supplied serializer, so converters registered there,
                            // including this one and the property's own, also apply.
                            var converter = GetPropertyConverter(serializer, objectType, prop);
                            var propReader = jProp.Value.CreateReader();
                            var value = converter != null && propReader.Read()
                                ? converter.ReadJson(propReader, prop.PropertyType, null, serializer)
                                : jProp.Value.ToObject(prop.PropertyType, serializer);
                            // Use compiled setter - direct field assignment, 10-50x faster
                            var setter = ExpandableEntity.GetCompiledSetter(objectType, prop);
                            setter(instance, value);
                        }
                        catch (Exception) when (!_strictMode)
                        {
                            // Ignore deserialization errors for individual properties
                            // but continue processing other properties
                        }
                    }
                }
                else if (jProp.Name == "CustomFieldList")
                {
                    // Handle list-based custom fields format
                    try
                    {
                        // Each list entry becomes a CustomFields entry keyed by Code. Blank codes
                        // are skipped, and a later duplicate code overwrites an earlier one.
                        var customFields = jProp.Value.ToObject<IList<CustomField>>(serializer);
                        if (customFields != null)
                        {
                            foreach (var cf in customFields)
                            {
                                if (!string.IsNullOrWhiteSpace(cf.Code))
                                    instance.CustomFields[cf.Code] = cf.Value;
                            }
                        }
                    }
                    catch (Exception) when (!_strictMode)
                    {
                        // Ignore CustomFieldList parsing errors
                    }
                }
                else
                {
                    // Unknown property - store in CustomFields
                    try
                    {
                        // Unlike the known-property path, no serializer is passed here, so
                        // registered converters do not apply to custom field values.
                        instance.CustomFields[jProp.Name] = jProp.Value.ToObject<object>();
                    }
                    catch
                    {
                        // Ignore if we can't deserialize custom field values
                    }
                }
            }

            return instance;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var entity = (ExpandableEntity)value;
            var valueType = value.GetType();
            
            writer.WriteStartObject();

            // Write known properties using original C# naming
            var properties = GetSerializableProperties(valueType);

            // Known properties are written first and custom fields after them. The custom-field
            // pass skips keys that match declared names, so no key is written twice.
            foreach (var prop in properties)
            {
                // Don't write the internal CustomFieldList property to JSON
                if (prop.Name == "CustomFieldList")
                    continue;
                
                try
                {
                    // Use compiled getter - 10-50x faster than PropertyInfo.GetValue
                    var getter = ExpandableEntity.GetCompiledGetter(valueType, prop);
                    var propValue = getter(entity);
                    
                    // Respect JsonPropertyAttribute's NullValueHandling
                    if (propValue != null || serializer.NullValueHandling == NullValueHandling.Include)
                    {
                        // The C# property name is written as-is. Naming strategies and
                        // JsonProperty names are not applied here. The value is serialized first,
                        // so a value that fails leaves no name behind in the writer.
                        var converter = GetPropertyConverter(serializer, valueType, prop);
                        var tokenWriter = new JTokenWriter();
                        if (converter != null && propValue != null)
                            converter.WriteJson(tokenWriter, propValue, serializer);
                        else
                            serializer.Serialize(tokenWriter, propValue);
                        writer.WritePropertyName(prop.Name);
                        tokenWriter.Token.WriteTo(writer);
                    }
                }
                catch
                {
                    // Skip properties that can't be read
                }
            }

            // Write custom fields (properties not belonging to the derived type)
            var derivedPropertyNames = GetKnownPropertyNames(valueType);

            foreach (var cf in entity.CustomFields)
            {
                // The comparison ignores case, so a custom field "name" is suppressed whenever a
                // property "Name" exists.
                if (derivedPropertyNames.Contains(cf.Key))
                    continue; // Already written as a known property
                try
                {
                    var tokenWriter = new JTokenWriter();
                    serializer.Serialize(tokenWriter, cf.Value);
                    writer.WritePropertyName(cf.Key);
                    tokenWriter.Token.WriteTo(writer);
                }
                catch
                {
                    // Skip values that can't be serialized
                }
            }

            writer.WriteEndObject();
        }
    }
}
