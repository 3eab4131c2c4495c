/*
 * Reads a SingleOrList from a JSON string, an array of strings or null, and writes it back in the
 * smallest of those forms.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using QUAVAZO.Common;

namespace QUAVAZO.Converters
{
    public class SingleOrListJsonConverter : JsonConverter<SingleOrList>
    {
        public override SingleOrList ReadJson(JsonReader reader, Type objectType, SingleOrList existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Use JToken and Type comparison
            var token = JToken.Load(reader);

            // Any other token, such as a number or object, throws JsonSerializationException; a
            // null token yields an empty SingleOrList, not a null one.
            return token.Type switch
            {
                // Handle single string value
                JTokenType.String => new SingleOrList(token.ToString()),

                // Handle JSON array of strings
                JTokenType.Array => new SingleOrList()
                {
                    Values = token.ToObject<List<string>>(serializer)
                },

                // Handle null values
                JTokenType.Null => new SingleOrList(),

                _ => throw new JsonSerializationException($"Unsupported JSON token for SingleOrList: {token.Type}")
            };
        }

        public override void WriteJson(JsonWriter writer, SingleOrList value, JsonSerializer serializer)
        {
            // Writing mirrors reading: null or empty writes null, one value writes a bare string,
            // more write an array. Example: ["a"] is written as "a" and reads back as one value.
            if (value == null || value.Values == null || value.Values.Count == 0)
            {
                writer.WriteNull();
            }
            else if (value.Values.Count == 1)
            {
                writer.WriteValue(value.Values[0]);
            }
            else
            {
                writer.WriteStartArray();
                foreach (var val in value.Values)
                {
                    writer.WriteValue(val);
                }
                writer.WriteEndArray();
            }
        }
    }
}
