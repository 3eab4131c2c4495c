/*
 * Optional rules for one value: required flag, allowed strings, pattern, numeric bounds and length
 * bounds.
 */
namespace QUAVAZO.Elements;

public sealed class ValueConstraint
{
    public bool? Required { get; set; }

    public List<string>? AllowedValues { get; set; }

    public string? Regex { get; set; }

    public decimal? Min { get; set; }
    public decimal? Max { get; set; }

    public int? MinLength { get; set; }
    public int? MaxLength { get; set; }
}
