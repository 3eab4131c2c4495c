/*
 * Converts between JSON name/value objects and QUAVAZOParameterValue items, building each with
 * FromKeyValue from a first-letter-capitalized key and the raw value. WriteJson always emits one
 * object whose property names are the parameter Codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using lorlaVel.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QUAVAZO.Common;

namespace QUAVAZO.Converters
{
    /// <summary>
    /// Accepts either an object of name/value pairs or an array of such objects, and yields a flat
    /// List&lt;QUAVAZOParameterValue&gt;, or its first value for a single QUAVAZOParameterValue.
    /// </summary>
    public class QUAVAZOParameterValueConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ICollection<QUAVAZOParameterValue>) ||
                   objectType == typeof(IList<QUAVAZOParameterValue>) ||
                   objectType == typeof(List<QUAVAZOParameterValue>) ||
                   objectType == typeof(QUAVAZOParameterValue);
        }


        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            // A single value is read as a list and its first item returned, so an empty object or
            // array gives null.
            if (objectType == typeof(QUAVAZOParameterValue))
                return ((List<QUAVAZOParameterValue>)ReadJson(reader, typeof(List<QUAVAZOParameterValue>), existingValue, serializer)).FirstOrDefault();

            var token = JToken.Load(reader);

            if (token.Type == JTokenType.Array)
            {
                var arrParams = new List<QUAVAZOParameterValue>();
                // Children<JObject> skips array items that are not objects, and each object may
                // add several values in order: [{"a":1},{"b":2,"c":3}] gives three values keyed A,
                // B and C.
                foreach (var arrayObj in token.Children<JObject>())
                {
                    var kvp = arrayObj.ToObject<Dictionary<string, object>>(serializer);
                    foreach (var kv in kvp)
                    {
                        arrParams.Add(QUAVAZOParameterValue.FromKeyValue(kv.Key.CapitalizeFirstLetter(), kv.Value));
                    }
                }

                return arrParams;
            }

            if (token.Type == JTokenType.Object)
            {
                var kvp = token.ToObject<Dictionary<string, object>>(serializer);
                return kvp.Select(kv => QUAVAZOParameterValue.FromKeyValue(kv.Key.CapitalizeFirstLetter(), kv.Value))
                    .ToList();
            }

            // Null, strings, numbers and any other token give an empty list rather than an error.
            return new List<QUAVAZOParameterValue>();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A single QUAVAZOParameterValue is written as one pair, in the object form that
            // ReadJson reads.
            var p = value as IEnumerable<QUAVAZOParameterValue> ?? new[] { (QUAVAZOParameterValue)value };
            writer.WriteStartObject();
            foreach (var parameter in p)
            {
                writer.WritePropertyName(parameter.Code);
                serializer.Serialize(writer, parameter.Value);
            }
            writer.WriteEndObject();
        }
    }
}
