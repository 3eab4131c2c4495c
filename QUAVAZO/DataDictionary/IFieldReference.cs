/*
 * Describes a field reference: usage, required and caching flags, search, sort and width settings,
 * source kind, entity and entity field, default value, type, target and field number. ResolveField
 * takes a FieldDefinition to resolve against.
 */
using lorlaVel;
using lorlaVel.Entities;
using System.Text.Json.Serialization;
using QUAVAZO.Common;
using YamlDotNet.Serialization;

namespace QUAVAZO.DataDictionary;

public interface IFieldReference : IReferenceEntity
{
    FieldUsage? Usage { get; set; }
    bool Required { get; set; }
    bool Tier1Cached { get; set; }
    bool? Searchable { get; set; }
    bool? Sortable { get; set; }
    int? Width { get; set; }
    string? Label { get; set; }
    string? HelpText { get; set; }

    FieldSource Source { get; set; }
    string? Entity { get; set; }
    string? EntityField { get; set; }
    SingleOrList? Default { get; set; }
    FieldType? Type { get; set; }
    string? Target { get; set; }
    int? FieldNumber { get; set; }

    EntityDefinition? ChildEntity { get; }
        
    /// <summary>
    /// ResolvedField is skipped by both System.Text.Json and YamlDotNet, so it never appears in
    /// serialized output.
    /// </summary>
    [JsonIgnore, YamlIgnore]
    FieldDefinition? ResolvedField { get; set; }

    void ResolveField(FieldDefinition field);
}
