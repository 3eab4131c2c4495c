/*
 * Optional rules for one parameter: required and locked flags, allowed values or entity types, a
 * pattern, numeric bounds and length bounds.
 */
namespace QUAVAZO.Elements;

public sealed class ParameterConstraint
{
    public bool? Required { get; set; }
    public bool? Locked { get; set; }

    public ICollection<string>? AllowedValues { get; set; } // supports scalar | list<scalar>
    public ICollection<string>? AllowedEntityTypes { get; set; } // scalar | list<scalar>

    public string? Regex { get; set; }
    public decimal? Min { get; set; }
    public decimal? Max { get; set; }
    public int? MinLength { get; set; }
    public int? MaxLength { get; set; }
}
