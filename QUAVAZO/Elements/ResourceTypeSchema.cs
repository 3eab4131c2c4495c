/*
 * Pairs a resource type with its schema id, JSON schema URL, parsed schema and example documents;
 * examples start empty.
 */
using Newtonsoft.Json.Linq;

namespace QUAVAZO.Elements;

public class ResourceTypeSchema
{
    public string ResourceType { get; set; }
    public string SchemaId { get; set; }
    public string JsonSchemaUrl { get; set; }
    public JObject JsonSchema { get; set; }
    public IList<JObject> Examples { get; set; }

    public ResourceTypeSchema()
    {
        Examples = new List<JObject>();
    }
}
