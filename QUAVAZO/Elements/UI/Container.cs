using System.Collections.Generic;

namespace QUAVAZO.Elements.UI;

/// <summary>
/// An element that holds ordered child references, optionally bound to an entity type.
/// </summary>
public class Container : QUAVAZOElement, IElementReferences
{
    /// <summary>
    /// The entity type this container operates on, if the container is entity-bound.
    /// Non-entity-bound containers (e.g. CardPanel) use <c>Children</c> directly
    /// as their render list; this field identifies which entity table those rows belong
    /// to so the client can look up the correct FieldRegistry schema for field
    /// property overrides (Label, Displayed, OrderBy, TableWidthPx, …).
    /// </summary>
    public string? EntityType { get; set; }
    /// <summary>
    /// Optional element code of a QUAVAZOComponent to render this container.  Only rendered if the
    /// viewer is capable of rendering the component.  Unsupported viewers
    /// should ignore this parameter and apply their normal DataCategory
    /// based resolution instead.
    /// </summary>
    public string? Component { get; set; }
    /// <summary>
    /// Children are kept in render order; the list begins empty.
    /// </summary>
    public IList<ElementReference> Children { get; set; }
    public Container()
    {
        Children = new List<ElementReference>();
    }
}
