namespace lorlaVel.Entities
{
    /// <summary>
    /// One custom field of an ExpandableEntity: its code and value.
    /// </summary>
    public class CustomField
    {
        public string Code { get; set; }
        public object Value { get; set; }
    }
}
