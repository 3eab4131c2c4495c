// Stand-in for Newtonsoft.Json.Schema: only the members QUAVAZO calls, backed by NJsonSchema.
using NJsonSchema.NewtonsoftJson.Generation;

namespace Newtonsoft.Json.Schema
{
    /// <summary>A JSON schema; ToString gives its JSON text.</summary>
    public class JSchema
    {
        internal JSchema(global::NJsonSchema.JsonSchema schema)
        {
            Inner = schema;
        }

        internal global::NJsonSchema.JsonSchema Inner { get; }

        public override string ToString() => Inner.ToJson();
    }
}

namespace Newtonsoft.Json.Schema.Generation
{
    /// <summary>Builds the schema of a CLR type as Newtonsoft.Json serializes it.</summary>
    public class JSchemaGenerator
    {
        /// <summary>Whether properties with no Required setting of their own are required or nullable.</summary>
        public Required DefaultRequired { get; set; } = Required.Default;

        public JSchema Generate(Type type)
        {
            var settings = new NewtonsoftJsonSchemaGeneratorSettings
            {
                DefaultReferenceTypeNullHandling = DefaultRequired is Required.Default or Required.AllowNull
                    ? global::NJsonSchema.Generation.ReferenceTypeNullHandling.Null
                    : global::NJsonSchema.Generation.ReferenceTypeNullHandling.NotNull,
                SchemaType = global::NJsonSchema.SchemaType.JsonSchema,
                FlattenInheritanceHierarchy = true,
                // Additional properties stay allowed, as in the package this stands for.
                AlwaysAllowAdditionalObjectProperties = true
            };
            return new JSchema(new global::NJsonSchema.Generation.JsonSchemaGenerator(settings).Generate(type));
        }
    }
}
