/*
 * Reads authentication config JSON into the concrete config class chosen by its "method" value,
 * and writes configs back through the serializer's ordinary object handling. ReadJson loads the
 * object, parses the method name case-insensitively, builds the matching instance and fills it
 * from the same JSON. WriteJson raises a per-thread flag that turns CanWrite off while it
 * serialises, so the nested call does not come back into this converter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using QUAVAZO.Security;

namespace QUAVAZO.Converters;

public class AuthenticationConfigConverter : JsonConverter
{
    /// <summary>
    /// Set while WriteJson serialises, so the serializer writes the value itself instead of
    /// handing it back to this converter.
    /// </summary>
    [ThreadStatic]
    private static bool _writing;

    public override bool CanWrite => !_writing;

    public override bool CanConvert(Type objectType) => typeof(AuthenticationConfig).IsAssignableFrom(objectType);

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // A JSON null gives a null config without reading any further.
        if (reader.TokenType == JsonToken.Null) return null;

        var obj = JObject.Load(reader);

        if (!obj.TryGetValue("method", StringComparison.OrdinalIgnoreCase, out var methodToken))
        {
            throw new JsonSerializationException("Missing 'method' discriminator in authentication config.");
        }

        var methodValue = methodToken.ToString();
        if (!Enum.TryParse<AuthenticationType>(methodValue, ignoreCase: true, out var authType))
        {
            throw new JsonSerializationException($"Unknown authentication type '{methodValue}'.");
        }

        var instance = authType switch
        {
            AuthenticationType.APIKey => new ApiKeyAuthConfig(),
            AuthenticationType.OAuth2 => new OAuth2AuthConfig(),
            AuthenticationType.ConnectionString => new AuthenticationConfig { Method = AuthenticationType.ConnectionString },
            AuthenticationType.Internal => (AuthenticationConfig)null,
            AuthenticationType.None => (AuthenticationConfig)null,
            _ => throw new JsonSerializationException($"Unsupported authentication type '{authType}'.")
        };

        if (instance != null)
        {
            serializer.Populate(obj.CreateReader(), instance);
        }

        return instance;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        _writing = true;
        try
        {
            var jo = JObject.FromObject(value, serializer);
            jo.WriteTo(writer);
        }
        finally
        {
            // Cleared in finally so a failed write does not leave this thread's later writes
            // skipping the converter.
            _writing = false;
        }
    }
}
