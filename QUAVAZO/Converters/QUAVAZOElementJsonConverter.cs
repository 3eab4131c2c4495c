/*
 * Reads an element JSON object into the concrete QUAVAZOElement type asked for, and writes back
 * only its five core properties. Code, name, description, parameters and outputs, matched ignoring
 * case, go to typed members; every other property is stored through the element's indexer under a
 * first-letter-capitalized name, typed from a same-named public property when the runtime type has
 * one. Public property lookups are cached per type in a static thread-safe dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using lorlaVel.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QUAVAZO.Common;
using QUAVAZO.Elements;

namespace QUAVAZO.Converters
{
    public class QUAVAZOElementJsonConverter : JsonConverter<QUAVAZOElement>
    {
        private static readonly ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>> _propertyCache = new();

        private static PropertyInfo GetCachedProperty(Type type, string name)
        {
            // Each type's public instance properties are scanned once and keyed ignoring case, so
            // "conditions" finds a Conditions property.
            var propertiesDict = _propertyCache.GetOrAdd(type, t =>
                t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .ToDictionary(p => p.Name, p => p, StringComparer.OrdinalIgnoreCase));

            propertiesDict.TryGetValue(name, out var property);
            return property;
        }

        public override QUAVAZOElement ReadJson(JsonReader reader, Type objectType, QUAVAZOElement existingValue,
            bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;

            var jo = JObject.Load(reader);
            // objectType needs a public parameterless constructor and must derive from
            // QUAVAZOElement, or creation or the cast throws.
            var element = (QUAVAZOElement)Activator.CreateInstance(objectType);

            foreach (var prop in jo.Properties())
            {
                switch (prop.Name.ToLowerInvariant())
                {
                    case "code":
                        element.Code = prop.Value.ToString();
                        // continue skips the indexer path below, so the five core properties are
                        // not also written through the indexer.
                        continue;
                    case "name":
                        element.Name = prop.Value.ToString();
                        continue;
                    case "description":
                        element.Description = prop.Value.ToString();
                        continue;
                    case "parameters":
                        element.Parameters = prop.Value.ToObject<List<QUAVAZOParameter>>(serializer);
                        continue;
                    case "outputs":
                        element.Outputs = prop.Value.ToObject<List<QUAVAZOOutput>>(serializer);
                        continue;
                }

                // Dynamically select property type
                var name = prop.Name.CapitalizeFirstLetter();
                var pi = GetCachedProperty(element.GetType(), name);
                // Unknown names deserialize as object, usually leaving a JToken, which is what
                // HandleSpecialQUAVAZOType later converts.
                var propertyType = pi?.PropertyType ?? typeof(object);
                element[name] = prop.Value.ToObject(propertyType, serializer);
            }

            return element;
        }

        /// <summary>
        /// Values stored through the indexer are not written, so reading and then writing an
        /// element drops them.
        /// </summary>
        public override void WriteJson(JsonWriter writer, QUAVAZOElement value, JsonSerializer serializer)
        {
            writer.WriteStartObject();

            writer.WritePropertyName("code");
            writer.WriteValue(value.Code);

            writer.WritePropertyName("name");
            writer.WriteValue(value.Name);

            writer.WritePropertyName("description");
            writer.WriteValue(value.Description);

            writer.WritePropertyName("parameters");
            serializer.Serialize(writer, value.Parameters);

            writer.WritePropertyName("outputs");
            serializer.Serialize(writer, value.Outputs);

            writer.WriteEndObject();
        }
    }
}
