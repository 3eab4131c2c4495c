/*
 * Describes a resource type: agent instructions, names of related entities and related resource
 * types, and its field references keyed by string.
 */
using lorlaVel;
using lorlaVel.Entities;
using System.Collections.Generic;
using QUAVAZO.Common;

namespace QUAVAZO.DataDictionary;

public interface IResourceTypeDefinition : IDataDictionaryEntry
{
    AgentInstructions? AgentInstructions { get; set; }

    IList<string> RelatedEntities { get; set; }
    IList<string> RelatedResourceTypes { get; set; }
    public IDictionary<string, FieldReference> Fields { get; set; }
}
