/*
 * Defines a field's type and its optional format and target, its search and Tier1 flags, its model
 * field mapping, and an optional child entity.
 */
using lorlaVel.Entities;

namespace QUAVAZO.DataDictionary;

public interface IFieldDefinition : IDataDictionaryEntry
{
    FieldType Type { get; set; }
    FieldFormat? Format { get; set; }
    bool Searchable { get; set; }
    bool Tier1Capable { get; set; }
    string? Target { get; set; }
    string? ModelField { get; set; }

    EntityDefinition? ChildEntity { get; }
}
