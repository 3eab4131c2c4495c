/*
 * Collects resource-type schemas and schema definitions under a version string. Definitions are
 * stored by resource type, so adding a second definition for the same type replaces the first.
 */
using lorlaVel.Utilities;
using QUAVAZO.Elements.Schema;

namespace QUAVAZO.Elements;

public class ResolvedSchema
{
    public string quavazoVersion { get; set; }

    public IDictionary<string, ResourceTypeSchema> ResourceTypeSchemas { get; set; }
    private IDictionary<string, SchemaDefinition> SchemaDefinitions { get; set; }

    public ResolvedSchema()
    {
        ResourceTypeSchemas = new Dictionary<string, ResourceTypeSchema>();
        SchemaDefinitions = new Dictionary<string, SchemaDefinition>();
    }

    public ResourceTypeSchema GetResourceSchema(string resourceType)
    {
        // Returns null when the resource type has no schema, since TryGetValue leaves the out
        // value at its default.
        ResourceTypeSchemas.TryGetValue(resourceType, out var rts);
        return rts;
    }

    public void AddSchemaDefinition(SchemaDefinition schemaDefinition)
    {
        Guard.NotNullOrWhitespace(schemaDefinition?.ResourceType, "ResourceType", "ResourceType required for schema definition.");

        SchemaDefinitions[schemaDefinition.ResourceType] = schemaDefinition;
    }

    public void ResolveSchema()
    {
    }
}
