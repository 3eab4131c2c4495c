/*
 * Optional default values for an element's sections and parameters, keyed by code.
 */
namespace QUAVAZO.Elements;

public sealed class ElementDefaults
{
    public Dictionary<string, object>? Sections { get; set; }
    public Dictionary<string, object>? Parameters { get; set; }
}
