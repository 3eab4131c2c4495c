using lorlaVel.Entities;

namespace QUAVAZO.DataDictionary;

/// <summary>
/// Type is required; Target and Field point at an entity field.
/// </summary>
public interface IFieldTypeReference
{
    FieldType Type { get; set; } // For typed parameters
    string? Target { get; set; } // For entity references
    string? Field { get; set; } // For entity references
    FieldFormat? Format { get; set; }
}
