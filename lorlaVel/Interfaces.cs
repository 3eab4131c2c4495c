namespace lorlaVel
{
    /// <summary>
    /// Marks a lorlaVel entity.
    /// </summary>
    public interface IEntity
    {
    }

    public interface IlorlaVelEntity
    {
    }

    /// <summary>
    /// An entity known by its Code.
    /// </summary>
    public interface IReferenceEntity
    {
        string Code { get; set; }
    }

    /// <summary>
    /// An entity known to an outside system by its ExternalId.
    /// </summary>
    public interface IlorlaVelEntityExternal
    {
        string ExternalId { get; set; }
    }

    /// <summary>
    /// Takes the properties and custom fields of another entity.
    /// </summary>
    public interface ILoadEntity
    {
        void LoadFrom(Entities.ExpandableEntity source);
    }
}
