/*
 * An abstract expandable base that gives subclasses a code, a name and an optional description.
 */
using lorlaVel.Entities;

namespace QUAVAZO.Common;

public abstract class QUAVAZOEntity : ExpandableEntity, IVSFEntity
{
    public string Code { get; set; } = null!;

    public string Name { get; set; } = null!;

    public string? Description { get; set; }
}
