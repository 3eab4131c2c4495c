/*
 * Builds one shared set of Newtonsoft serializer settings in the static constructor, with the
 * custom contract resolver, a string enum converter and SingleOrList conversion.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using QUAVAZO.Converters;

namespace QUAVAZO.Common;

public static class QUAVAZOSettings
{
    public const string QuavazoVersion = "1.0";
    public static readonly JsonSerializerSettings Json;

    static QUAVAZOSettings()
    {
        Json = new JsonSerializerSettings
        {
            ContractResolver = new QUAVAZOContractResolver()
        };

        // AllowIntegerValues lets numeric enum values still be read, while enums are written as
        // names.
        var enumConverter = new StringEnumConverter
        {
            AllowIntegerValues = true
        };
        Json.Converters.Add(enumConverter);
        Json.Converters.Add(new SingleOrListJsonConverter());
    }
}
