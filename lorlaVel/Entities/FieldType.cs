namespace lorlaVel.Entities
{
    /// <summary>
    /// The base type of a field.
    /// </summary>
    public enum FieldType
    {
        String,
        Integer,
        Decimal,
        Boolean,
        DateTime,
        Enum,
        Entity,
        Collection
    }
}
