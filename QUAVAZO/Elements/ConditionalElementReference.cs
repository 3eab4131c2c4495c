using System.Collections.Generic;
using System.Text.Json.Serialization;

using QUAVAZO.DSL;

namespace QUAVAZO.Elements;

/// <summary>
/// Represents a reference to an element with all its parameter values resolved.
/// </summary>
public class ConditionalElementReference : ElementReference
{
    public DSLConditions Conditions { get; set; }
    /// <summary>
    /// Only this property carries an explicit JSON name; the other properties use the serializer's
    /// own naming.
    /// </summary>
    [JsonPropertyName("expiration")]
    public string Expiration { get; set; }
    /// <summary>
    /// Starts empty so callers can add dependencies without a null check.
    /// </summary>
    public ICollection<string> Dependencies { get; set; } = new List<string>();

}
