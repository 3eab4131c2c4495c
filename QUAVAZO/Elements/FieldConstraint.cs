/*
 * Optional validation rules for one field; every property is nullable, so an unset rule can be
 * told apart from false or zero.
 */
namespace QUAVAZO.Elements;

public sealed class FieldConstraint
{
    public bool? Required { get; set; }

    public ICollection<object>? AllowedValues { get; set; }

    public string? Type { get; set; }

    public string? Regex { get; set; }

    public decimal? Min { get; set; }
    public decimal? Max { get; set; }

    public int? MinLength { get; set; }
    public int? MaxLength { get; set; }

    public bool? AllowNull { get; set; }
}
