/*
 * Builds a Json.NET schema from a .NET type by reflection, with DefaultRequired set to
 * Required.Default so properties are not marked required.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;
using Newtonsoft.Json.Schema.Generation;

namespace QUAVAZO.Elements.Schema;

public static class SchemaGenerator
{
    public static JSchema GenerateSchema<T>()
    {
        JSchemaGenerator generator = new JSchemaGenerator
        {
            DefaultRequired = Required.Default
        };

        JSchema schema = generator.Generate(typeof(T));

        return schema;
    }
}
