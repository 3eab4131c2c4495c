using System.Collections.Generic;
using QUAVAZO.Common;

namespace QUAVAZO.Elements.UI;

/// <summary>
/// A bar of child indicator references for one entity type.
/// </summary>
public class IndicatorBar : QUAVAZOElement, IElementReferences
{
    /// <summary>
    /// The target entity type. Serialized to Route JSON as <c>entityType</c> so that
    /// the client can look up the FieldRegistry schema for this entity and identify
    /// which client-side handler owns the indicator bar (GenericIndicatorBar vs specialized handler).
    /// </summary>
    public string? EntityType { get; set; }
    
    /// <summary>
    /// Optional element code of a QUAVAZOComponent to render this indicator bar.  Only rendered if the
    /// viewer is capable of rendering the component.  Unsupported viewers
    /// should ignore this parameter and apply their normal DataCategory
    /// based resolution instead.
    /// </summary>
    public string? Component { get; set; }
    /// <summary>
    /// Children are kept in declared order; the list begins empty.
    /// </summary>
    public IList<ElementReference> Children { get; set; }
    public IndicatorBar()
    {
        Children = new List<ElementReference>();
    }
}
