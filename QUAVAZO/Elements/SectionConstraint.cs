namespace QUAVAZO.Elements;

/// <summary>
/// Rules for a repeating section, with nested rules for its fields and parameters.
/// </summary>
public sealed class SectionConstraint
{
    public bool? Required { get; set; }

    public int? MinItems { get; set; }
    public int? MaxItems { get; set; }

    /// <summary>
    /// Field code whose value should be unique across items in the section.
    /// </summary>
    public string? UniqueByField { get; set; }

    // Nested constraints for section fields
    public Dictionary<string, FieldConstraint>? Fields { get; set; }
    
    // Nested constraints for section parameters
    public Dictionary<string, ParameterConstraint>? Parameters { get; set; }
}
