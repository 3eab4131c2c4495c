/*
 * Describes an entity: whether it is cacheable, agent instructions, an optional model entity, its
 * fields keyed by string, and its relationships. It also offers lookups that test for a field or
 * fetch one by name.
 */
using System.Collections.Generic;
using lorlaVel;
using lorlaVel.Entities;
using QUAVAZO.Common;

namespace QUAVAZO.DataDictionary;

public interface IEntityDefinition : IDataDictionaryEntry
{
    bool IsCacheable { get; set; }
    AgentInstructions? AgentInstructions { get; set; }

    string? ModelEntity { get; set; }

    IDictionary<string, FieldReference> Fields { get; set; }
    RelationshipMap? Relationships { get; set; }

    bool TryGetField(string fieldName, out FieldReference? field);
    
    bool HasField(string fieldName);
}
