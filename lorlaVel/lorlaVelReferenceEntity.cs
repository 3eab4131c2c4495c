using lorlaVel.Entities;

namespace lorlaVel
{
    /// <summary>
    /// An expandable entity known by its Code. Subclasses declare their own Name and Description.
    /// </summary>
    public class lorlaVelReferenceEntity : ExpandableEntity, IReferenceEntity
    {
        public string Code { get; set; }
    }
}
