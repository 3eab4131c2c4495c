/*
 * Describes an entity with its labels, handlebar, cache and dynamic-field flags, fields keyed by
 * name and named relationships. Both collections start empty, so TryGetField and HasField can be
 * called on a new instance; they look up by key through whatever dictionary Fields holds.
 */
using lorlaVel.Entities;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using QUAVAZO.Common;

namespace QUAVAZO.DataDictionary;

public class EntityDefinition : IEntityDefinition
{
    public string Code { get; set; }
    public string Name { get; set; }
    public string Label { get; set; }
    public string HelpText { get; set; }
    public string Description { get; set; }
    public string Handlebar { get; set; }
    public bool IsCacheable { get; set; }

    // Flag that identifies whether the entity implements _fieldValues and
    // GetFieldValue/SetFieldValue for dynamic field support.
    public bool DynamicFields { get; set; }

    public string ModelEntity { get; set; }
    public AgentInstructions AgentInstructions { get; set; }
    public IDictionary<string, FieldReference> Fields { get; set; }

    public RelationshipMap Relationships { get; set; }

    public EntityDefinition()
    {
        Fields = new Dictionary<string, FieldReference>();
        Relationships = new RelationshipMap();
    }

    /// <summary>
    /// With the default Dictionary the match is exact and case-sensitive, and a null name throws.
    /// </summary>
    public bool TryGetField(string fieldName, out FieldReference field) => Fields.TryGetValue(fieldName, out field);

    public bool HasField(string fieldName) => Fields.ContainsKey(fieldName);
}
