using System.Collections.Generic;

namespace QUAVAZO.Elements.UI;

/// <summary>
/// A list of actions for one entity type; Actions begins empty.
/// </summary>
public class ActionList : QUAVAZOElement
{
    /// <summary>
    /// The target entity type. Serialized to Route JSON as <c>entityType</c> so that
    /// the client can look up the FieldRegistry schema for this entity and identify
    /// which client-side handler owns the list (GenericActionList vs specialized handler).
    /// </summary>
    public string? EntityType { get; set; }
    
    /// <summary>
    /// Optional element code of a QUAVAZOComponent to render this action list.  Only rendered if the
    /// viewer is capable of rendering the component.  Unsupported viewers
    /// should ignore this parameter and apply their normal DataCategory
    /// based resolution instead.
    /// </summary>
    public string? Component { get; set; }

    /// <summary>
    /// Actions are kept in declared order.
    /// </summary>
    public List<ActionReference> Actions { get; set; }
    public ActionList()
    {
        Actions = new List<ActionReference>();
    }
}
