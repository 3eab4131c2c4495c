/*
 * Entity describing one resource type's schema: its id, source file and example list, which starts
 * empty. The schema draft identifier defaults to a fixed JSON Schema draft.
 */
using Newtonsoft.Json.Schema;
using QUAVAZO.Common;
using QUAVAZO.Elements.Schema;

namespace QUAVAZO.Elements.Schema;

public class SchemaDefinition : QUAVAZOEntity, ISchemaDefinition
{
    public string ResourceType { get; set; }
    public string SchemaId { get; set; }
    public string SchemaFile { get; set; }

    public string SchemaDraft { get; set; } = "https://json-schema.org/draft/2020-12/schema";

    public IList<string> Examples { get; set; }

    public SchemaDefinition()
    {
        Examples = new List<string>();
        SchemaDraft = "https://json-schema.org/draft/2020-12/schema";
    }
}
