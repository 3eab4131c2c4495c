/*
 * Ties a resource type to a schema by id, draft and file, with optional example strings.
 */
using System.Collections.Generic;

namespace QUAVAZO.Elements.Schema;

public interface ISchemaDefinition
{
    string? ResourceType { get; set; }
    string? SchemaId { get; set; }
    string? SchemaDraft { get; set; }
    string? SchemaFile { get; set; }
    IList<string>? Examples { get; set; }
}
