using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace QUAVAZO.DataDictionary;

/// <summary>
/// One named relationship from an entity to another entity. Entity and Cardinality carry Required
/// annotations.
/// </summary>
public sealed class RelationshipDefinition
{
    [Required] public string Entity { get; set; } = null!; // e.g. "Resource"
    [Required] public RelationshipCardinality Cardinality { get; set; }
    public string? Description { get; set; }

    // The DB columns that implement the relationship for this entity
    // (e.g., You → Advisor maps using Advisor.AdvisorUID)

    public List<string>? ForeignKey { get; set; }

    // How the other entity refers back to this one (e.g., AreaManager.ResourceUID).
    // Null means ForeignKey does not require inverse resolution.

    public string? Inverse { get; set; }

    // For many-to-many, the bridging entity (e.g., "AreaManagerArea")

    public string? Through { get; set; }

    // Whether navigation is guaranteed not null at runtime

    public bool? Required { get; set; }
    /// <summary>
    /// Display label used for this relationship in the UI.
    /// </summary>
    public string? UiLabel { get; set; }

    /// <summary>
    /// When set, the gateway Markdown generator uses this field number instead of
    /// positional indexing.  Allows surgical in-place updates without renumbering.
    /// </summary>
    public int? FieldNumber { get; set; }
}
