using lorlaVel.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using QUAVAZO.Common;

namespace QUAVAZO.DataDictionary;

/// <summary>
/// Represents a Resource Type definition with ResourceRef as primary key.
/// </summary>
public class ResourceTypeDefinition : IResourceTypeDefinition
{
    /// <summary>
    /// Gets or sets the unique code for this resource type (the ResourceRef key).
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// Gets or sets the type name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the type label.
    /// </summary>
    public string Label { get; set; }

    /// <summary>
    /// Gets or sets the help text.
    /// </summary>
    public string HelpText { get; set; }

    /// <summary>
    /// Gets or sets the type description.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets the handlebar template.
    /// </summary>
    public string Handlebar { get; set; }

    /// <summary>
    /// Gets or sets agent instructions for this resource type.
    /// </summary>
    public AgentInstructions AgentInstructions { get; set; }

    /// <summary>
    /// Gets or sets the fields defined on this resource type.
    /// </summary>
    public IDictionary<string, FieldReference> Fields { get; set; }

    /// <summary>
    /// Gets or sets the list of related entity type codes.
    /// </summary>
    public IList<string> RelatedEntities { get; set; }

    /// <summary>
    /// Gets or sets the list of related resource type codes.
    /// </summary>
    public IList<string> RelatedResourceTypes { get; set; }

    /// <summary>
    /// All three collections start empty, so the field helpers never see a null map.
    /// </summary>
    public ResourceTypeDefinition()
    {
        Fields = new Dictionary<string, FieldReference>();
        RelatedEntities = new List<string>();
        RelatedResourceTypes = new List<string>();
    }

    /// <summary>
    /// Attempts to get a field by name.
    /// </summary>
    public bool TryGetField(string fieldName, out FieldReference field) => Fields.TryGetValue(fieldName, out field);

    /// <summary>
    /// Checks if a field exists.
    /// </summary>
    public bool HasField(string fieldName) => Fields.ContainsKey(fieldName);
}
