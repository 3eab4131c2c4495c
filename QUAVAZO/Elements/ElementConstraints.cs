/*
 * Optional constraint maps, keyed by member code, that an element declares for its sections,
 * values and parameters.
 */
namespace QUAVAZO.Elements;

public sealed class ElementConstraints
{
    // ref-qualified member access (.parameters.<code>, .sections.<code>, .values.<code>)
    public Dictionary<string, SectionConstraint>? Sections { get; set; }
    public Dictionary<string, ValueConstraint>? Values { get; set; }
    public Dictionary<string, ParameterConstraint>? Parameters { get; set; }
}
