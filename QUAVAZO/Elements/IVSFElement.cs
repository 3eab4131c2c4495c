/*
 * Describes an element definition: its fields, its parameters and parameter groups, its outputs,
 * constraints and defaults, agent instructions, an optional DerivesFrom string, and an optional
 * resource editor type.
 */
using System.Collections.Generic;
using lorlaVel.Entities;
using QUAVAZO.Common;
using QUAVAZO.DataDictionary;

namespace QUAVAZO.Elements;

public interface IVSFElement : IVSFEntity
{
    IDictionary<string, FieldReference> Fields { get; set; }
    ICollection<QUAVAZOParameter> Parameters { get; set; }
    ICollection<ParameterGroup> ParameterGroups { get; set; }
    ICollection<QUAVAZOOutput> Outputs { get; set; }
    ElementConstraints? Constraints { get; set; }
    ElementDefaults? Defaults { get; set; }
    AgentInstructions? AgentInstructions { get; set; }
    string? DerivesFrom { get; set; }
    ResourceEditorType? ResourceEditorType { get; set; }
}
